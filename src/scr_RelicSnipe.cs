/*
 * Fires a snipe projectile from the avatar's shooting hand. From tierForDoubleSnipe it also fires
 * a second one, mirrored behind the avatar and facing the other way. A coroutine holds mobility
 * for a platform-dependent channel delay before it returns control. With doNotActivate set, snipes
 * repeat every frame until Escape is pressed.
 */
using UnityEngine;
using System.Collections;
using LoF;

[System.Serializable]
public class scr_RelicSnipe : scr_Relic 
{
	public float animationSpeedPC;

	public GameObject projectile;
    public GameObject projectileTier2;

    public float delaiChannel;
    public float delaiChannelPC;

    public float delaiExplosion;
	public float delaiExplosionPC;

    public int damageTier1;
    public int damageTier2;
    public int damageTier3;
    public float radius;

    public bool doNotActivate;

    public int tierForDoubleSnipe;

    public override void Shoot()
	{
		base.Shoot();

		_Avatar.StartCoroutine(snipeChannel());

        if (doNotActivate)
            _Avatar.StartCoroutine(ShootInfiniteSnipe());
        else
        {
            ShootSnipe(false);

            if(tier >= tierForDoubleSnipe)
                ShootSnipe(true);
        }
    }

	IEnumerator snipeChannel()
	{
		_Avatar.RelicPauseMobility();
        // iOS-like behaviour waits delaiChannel, otherwise delaiChannelPC, measured in avatar
        // time.
        yield return Utils.WaitForSecondsAvatarTime(scr_PerformanceManager.instance.BehaveLikeIOS ? delaiChannel : delaiChannelPC);
			
		_Avatar.RelicReleaseControls(false);
		_Avatar.SpecialPowerBlocked = false;
	}

    IEnumerator ShootInfiniteSnipe()
    {
        while (!Input.GetKeyDown(KeyCode.Escape))
        {
            yield return new WaitForEndOfFrame();

            ShootSnipe(false);

            if (tier >= tierForDoubleSnipe)
                ShootSnipe(true);
        }
    }

    void ShootSnipe(bool reverse)
    {
        Vector3 spawnPos = _Avatar._ShootingHand.transform.position;
        if(reverse)
        {
            // Reflects the hand through the avatar horizontally while keeping hand height: a hand
            // at (1,1.5,0) with the avatar at the origin gives dir (-1,0,0) and a spawn at
            // (-1,1.5,0).
            Vector3 dir = _Avatar.tr.position - spawnPos;
            dir.y = 0;
            spawnPos += 2 * dir;
        }

        GameObject go = MonoBehaviour.Instantiate(GetProjectile(), spawnPos, _Avatar.tr.rotation) as GameObject;
        if(reverse)
        {
            go.transform.Rotate(0, 180, 0);
        }
        scr_Snipe snipe = go.GetComponent<scr_Snipe>();
        snipe.DataLoad(this);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.snipe, false);
    }

    public GameObject GetProjectile()
    {
        // Tiers below 2 use the base projectile.
        if(tier < 2)
        {
            return projectile;
        }
        else
        {
            return projectileTier2;
        }
    }

    public float GetDamage()
    {
        switch(tier)
        {
            // Tier 1 and any tier outside 2 to 3 use damageTier1, scaled by the avatar's relic
            // damage ratio.
            default:
                return damageTier1 * _Avatar.RelicDamageRatio;
            case 2:
                return damageTier2 * _Avatar.RelicDamageRatio;
            case 3:
                return damageTier3 * _Avatar.RelicDamageRatio;
        }
    }
}
