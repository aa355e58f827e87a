using System;
using System.Collections.Generic;
using UnityEngine;

public class scr_FloatingTextManager : MonoBehaviour
{

	#region Variables

	/// <summary>
	/// Set in Awake, so the last manager to wake wins. Init reads the prefab through this field, so
	/// texts can only be created after this Awake.
	/// </summary>
	public static scr_FloatingTextManager instance;

	public FloatingTextManager_Parameters parameters;
	public FloatingTextParameters genericStaticText;

	public GameObject floatingTextPrefab;
    public List<FloatingResourcesParameters> floatingTextType = new List<FloatingResourcesParameters>();
    public List<FloatingOtherParameters> floatingTextOther = new List<FloatingOtherParameters>();
    private List<FloatingTextInstance> _CurrentsDisplayedFloatingTextList = new List<FloatingTextInstance>();

	#endregion

	#region Monobehaviour
	
	void Awake ()
	{
		instance = this;
	}

	void Update ()
	{
		// RemoveAt shifts later items down one slot. Decrementing i makes the item that moved into
		// slot i get processed this frame instead of skipped.
		for (int i = 0; i < _CurrentsDisplayedFloatingTextList.Count; i++)
		{
			var _item = _CurrentsDisplayedFloatingTextList[i];
			if (_item.Process ())
			{
				_CurrentsDisplayedFloatingTextList.RemoveAt (i);
				--i;
			}
		}
	}

	#endregion

	#region Public

	/// <summary>
	/// The text is parented to tr, so it follows tr and is destroyed along with it.
	/// </summary>
	public FloatingTextInstance DisplayResourceUsage (LoF.resourceType resource, Transform tr, int amount = -1)
	{
		// Create the instance.
		var text = new FloatingTextInstance (parameters.myPanel, GetFloatingTextType (resource), tr, GeneratePrefix (amount));
        // Add it into current display list.
        _CurrentsDisplayedFloatingTextList.Add (text);
		return text;
	}

	//Need a Child of Panel transform
	public FloatingTextInstance DisplayResourceUsage (LoF.resourceType resource, Vector3 position, int amount = -1)
	{
		// Create the instance.
		var text = new FloatingTextInstance (parameters.myPanel, GetFloatingTextType (resource), position, GeneratePrefix (amount));
        // Add it into current display list.
        _CurrentsDisplayedFloatingTextList.Add (text);
		return text;
    }

    public FloatingTextInstance DisplayResourceUsage(LoF.resourceType resource, int amount = -1)
    {
        // Create the instance.
        var text = new FloatingTextInstance(parameters.myPanel, GetFloatingTextType(resource), GeneratePrefix(amount));
        // Add it into current display list.
        _CurrentsDisplayedFloatingTextList.Add(text);
        return text;
    }

    /// <summary>
    /// The text goes in as the prefix. With no sprite name, the label reads the text, a space, then
    /// myText.
    /// </summary>
    public FloatingTextInstance DisplayOtherText (LoF.FloatingTextType type, string text)
    {
        var text_ = new FloatingTextInstance(parameters.myPanel, GetFloatingTextType(type), text);
	    _CurrentsDisplayedFloatingTextList.Add(text_);
	    return text_;
    }

	/// <summary>
	/// Every text already shown, static or not, pushes this one 50 units further on y. With three
	/// showing, it starts at y 150.
	/// </summary>
	public void DisplayStaticText (string text)
	{
		// Create the instance.
		var _text = new FloatingTextInstance (parameters.myPanel, genericStaticText, text);

		// Offset it a bit, since it's the generic static text and it will be centered by default.
		_text.AddOffset (new Vector2 (0, (50) * _CurrentsDisplayedFloatingTextList.Count));
        // Add it into current display list.
        _CurrentsDisplayedFloatingTextList.Add (_text);
	}

	#endregion

	#region Utils

	/// <summary>
	/// Examples: 5 gives "+5" and -3 gives "-3", while 1, 0 and -1 give "+", "+" and "-". The
	/// number only appears when its size exceeds 1.
	/// </summary>
	private string GeneratePrefix (int amount)
	{
		string val = amount < 0 ? "-" : "+";
		if (amount > 1)
		{
			val += amount;
		}
		else if (amount < -1)
		{
			val = amount.ToString ();
		}
		return val;
	}

    /// <summary>
    /// Returns the first entry with a matching type, or null when none matches. Init throws on a
    /// null entry, so every type displayed needs an entry.
    /// </summary>
    private FloatingResourcesParameters GetFloatingTextType (LoF.resourceType resource)
	{
        FloatingResourcesParameters elem = null;
		for (int i = 0; i < floatingTextType.Count; i++)
		{
			if (floatingTextType[i].myType == resource)
			{
                elem = floatingTextType[i];
				break;
			}
		}
        return elem;
	}

    private FloatingOtherParameters GetFloatingTextType(LoF.FloatingTextType type)
    {
        FloatingOtherParameters elem = null;
        for (int i = 0; i < floatingTextOther.Count; i++)
        {
            if (floatingTextOther[i].myType == type)
            {
                elem = floatingTextOther[i];
                break;
            }
        }
        return elem;
    }
    #endregion
}

public class FloatingTextInstance
{
    /// <summary>
    /// The GameObject that represent the FloatingText.
    /// Should be used only if you know what you're doing.
    /// </summary>
    public scr_FloatingText FloatingTextGo
    {
        get; private set;
    }

    #region State
    /// <summary>
    /// The state in which the parameter has been computed. Destroy this instance if we leave the state.
    /// </summary>
    private LoF.inGameState _State;

    #endregion

    #region Parameters

    /// <summary>
    /// The Transform parent.
    /// </summary>
    public Transform myParent;

    /// <summary>
    /// The param of the instance.
    /// </summary>
    public FloatingTextParameters myParam;

    #endregion
    #region Variables

    /// <summary>
    /// Timer variables, count the durtation of the instance.
    /// </summary>
    private float _Timer = 0;

    #endregion

    #region Constructor

    /// <summary>
    /// Create a Floating Text as a Child of the currentGameState
    /// </summary>
    public FloatingTextInstance (UIPanel myPanel, FloatingTextParameters param, string prefix)
	{
	    Init(myPanel, param, prefix);
        // In the Room state the text starts at the panel centre; in every other state it starts at
        // myStartingLocation.
        if (scr_GameManager.Instance.currentGameState != null && scr_GameManager.Instance.currentGameState.currentLevelState != LoF.inGameState.Room)
	    {
            FloatingTextGo.transform.localPosition = new Vector3(myParam.myStartingLocation.x, myParam.myStartingLocation.y, 0);
	    }
        else 
        {
            FloatingTextGo.transform.localPosition = Vector3.zero;
        }
}

    /// <summary>
    /// Create a Floating Text as a Child of the transform.
    /// </summary>
    public FloatingTextInstance (UIPanel myPanel, FloatingTextParameters param, Transform tr, string prefix)
	{
        Init(myPanel, param, prefix);
        // Assigning the parent keeps the world position, so the local position is zeroed
        // afterwards to put the text on tr.
        FloatingTextGo.transform.parent = tr;
	    FloatingTextGo.transform.localPosition = Vector3.zero;
    }

	public FloatingTextInstance (UIPanel myPanel, FloatingTextParameters param, Vector3 position, string prefix)
	{
	    Init(myPanel, param, prefix);
        FloatingTextGo.transform.localPosition = position;
	}

    public void AddOffset(Vector2 offset)
    {
        FloatingTextGo.transform.localPosition += new Vector3(offset.x, offset.y, 0);
    }

    void Init (UIPanel myPanel, FloatingTextParameters param, string prefix)
	{
		myParam = param;
        // The state at creation. Process destroys the text as soon as the current state differs.
        _State = scr_GameManager.Instance.currentGameState.currentLevelState;

        // Get a new Floating Text GameObject and a reference to the script.
        FloatingTextGo = NGUITools.AddChild (myPanel.gameObject, scr_FloatingTextManager.instance.floatingTextPrefab).GetComponent<scr_FloatingText> ();
        FloatingTextGo.label.text = prefix;

        // Without a sprite, the label carries both the prefix and myText and is centred. With a
        // sprite, the label shows only the prefix.
        if (string.IsNullOrEmpty(param.mySpriteName))
        {
            FloatingTextGo.sprite.gameObject.SetActive(false);
            FloatingTextGo.label.text += " " + param.myText;
            FloatingTextGo.label.pivot = UIWidget.Pivot.Center;
            FloatingTextGo.label.transform.localPosition = Vector3.zero;
        }
        // Assign Datas to the gameObject.
        FloatingTextGo.label.trueTypeFont = myParam.myFont;
        FloatingTextGo.label.fontSize = myParam.myFontSize;
		FloatingTextGo.label.fontStyle = myParam.myFontStyle;
		FloatingTextGo.label.color = myParam.myTextColor;

        FloatingTextGo.label.effectStyle = myParam.myEffect;
        FloatingTextGo.label.effectColor = myParam.myEffectColor;
        FloatingTextGo.label.effectDistance = myParam.myEffectDistance;

		FloatingTextGo.label.overflowMethod = UILabel.Overflow.ResizeFreely;
        FloatingTextGo.sprite.spriteName = param.mySpriteName;
        // The scale is chosen once, from the state at creation: mySpriteCardTableSize in
        // CardTable, mySpriteSize in any other state.
        FloatingTextGo.sprite.transform.localScale = Vector3.one * (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable ? param.mySpriteCardTableSize : param.mySpriteSize);
        FloatingTextGo.sprite.SetDirty();

        // The prefab label must carry a TweenScale. It is only enabled here; none of its settings
        // are set here.
        if (param.useScaleTween)
		{
		    FloatingTextGo.label.GetComponent<TweenScale>().enabled = true;
		}
	}

	#endregion

	/// <summary>
	/// Process the displayed text. Will be called every frame until end of the Timer, or if the gameObject is not existing anymore.
	/// </summary>
	public bool Process ()
	{
		// Too much computation to assign a transform with gameobject not instantiated => Destroy gameObject. Should never happen normally.
		if (FloatingTextGo == null)
		{
			// Unity's == also reports a destroyed object as null. This catches texts whose parent
			// was destroyed, and texts removed through DestroyText.
			return true;
		}

		// Compute Timer... Timer is to remove the current floating text after x seconds.
		_Timer += Time.unscaledDeltaTime;

		// Expiry counts unscaled time but movement uses scaled time. With timeScale at 0, the text
		// stops moving yet still expires on schedule.
		if (myParam.useMove)
		{
			FloatingTextGo.transform.Translate (myParam.myDirection * myParam.mySpeed * Time.deltaTime, Space.Self);
		}
		// If the Timer is bigger than the duration of the instance, destroy the gameObject, and return true, so the
		// scr_FloatingTextManager can remove the instance from the List.
		if (_Timer >= myParam.myDuration && myParam.myDuration != 0)// If myDuration is 0 then loop forever until state change.
		{
			// A myDuration of 0 never expires here, while a negative one expires on the first
			// frame.
			NGUITools.Destroy (FloatingTextGo.gameObject);
			return true;
		}
        // if current state has change, destroy the Text and return true so the List can have it removed.
        if (scr_GameManager.Instance.currentGameState.currentLevelState != _State)
        {
            // Leaving the creation state clears the text even when its duration is 0.
            NGUITools.Destroy (FloatingTextGo.gameObject);
            return true;
        }
        // The text still need to be processed
		return false;
	}

    /// <summary>
    /// Does not remove the instance from the manager list. Once the object is gone, Process returns
    /// true and the manager drops it.
    /// </summary>
    public bool DestroyText()
    {
        NGUITools.Destroy(FloatingTextGo.gameObject);
        return true;
    }
}

#region Parameters
[Serializable]
public class FloatingResourcesParameters : FloatingTextParameters
{
    public LoF.resourceType myType;
}

[Serializable]
public class FloatingOtherParameters : FloatingTextParameters
{
    public LoF.FloatingTextType myType;
}

[Serializable]
public class FloatingTextParameters
{
    public string myText;
    // Set the Label Font, Size, Style and Color.
    public Font myFont;
    public int myFontSize;
    public FontStyle myFontStyle;
    public Color myTextColor;
    public int myTextDepth;

    public UILabel.Effect myEffect;
    public Color myEffectColor;
    public Vector2 myEffectDistance;

    // Set the ingame flaoting text behaviour. By default you can have the default float, or have a ScaleTween as well,
    // If you want a Tween, you can have a custom Style(Once/Loop/PingPong).
    public Vector2 myStartingLocation;
    /// <summary>
    /// Seconds of unscaled time; 0 keeps the text until the state changes.
    /// </summary>
    public float myDuration;

    public bool useScaleTween;
    public Vector3 myTargetScale;
    public float myTweenDuration;
    public UITweener.Style myPlayStyle;

    public bool useMove;
    public Vector3 myDirection;
    public float mySpeed;


    public string mySpriteName;
    public int mySpriteDepth;
    public float mySpriteSize = 1;
    public float mySpriteCardTableSize = 1;
}
#endregion

[Serializable]
public class FloatingTextManager_Parameters
{
	public UIPanel myPanel;
}
