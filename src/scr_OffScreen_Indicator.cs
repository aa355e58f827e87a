/*
 * Keeps one pooled screen-edge marker pointing at a world object that is off screen. Init or
 * SetTarget assign the object and icon type. Each LateUpdate projects the target through the
 * camera and asks the manager whether it lies outside the view box. If it does, the marker is
 * placed on a ring around a fixed point, rotated toward the target, with the icon kept upright.
 * Thief and necromancer effect states are read from the manager's dictionaries when the target
 * changes, so a reused marker shows the new target's state.
 */
using LoF;
using UnityEngine;

public class scr_OffScreen_Indicator : MonoBehaviour
{
	public GameObject arrow;
	public GameObject iconDummy;
	private GameObject _ActiveIcon;

	public GameObject nmeIcon;
	public GameObject chestIcon;
	public GameObject chestLocked;
	public GameObject glyphIcon;
	public GameObject healthIcon;
	public GameObject maxHealthIcon;
	public GameObject LifeEssenceIcon;
	public GameObject keyIcon;
	public GameObject glyphKeyIcon;
	public GameObject karmaIcon;
	public GameObject powerIcon;
	public GameObject bossIcon;
	public GameObject bossRuneIcon;
	public GameObject aggroZoneIcon;
	public GameObject markedNmeIcon;
	
	public GameObject compassIcon;
	public GameObject extraCardIcon;
	public GameObject maxGlyphCharge;
	public GameObject maxMobilityCharge;
	public GameObject bypassIcon;
	public GameObject bossRevealIcon;

    public GameObject toFollow;
	public IndicatorsTypeEnum indicatorType;
	private bool _Active;

	[Header("Special Fxs")]
	//Necromancer
	public GameObject necroRaiseFX;

	//Thief
	public GameObject thiefStoleFX;

	private scr_OffScreen_Indicator_SubManager _SubManager;

	private scr_OffScreen_Indicator_Manager Manager
	{
		get
		{
			return scr_OffScreen_Indicator_Manager.Instance;
		}
	}

	private bool _Init;

	private void CheckMyIcon (IndicatorsTypeEnum type)
	{
		// The icon is swapped only on the first call or when the type changes.
		if (_Init && type == indicatorType)
			return;

		_Init = true;
		indicatorType = type;

		switch (indicatorType) 
		{
		case IndicatorsTypeEnum.Chest:
			SetIcon (chestIcon);
			break;
		case IndicatorsTypeEnum.ChestLocked:
			SetIcon (chestLocked);
			break;
		case IndicatorsTypeEnum.Glyph:
			SetIcon (glyphIcon);
			break;
		case IndicatorsTypeEnum.GlyphKey:
			SetIcon (glyphKeyIcon);
			break;
		case IndicatorsTypeEnum.Health:
			SetIcon(healthIcon);
			break;
		case IndicatorsTypeEnum.LifeEssence:
			SetIcon(LifeEssenceIcon);
			break;
		case IndicatorsTypeEnum.Karma:
			SetIcon(karmaIcon);
			break;
		case IndicatorsTypeEnum.Key:
			SetIcon(keyIcon);
			break;
		case IndicatorsTypeEnum.Nme:
			SetIcon(nmeIcon);
			break;
		case IndicatorsTypeEnum.Power:
			SetIcon(powerIcon);
			break;
		case IndicatorsTypeEnum.Boss:
			SetIcon(bossIcon);
			break;
		case IndicatorsTypeEnum.AggroZone:
			SetIcon(aggroZoneIcon);
			break;
		case IndicatorsTypeEnum.BossRune:
			SetIcon(bossRuneIcon);
			break;
		case IndicatorsTypeEnum.MaxHealth:
			SetIcon(maxHealthIcon);
			break;
		case IndicatorsTypeEnum.MarkedMan:
			SetIcon(markedNmeIcon);
			break;
		case IndicatorsTypeEnum.Compass:
			SetIcon (compassIcon);
			break;
		case IndicatorsTypeEnum.ExtraCard:
			SetIcon (extraCardIcon);
			break;
		case IndicatorsTypeEnum.MaxGlyphCharge:
			SetIcon (maxGlyphCharge);
			break;
		case IndicatorsTypeEnum.MaxMobilityCharge:
			SetIcon (maxMobilityCharge);
			break;
		case IndicatorsTypeEnum.BypassCard:
			SetIcon (bypassIcon);
			break;
		case IndicatorsTypeEnum.BossReveal:
			SetIcon (bossRevealIcon);
			break;
		// Types with no icon here hide the current icon and show nothing.
		default:
			SetIcon (null);
			break;
		}
	}

	private void SetIcon (GameObject icon)
	{
		// The previous icon is hidden first; on null, _ActiveIcon keeps pointing at that hidden
		// icon.
		if (_ActiveIcon)
			_ActiveIcon.SetActive (false);

		if (!icon)
			return;

		_ActiveIcon = icon;
		_ActiveIcon.SetActive (true);
	}

	public void Activate (bool activate)
	{
		_Active = activate;
		Visible (activate);
	}

	private void Visible (bool visible)
	{
		arrow.SetActive (visible);
		iconDummy.SetActive(visible);
	}

	public void Init (IndicatorsTypeEnum type)
	{
		CheckMyIcon (type);
		ResetFXs ();
	}

	public void Init (IndicatorsTypeEnum type, GameObject target)
	{
		toFollow = target;
		CheckMyIcon (type);
		ResetFXs ();
		Activate (true);
	}

	public void SetTarget (GameObject target)
	{
		// On a new target the effects are cleared, then set from the manager's records for that
		// object.
		if (toFollow != target)
		{
			ResetFXs ();
			if (Manager._NecroRaising.ContainsKey(target))
				this.SetRaising(Manager._NecroRaising [target]);
			if (Manager._ThiefStealing.ContainsKey(target))
				this.SetStolen(Manager._ThiefStealing [target]);
		}

		toFollow = target;
		Activate (true);
	}

	public void Free ()
	{
		Activate (false);
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		if (!_Active)
			return;

		if (toFollow == null)
		{
			Manager.Remove (indicatorType, toFollow);
			return;
		}

		// The screen position is made relative to the screen centre, the form IsOutside expects.
		Vector3 scrPos = scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint (BoundPos(toFollow.transform.position));
		Vector3 halfScreenSize = new Vector3 (Screen.width, Screen.height, 0) * 0.5f;
		scrPos -= halfScreenSize;

		if (Manager.IsOutside (scrPos.x, scrPos.y))
		{
			Visible (true);
			// The angle is turned a quarter turn so the sine and cosine below give an offset
			// pointing at the target. A target straight to the right gives an angle of -90°, x 0
			// and y 1, hence an offset of (rim, 0).
			float angleScreen = Mathf.Atan2 (scrPos.y, scrPos.x);
			angleScreen -= Mathf.PI * 0.5f;
			float x = Mathf.Cos (angleScreen);
			float y = -Mathf.Sin (angleScreen);

			Vector3 screenCenter = new Vector3 (1024, 768f);
			// Mathf.Lerp clamps this ratio to 0..1. With the manager defaults at scale 1 (896 and
			// 1792), a target 1344 px from centre gives (1806336 - 802816) / 2408448 ≈ 0.42 and a
			// rim of about 642.
			float diffRatio = (scrPos.sqrMagnitude - Manager.CloseViewDistSqr) * Manager.ViewDiffSqrReverse;
			float realDistRim = Mathf.Lerp (Manager.closeViewRim, Manager.farViewRim, diffRatio);
			scrPos = screenCenter + new Vector3 (y * realDistRim, x * realDistRim, 0);

			transform.localPosition = scrPos;
			transform.localRotation = Quaternion.Euler (0, 0, angleScreen * Mathf.Rad2Deg);
			// The icon is counter-rotated so it stays upright while the arrow turns.
			iconDummy.transform.localRotation = Quaternion.Euler (0, 0, -angleScreen * Mathf.Rad2Deg);
		}
		else
			Visible (false);
	}

	private Vector3 BoundPos(Vector3 pos)
	{
		// Works relative to the camera position plus the manager's offset.
		Vector3 dist = pos - scr_GOList.Instance.GetGameCamera().transform.position - Manager.cameraOffset;

		// Points with x + z below -25 are pulled in to 20 units along the same horizontal
		// direction, keeping y. For example, the offset (-30, 5, -10) becomes about (-18.97, 5,
		// -6.32).
		if (dist.x + dist.z < -25)
		{
			Vector2 dist2 = new Vector2(dist.x, dist.z);
			dist2 = dist2.normalized * 20;

			dist.x = dist2.x;
			dist.z = dist2.y;
		}

		return dist + scr_GOList.Instance.GetGameCamera().transform.position + Manager.cameraOffset;
	}

	public void SetStolen(bool active)
	{
		thiefStoleFX.SetActive(active);
	}

	public void SetRaising(bool active)
	{
		necroRaiseFX.SetActive(active);
	}

	private void ResetFXs()
	{
		necroRaiseFX.SetActive(false);
		thiefStoleFX.SetActive(false);
	}
}
