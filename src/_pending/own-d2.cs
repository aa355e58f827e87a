// Placeholders for types owned by other workers, only as the d2 classes call them. Deleted at merge.
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_GOList : MonoBehaviour
{
	public static scr_GOList Instance;
	public List<scr_NmeMain> nmes = new List<scr_NmeMain>();
	public scr_Avatar GetCurrentAvatarScript() { return null; }
	public List<scr_NmeMain> GetNmesWithinRadius(Vector3 pos, float radius, scr_NmeMain except = null) { return nmes; }
	public void AddProjectileToList(GameObject go) { }
	public void DeleteProjectileFromList(GameObject go) { }
}

public class scr_ResourceManager : MonoBehaviour
{
	public static scr_ResourceManager Instance;
	public scr_NmeMain GetClosestNmeWithinRadius(Vector3 pos, float radius, bool raycast = false, scr_NmeMain except = null) { return null; }
}

public class scr_Damageable : MonoBehaviour
{
	public virtual bool ReceiveDamage(HitData hitData) { return false; }
}

public class scr_Power
{
	public bool IsActive;
}

public class scr_PowerInfoManager
{
	public static scr_PowerInfoManager instance;
	public scr_RelicManager relics;
}

public class scr_RelicManager
{
	public scr_Relic currentRelic;
	public List<scr_Relic> GetAllPower() { return null; }
}

public class scr_AttackPowerManager
{
	public scr_Power mukaiExplosiveShield;
}

public class scr_MobilityBurstVortex : scr_Power
{
	public float duration;
	public float radius;
}

public class LoF_AudioList_Powers
{
	public Glyphs glyphs;
	public class Glyphs
	{
		public LoF_AudioItem boomerangLoop;
	}
}

public class scr_PowerAreaDamage : scr_Power
{
	public float damage;
	public float radius;
	public bool usePushBack;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;
}

public class scr_MobilityDmgThrough : scr_PowerAreaDamage { }
public class scr_MobilityDmgThroughHunterMark : scr_Power { public float duration; }
public class scr_MobilityDmgThroughSlow : scr_Power { public float speedRatio; public float duration; }
public class scr_MobilityDmgThroughLink : scr_Power { public float duration; }
public class scr_MobilityDmgThroughFlame : scr_Power { public float dotDamage; public float tickRate; public float duration; }
public class scr_MobilityMissile : scr_PowerAreaDamage { public float speed; }
public class scr_MobilityMissileConfusion : scr_Power { public float duration; }
public class scr_MobilityMissileExplosive : scr_PowerAreaDamage { }
