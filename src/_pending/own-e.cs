// Placeholders for other workers' types used by the e branch; deleted at merge.
using System.Collections.Generic;
using UnityEngine;

public class scr_GOList : MonoBehaviour
{
	public static scr_GOList Instance;
	public List<LoF.deadPoint> deadList = new List<LoF.deadPoint>();
	public scr_Avatar GetCurrentAvatarScript() { return null; }
	public scr_CameraScript GetCameraScript() { return null; }
	public List<scr_NmeMain> GetNmesWithinRadius(Vector3 pos, float radius) { return null; }
}

public class scr_TutorialManager : MonoBehaviour
{
	public static scr_TutorialManager Instance;
	public virtual void SetAggroCompletedForControlsTutorial(int aggroIndex) { }
}

public class scr_Relic
{
	public int tier;
}

public enum IndicatorsTypeEnum { AggroZone }

namespace LoF
{
	public class HitData
	{
		public Vector3 hitPosition;
	}
}
