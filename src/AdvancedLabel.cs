/*
 * Draws Unity IMGUI labels with temporary style overrides. Every overload passes its arguments to
 * one of two core methods: one draws in a fixed Rect and one uses automatic layout. Each core
 * method calls Update on every ILabelParameter, draws the label, then calls Backup on each to put
 * the saved values back. Each parameter class saves the current value of one setting in Update and
 * writes it back in Backup, so an override lasts for a single draw. Overrides change the GUIStyle
 * object itself, so a shared skin style such as GUI.skin.label stays altered until Backup runs.
 */
using UnityEngine;

/// <summary>
/// A custom Label that allow control and use of various affectation.
/// Multiple GUILabel parameters (such as Font/Color) are applied before drawing and restored after Draw().
/// </summary>
public static class AdvancedLabel
{
    /// <summary>
    /// Wraps the text in a new GUIContent and uses the current skin's label style. The other Rect
    /// overloads below differ only in the content type and whether a style is given.
    /// </summary>
    public static void Draw(Rect r, string txt, params ILabelParameter[] parameters)
    {
        Draw(r, new GUIContent(txt), GUI.skin.label, parameters);
    }

    public static void Draw(Rect r, Texture2D tex, params ILabelParameter[] parameters)
    {
        Draw(r, new GUIContent(tex), GUI.skin.label, parameters);
    }

    public static void Draw(Rect r, GUIContent content, params ILabelParameter[] parameters)
    {
        Draw(r, content, GUI.skin.label, parameters);
    }

    public static void Draw(Rect r, string txt, GUIStyle style, params ILabelParameter[] parameters)
    {
        Draw(r, new GUIContent(txt), style, parameters);
    }

    public static void Draw(Rect r, Texture2D tex, GUIStyle style, params ILabelParameter[] parameters)
    {
        Draw(r, new GUIContent(tex), style, parameters);
    }

    /// <summary>
    /// Parameters are applied in array order before GUI.Label and restored in the same order
    /// afterwards. With an empty params array the label is drawn with the style untouched.
    /// </summary>
    public static void Draw(Rect r, GUIContent content, GUIStyle style, params ILabelParameter[] parameters)
    {
        foreach (ILabelParameter parameter in parameters)
            parameter.Update(style);

        GUI.Label(r, content, style);

        foreach (ILabelParameter parameter in parameters)
            parameter.Backup(style);
    }

    /// <summary>
    /// Layout overloads without an options array pass null, so GUILayout.Label receives no layout
    /// options. The skin label style is used when no style is given.
    /// </summary>
    public static void DrawLayout(string txt, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(txt), GUI.skin.label, null, parameters);
    }

    public static void DrawLayout(Texture2D tex, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(tex), GUI.skin.label, null, parameters);
    }

    public static void DrawLayout(GUIContent content, params ILabelParameter[] parameters)
    {
        DrawLayout(content, GUI.skin.label, null, parameters);
    }

    public static void DrawLayout(string txt, GUIStyle style, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(txt), style, null, parameters);
    }

    public static void DrawLayout(Texture2D tex, GUIStyle style, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(tex), style, null, parameters);
    }

    public static void DrawLayout(GUIContent content, GUIStyle style, params ILabelParameter[] parameters)
    {
        DrawLayout(content, style, null, parameters);
    }

    public static void DrawLayout(string txt, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(txt), GUI.skin.label, options, parameters);
    }

    public static void DrawLayout(Texture2D tex, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(tex), GUI.skin.label, options, parameters);
    }

    public static void DrawLayout(GUIContent content, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        DrawLayout(content, GUI.skin.label, options, parameters);
    }

    public static void DrawLayout(string txt, GUIStyle style, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(txt), style, options, parameters);
    }

    public static void DrawLayout(Texture2D tex, GUIStyle style, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        DrawLayout(new GUIContent(tex), style, options, parameters);
    }

    /// <summary>
    /// Uses the same apply, draw and restore sequence as the Rect-based Draw, but GUILayout places
    /// the label inside the current layout group.
    /// </summary>
    public static void DrawLayout(GUIContent content, GUIStyle style, GUILayoutOption[] options, params ILabelParameter[] parameters)
    {
        foreach (ILabelParameter parameter in parameters)
            parameter.Update(style);

        GUILayout.Label(content, style, options);

        foreach (ILabelParameter parameter in parameters)
            parameter.Backup(style);
    }
}

#region Concrete classes

public class NewFont : ILabelParameter
{
    private Font font;

    /// <summary>
    /// Filled only by Update, so Backup called without an earlier Update writes null into the
    /// style's font.
    /// </summary>
    private Font backupFont;

    public NewFont(Font _font)
    {
        font = _font;
    }

    public void Backup(GUIStyle style)
    {
        style.font = backupFont;
    }

    /// <summary>
    /// Saves the current font before replacing it. An instance keeps one saved value, so each
    /// Update needs its Backup before the same instance is updated again.
    /// </summary>
    public void Update(GUIStyle style)
    {
        backupFont = style.font;
        style.font = font;
    }
}

public class NewFontSize : ILabelParameter
{
    private int fontSize;

    private int backupFontSize;

    public NewFontSize(int _fontSize)
    {
        fontSize = _fontSize;
    }

    public void Backup(GUIStyle style)
    {
        style.fontSize = backupFontSize;
    }

    public void Update(GUIStyle style)
    {
        backupFontSize = style.fontSize;
        style.fontSize = fontSize;
    }
}

public class NewFontStyle : ILabelParameter
{
    private FontStyle fontStyle;

    private FontStyle backupFontStyle;

    public NewFontStyle(FontStyle _fontStyle)
    {
        fontStyle = _fontStyle;
    }

    public void Backup(GUIStyle style)
    {
        style.fontStyle = backupFontStyle;
    }

    public void Update(GUIStyle style)
    {
        backupFontStyle = style.fontStyle;
        style.fontStyle = fontStyle;
    }
}

/// <summary>
/// Unlike the other parameters, this changes the global GUI.color tint rather than the style, so
/// the style argument is not used. The tint applies to anything drawn until Backup runs.
/// </summary>
public class NewColor : ILabelParameter
{
    private Color color;

    private Color backupColor;

    public NewColor(Color _color)
    {
        color = _color;
    }

    public void Backup(GUIStyle style)
    {
        GUI.color = backupColor;
    }

    public void Update(GUIStyle style)
    {
        backupColor = GUI.color;
        GUI.color = color;
    }
}

/// <summary>
/// Saves and overrides the style's text anchor the same way NewFont handles the font.
/// </summary>
public class NewAlignement : ILabelParameter
{
    private TextAnchor alignment;

    private TextAnchor backupAlignment;

    public NewAlignement(TextAnchor _alignment)
    {
        alignment = _alignment;
    }

    public void Backup(GUIStyle style)
    {
        style.alignment = backupAlignment;
    }

    public void Update(GUIStyle style)
    {
        backupAlignment = style.alignment;
        style.alignment = alignment;
    }
}
#endregion Concrete classes
