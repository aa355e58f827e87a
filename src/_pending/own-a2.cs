// Placeholders for types owned by other workers: only the members the new a2 classes call.
// Deleted at merge; the owners' classes take their place.
using System;
using System.Collections.Generic;
using UnityEngine;

public class scr_GOList : MonoBehaviour
{
	public static scr_GOList Instance;
	public scr_Avatar GetCurrentAvatarScript() { return null; }
	public scr_Player GetPlayerScript() { return null; }
	public scr_CameraScript GetCameraScript() { return null; }
	public void DeleteAllProjectile() { }
}

public class scr_DevManager : MonoBehaviour
{
	public static scr_DevManager Instance;
	public float debugTimeRatio = 1f;
}

public class scr_Analytic : MonoBehaviour
{
	public static scr_Analytic Instance;
	public void TutorialFailsafeTrigger(string name) { }
}

public class scr_ResourceManager : MonoBehaviour
{
	public static scr_ResourceManager Instance;
	public int GetResource(LoF.resourceType type) { return 0; }
}

public class scr_AggroCylinder : MonoBehaviour
{
	public Action<scr_NmeMain> nmeSpawned;
	public List<scr_NmeMain> nmeListToSpawn = new List<scr_NmeMain>();
	public void DestroyAggro() { }
}

public class scr_Ragdoll : MonoBehaviour
{
}
