using UnityEngine;

namespace LoF
{
	/// <summary>
	/// One hit as a damageable receives it. A struct, so each ReceiveDamage works on its own copy
	/// and a shared hit (a DoT buff, an area blast) is not changed by what one target does to it.
	/// </summary>
	public struct HitData
	{
		public float damage;
		/// <summary>
		/// Relic hits break obstacles at once and strip a second health bar whatever the damage.
		/// </summary>
		public bool isRelic;
		public bool isMobility;
		public bool usingPushBack;
		public bool usingSpecialImpact;
		public bool usingExplosvieDeath;
		public Vector3 hitPosition;
		public scr_Pushback pushback;
		/// <summary>
		/// Name of what dealt the hit, read by immunities and kill stats; may be null.
		/// </summary>
		public string source;

		public HitData(bool iscrit, float damage, bool isExplosion = false, bool isSees = false, bool isMagic = false,
			Vector3 hitPos = default(Vector3), scr_Pushback pushback = null, string sourceType = null, bool isMobility = false)
		{
			isRelic = iscrit;
			this.damage = damage;
			usingPushBack = isExplosion;
			usingSpecialImpact = isSees;
			usingExplosvieDeath = isMagic;
			hitPosition = hitPos;
			this.pushback = pushback;
			source = sourceType;
			this.isMobility = isMobility;
		}
	}
}
