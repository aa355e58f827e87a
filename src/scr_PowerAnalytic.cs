using UnityEngine;

/// <summary>
/// Analytics event of one use of a power or relic: the damage it dealt in total.
/// </summary>
public class scr_PowerAnalytic
{
	public float totalDamage;

	string _PowerName;
	int _Tier;
	int _Level;

	public scr_PowerAnalytic(scr_Power power) : this(power.internalName, power.tier)
	{
	}

	public scr_PowerAnalytic(scr_Relic relic) : this(relic.internalName, relic.tier)
	{
	}

	scr_PowerAnalytic(string powerName, int tier)
	{
		_PowerName = powerName;
		_Tier = tier;
		_Level = scr_GameManager.levelIndex;
	}

	public void SendEvent()
	{
		Debug.Log("Analytic: power " + _PowerName + " (tier " + _Tier + ", level " + _Level + ") dealt " + totalDamage + " damage");
	}
}
