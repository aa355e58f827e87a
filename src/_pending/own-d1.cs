// Placeholders for types owned by other workers (deleted at merge).
using System.Collections.Generic;
using UnityEngine;

// d2
public class scr_Relic
{
	public string internalName;
	public int tier;
	public virtual void Initiate() { }
	public virtual void WaitForTarget() { }
	public virtual void Reset() { }
	public int GetChargePerRoom() { return 1; }
	public int GetUniqueId(int tier) { return tier; }
}
public class scr_RelicWall : scr_Relic { }
public class scr_RelicChains : scr_Relic { }
public class scr_RelicBasicChain : scr_Relic { }
public class scr_RelicCrux : scr_Relic { }
public class scr_RelicBoomerang : scr_Relic { }
public class scr_RelicAmplifier : scr_Relic { }
public class scr_RelicIAmMagic : scr_Relic { public bool IsActive() { return false; } }
public class scr_PlayerClone : MonoBehaviour { }
public class BasicAttack { public float maxRange; }
public class ProjectileBasicData
{
	public ProjectileBasicData(float speed, int damage, bool specialDeath, bool explosiveDeath, bool pushBack, float duration, bool destroyable, bool b) { }
}
public class scr_Projectile : MonoBehaviour
{
	public Transform tr;
	public Vector3 mainDirection;
	public bool rotateTowardTarget;
	public LoF.projectileOwnerType owner;
	public void DataLoader(ProjectileBasicData data) { }
}
namespace LoF
{
	public class HitData
	{
		public float damage;
		public HitData(bool shouldBehit, float damage, bool usePushBack, bool useSpecialDeath, bool useExplosiveDeath, Vector3 pos, scr_Pushback pushback, string damageName, bool b) { this.damage = damage; }
	}
}

// e
public class DifficultyFloat { }

// a1
public enum StatOverride { KeepNew }
public class scr_GOList : MonoBehaviour
{
	public static scr_GOList Instance;
	public LoF.CharacterEnum currentCharacter;
	public scr_Room currentActiveRoom;
	public scr_Avatar GetCurrentAvatarScript() { return null; }
	public List<scr_NmeMain> GetNmesWithinRadius(Vector3 pos, float radius) { return new List<scr_NmeMain>(); }
}
public class scr_ResourceManager : MonoBehaviour
{
	public static scr_ResourceManager Instance;
	public int GetResource(LoF.resourceType type) { return 0; }
}

// c
public class scr_Room : MonoBehaviour { public scr_RoomConfig myConfig; }
public class scr_RoomConfig
{
	public bool containModifier;
	public LoF.modifierTypeEnum modifierType;
}

// e
public class scr_Damageable : MonoBehaviour { public virtual bool ReceiveDamage(LoF.HitData hitData) { return false; } }
