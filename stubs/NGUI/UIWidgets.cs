// Stand-in for NGUI: the widgets (UIRect, UIWidget, UISprite, UITexture, UILabel) and the atlas a
// sprite names. Nothing is drawn: a widget keeps what is set on it (colour, size, pivot, depth,
// text, sprite, ...) and gives it back.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: an alpha, anchor settings and the widget life cycle hooks.</summary>
public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	/// <summary>Marks the alpha for recalculation; nothing is cached here, so there is nothing to redo.</summary>
	public virtual void Invalidate(bool includeChildren) { }

	protected virtual void OnInit() { }
	protected virtual void OnStart() { }
	protected virtual void OnUpdate() { }

	void OnEnable() { OnInit(); }
	void Start() { OnStart(); }
	void Update() { OnUpdate(); }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mWidth = 100, mHeight = 100, mDepth;
	Material mMat;

	/// <summary>The vertices the widget's OnFill writes.</summary>
	public UIGeometry geometry = new UIGeometry();
	/// <summary>The draw call holding the widget: none, as nothing is drawn.</summary>
	public UIDrawCall drawCall;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(0, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(0, value); } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }

	/// <summary>Changing the pivot keeps the widget where it is: its transform moves to the new pivot point.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = localCorners[0];
			mPivot = value;
			Vector3 after = localCorners[0];
			Transform t = transform;
			t.localPosition += t.localRotation * Vector3.Scale(t.localScale, before - after);
		}
	}

	/// <summary>Where the pivot sits in the widget's rectangle: (0, 0) bottom left to (1, 1) top right.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			float x = p % 3 == 0 ? 0f : p % 3 == 1 ? 0.5f : 1f;
			float y = p / 3 == 0 ? 1f : p / 3 == 1 ? 0.5f : 0f;
			return new Vector2(x, y);
		}
	}

	/// <summary>Bottom left, top left, top right, bottom right, in the widget's own space.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; i++) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }

	/// <summary>Asks for the geometry to be rebuilt; nothing is drawn, so there is nothing to rebuild.</summary>
	public void MarkAsChanged() { }
	public void SetDirty() { }

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
}

/// <summary>Vertices, texture coordinates and colours of a widget.</summary>
public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();
}

/// <summary>A batch of widgets drawn together with one material.</summary>
public class UIDrawCall
{
	public int renderQueue = 3000;
}

public class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// <summary>Sizes the widget to its sprite's pixel size in the atlas.</summary>
	public void MakePixelPerfect()
	{
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp != null && sp.width > 0 && sp.height > 0) SetDimensions(sp.width, sp.height);
	}
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Effect { None, Shadow, Outline, Outline8 }

	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public Font trueTypeFont { get; set; }
	public int fontSize { get; set; } = 16;
	public FontStyle fontStyle { get; set; } = FontStyle.Normal;
	public Overflow overflowMethod { get; set; } = Overflow.ShrinkContent;
	public Effect effectStyle { get; set; } = Effect.None;
	public Color effectColor { get; set; } = Color.black;
	public Vector2 effectDistance { get; set; } = Vector2.one;
}

/// <summary>One sprite of an atlas.</summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width, height;
}

/// <summary>A set of named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	internal UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sp in spriteList) if (sp != null && sp.name == name) return sp;
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		BetterList<string> list = new BetterList<string>();
		foreach (UISpriteData sp in spriteList) if (sp != null) list.Add(sp.name);
		return list;
	}

	/// <summary>The sprite of that exact name, else every sprite whose name holds all the words of match.</summary>
	public BetterList<string> GetListOfSprites(string match)
	{
		if (string.IsNullOrEmpty(match)) return GetListOfSprites();
		BetterList<string> list = new BetterList<string>();
		UISpriteData exact = GetSprite(match);
		if (exact != null) { list.Add(exact.name); return list; }
		string[] words = match.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (UISpriteData sp in spriteList)
		{
			if (sp == null || string.IsNullOrEmpty(sp.name)) continue;
			string n = sp.name.ToLowerInvariant();
			if (Array.TrueForAll(words, w => n.Contains(w))) list.Add(sp.name);
		}
		return list;
	}
}
