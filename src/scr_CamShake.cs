/// <summary>
/// Settings of one camera shake, set in the inspector and played through
/// scr_CameraScript.ShakeCam.
/// </summary>
[System.Serializable]
public class scr_CamShake
{
	public float intensity = 0.3f;
	public float duration = 0.3f;
	public bool oscillate = true;
}
