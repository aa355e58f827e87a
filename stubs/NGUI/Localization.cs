// Stand-in for NGUI: Localization, the key to text table, and UILocalize, which keeps a label's text
// in the current language. The table is read once from the "Localization" text asset (a CSV file:
// a "KEY,Language1,Language2,..." header row, then one row per key); without one, Get gives the key
// back. A change of language is sent to every object as the OnLocalize message.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary;
	static string[] mLanguages = new string[0];
	static string mLanguage;
	static int mIndex = -1;

	static void EnsureLoaded()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null) Parse(asset.text);
	}

	static void Parse(string text)
	{
		List<List<string>> rows = ParseCsv(text);
		if (rows.Count == 0) return;
		List<string> header = rows[0];
		mLanguages = header.GetRange(1, header.Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			string[] values = new string[mLanguages.Length];
			for (int i = 0; i < values.Length && i + 1 < row.Count; i++) values[i] = row[i + 1].Replace("\\n", "\n");
			mDictionary[row[0]] = values;
		}
		mIndex = System.Array.IndexOf(mLanguages, language);
	}

	// Fields split on commas; a quoted field may hold commas, line breaks and doubled quotes.
	static List<List<string>> ParseCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
				continue;
			}
			if (c == '"') { quoted = true; any = true; }
			else if (c == ',') { row.Add(field.ToString()); field.Length = 0; any = true; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				if (any || field.Length > 0) row.Add(field.ToString());
				if (row.Count > 0) rows.Add(row);
				row = new List<string>();
				field.Length = 0;
				any = false;
			}
			else { field.Append(c); any = true; }
		}
		if (any || field.Length > 0) row.Add(field.ToString());
		if (row.Count > 0) rows.Add(row);
		return rows;
	}

	/// <summary>The current language: the table's first one until set.</summary>
	public static string language
	{
		get
		{
			EnsureLoaded();
			if (mLanguage == null) mLanguage = mLanguages.Length > 0 ? mLanguages[0] : "English";
			return mLanguage;
		}
		set
		{
			EnsureLoaded();
			if (string.IsNullOrEmpty(value) || value == language) return;
			mLanguage = value;
			mIndex = System.Array.IndexOf(mLanguages, value);
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
				if (go.transform.parent == null) go.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The text of the key in the current language, or the key itself when the table lacks it.</summary>
	public static string Get(string key)
	{
		EnsureLoaded();
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values)) return key;
		if (mIndex < 0) mIndex = System.Array.IndexOf(mLanguages, language);
		return mIndex >= 0 && mIndex < values.Length && values[mIndex] != null ? values[mIndex] : key;
	}

	public static bool Exists(string key)
	{
		EnsureLoaded();
		return key != null && mDictionary.ContainsKey(key);
	}
}

/// <summary>Sets the label on its object to the localized text of key, at start and on each OnLocalize.</summary>
public class UILocalize : MonoBehaviour
{
	/// <summary>The key; the label's own text when left empty.</summary>
	public string key;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnEnable() { if (mStarted) OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		if (string.IsNullOrEmpty(key)) key = label.text;
		if (!string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}
