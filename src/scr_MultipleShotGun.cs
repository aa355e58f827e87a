using UnityEngine;

/// <summary>
/// One of the two floating guns of the multiple shot glyph; it plays its recoil and muzzle flash
/// when the glyph fires from it.
/// </summary>
public class scr_MultipleShotGun : MonoBehaviour
{
	public Animator animator;
	public GameObject muzzleFlash;
	public Transform muzzle;

	public void Shoot()
	{
		animator.SetTrigger("Shoot");
		if (muzzle)
		{
			scr_Pooler.instance.InstantiateFXFromPool(muzzleFlash, muzzle, true, 0.5f);
		}
	}
}
