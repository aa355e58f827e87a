using UnityEngine;
using LoF;

/// <summary>
/// The basic attack itself: the shot effects played each time the avatar fires.
/// </summary>
[System.Serializable]
public class scr_AttackPowerPulse : scr_Power
{
	public GameObject shotFXPrefab;
	public GameObject bigShotFXPrefab;

	public void BasicAttackShot(scr_Avatar av)
	{
		PlayShotFX(av, shotFXPrefab);
		// Rasimov's flames and BigMo's beam play their own looping sounds.
		if (av.currentCharacter != CharacterEnum.Rasimov && av.currentCharacter != CharacterEnum.BigMo)
			LoF_AudioUtilities.PlaySFX(av.audioParameters.basicAttack);
	}

	public void RasimovBigShot(scr_Avatar_Rasimov av)
	{
		PlayShotFX(av, bigShotFXPrefab);
	}

	static void PlayShotFX(scr_Avatar av, GameObject prefab)
	{
		if (prefab)
			scr_Pooler.instance.InstantiateFXFromPool(prefab, av._ShootingHand.position, av.tr.rotation, av.tr.parent, 1f, false);
	}
}
