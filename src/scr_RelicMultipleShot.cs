/*
 * Runs a multi-shot relic cast. Initiate builds a parent object that holds two gun visuals. Each
 * tap target that WaitForTarget receives fires one projectile, and targeting is re-armed until the
 * shot total is reached; control is then handed back and the guns are removed. The shot total is
 * projectileToFire, plus one once tier reaches tierForAddedProjectile, and _ShotFired counts
 * toward it across calls. Shoot alternates between the two guns and, from tierForSplashEnding,
 * uses the splash prefab for the final shot. Reset removes the guns early and still spends the
 * attack charge if a sequence was under way.
 */
using UnityEngine;
using LoF;

[System.Serializable]
public class scr_RelicMultipleShot : scr_Relic {

	/// <summary>
	/// Parent of both gun visuals: turning it aims both guns together, and destroying it removes
	/// both.
	/// </summary>
	GameObject _Guns;

	GameObject _Gun1;
	GameObject _Gun2;

    scr_MultipleShotGun _GunScr1;
    scr_MultipleShotGun _GunScr2;

    public Material matT2;

	public GameObject hatPrefab;
	public GameObject gunPrefab;

	public GameObject projectilePrefab;
    public GameObject projectileSplashPrefab;
    public float projectileSpeed;
	public int projectileDamage;
	public int projectileToFire;
    public int tierForAddedProjectile;
    public int tierForSplashEnding;

    public int splashRange;

    public float gunVisualDistance;

    public float delayBeforeGunRemoval=0.25f;

    /// <summary>
    /// Shots fired in the current cast; set back to zero only in Initiate.
    /// </summary>
    int _ShotFired;

    /// <summary>
    /// Not reset in Initiate, so the alternation carries over between casts; while false, the gun
    /// placed at +gunVisualDistance (_GunScr2) fires.
    /// </summary>
    bool _ShootingLeftGun;
    /// <summary>
    /// True from the first shot until the last one, so Reset can tell that an attack charge is
    /// still owed.
    /// </summary>
    bool _Shooting;

    /// <summary>
    /// Checks if the spell can still be cancelled.
    /// </summary>
    public override bool CanBeCancelled
    {
        get
        {
            // Cancelling is refused as soon as one shot has gone out.
            return _ShotFired < 1;
        }
    }


	// Use this for initialization
	public override void Initiate () {
        base.Initiate();
        _Avatar.RelicPauseOffensive(false);
        _Avatar.RelicPauseMobility();
		_ShotFired = 0;
        _Shooting = false;

        // Removes a rig left over from an earlier cast before a new one is built.
        if (_Guns)
        {
            MonoBehaviour.Destroy(_Guns);
        }

		_Guns = new GameObject("Guns");
		_Guns.transform.position = _Avatar.tr.position;
		_Guns.transform.rotation = _Avatar.tr.rotation;

		_Gun1 = MonoBehaviour.Instantiate(gunPrefab, _Avatar.tr.position, _Avatar.tr.rotation) as GameObject;
        _Gun2 = MonoBehaviour.Instantiate(gunPrefab, _Avatar.tr.position, _Avatar.tr.rotation) as GameObject;

		_Gun1.transform.parent = _Guns.transform;
		_Gun2.transform.parent = _Guns.transform;

        // The guns sit gunVisualDistance to either side of the rig along its local x axis.
        _Gun1.transform.localPosition = new Vector3(-gunVisualDistance, 0, 0);
        _Gun2.transform.localPosition = new Vector3(gunVisualDistance, 0, 0);

		_GunScr1 = _Gun1.GetComponent<scr_MultipleShotGun>();
		_GunScr2 = _Gun2.GetComponent<scr_MultipleShotGun>();

        if (tier >= 2)
        {
            foreach (Renderer r in _Gun1.GetComponentsInChildren<Renderer>())
            {
                r.material = matT2;
            }
            foreach (Renderer r in _Gun2.GetComponentsInChildren<Renderer>())
            {
                r.material = matT2;
            }
        }
	}

    /// <summary>
    /// Waits for target selection.
    /// </summary>
    public override void WaitForTarget() 
	{
        // Before a tap, with non-iOS behaviour, the rig tracks the pointer; the aim point is
        // flattened to avatar height so the guns only yaw.
        if (!scr_PerformanceManager.instance.BehaveLikeIOS)
        {
            Vector3 aim = _InputManager.GetTouchPosition(aimAtAttackHeight);
            aim.y = _Avatar.tr.position.y;
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Glyph);
            _Guns.transform.LookAt(aim);
        }

        if (_InputManager.LookForTapTarget(tapTargetCount, aimAtAttackHeight, needGround, true))
        {
            Vector3 target = _InputManager.TargetList[0];

            target.y = _Avatar.tr.position.y;

            toLook = target;

            _Guns.transform.LookAt(toLook);

            _Avatar.StartSuperAttackAnimation(animation, animationSpeed);

            Shoot();

            _Shooting = true;
    
            _ShotFired += 1;
        
            // Example: projectileToFire 3 at a tier at or above tierForAddedProjectile gives 4
            // shots, so after the third shot _ShotFired is 3 and targeting is re-armed once more
            // with a single charge.
            if(_ShotFired < (tier >= tierForAddedProjectile ? projectileToFire + 1 : projectileToFire) )
            {
                _InputManager.InitiateTapTarget(chargesType.AttackCharge, true, 1);
                _Avatar.HideCancelButton();
            }
            else
            {
                // Final shot: restores the cursor and controls, consumes the attack charge and
                // schedules the rig's removal.
                scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
                LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs, false);
                _Avatar.SetOnRelicPowerAction(false);
                _Avatar.RelicReleaseControls(true);
                _Avatar.UseATKCharge();
                _Avatar.RelicPauseOffensive(true);
                _InputManager.ResumeControllers();
                _Shooting = false;

                // The rig stays for delayBeforeGunRemoval seconds while both gun animators run at
                // a tenth of normal speed.
                MonoBehaviour.Destroy(_Guns, delayBeforeGunRemoval);
                _GunScr1.animator.speed = 0.1f;
                _GunScr2.animator.speed = 0.1f;
            }
        }
    }

    public bool IsShooting()
    {
        return _Shooting;
    }

	public override void Shoot()
	{
		// Spawns at the avatar's horizontal position but at shooting-hand height, one unit ahead
		// along the rig's facing.
		Vector3 pos = _Avatar.tr.position;
		pos.y = _Avatar._ShootingHand.transform.position.y;

        // _ShotFired is incremented only after Shoot returns, so it equals the total minus one on
        // the last shot; with 4 shots, the shot taken at _ShotFired 3 is the splash one.
        bool isSplashProj = tier >= tierForSplashEnding && _ShotFired == (tier >= tierForAddedProjectile ? projectileToFire + 1 : projectileToFire) - 1;
        GameObject go = MonoBehaviour.Instantiate(GetProjectile(isSplashProj), pos + _Guns.transform.forward,  _Guns.transform.rotation) as GameObject;
        scr_MultipleShotProjectile p = go.GetComponent<scr_MultipleShotProjectile>();
        p.DataLoader(this, isSplashProj);
        // When the projectile ends, its accumulated damage is reported in a new analytics event.
        p.endCallback = delegate (scr_Projectile callbackProj)
        {
            scr_PowerAnalytic analytic = new scr_PowerAnalytic(this);
            analytic.totalDamage += callbackProj.TotalDamage;
            analytic.SendEvent();
        };

		if(_ShootingLeftGun)
		{
			_GunScr1.Shoot();

		}
		else
		{
			_GunScr2.Shoot();
		}

		// Toggled after each shot so that consecutive shots alternate guns.
		_ShootingLeftGun = !_ShootingLeftGun;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.multipleShoot, false);
	}

    public int GetDamage()
	{
        // The cast truncates: 10 damage at a 1.25 ratio gives 12.5, which is returned as 12.
        return (int)(projectileDamage * _Avatar.RelicDamageRatio);
	}

    public GameObject GetProjectile(bool splashProj)
    {
        if(splashProj)
        {
            return projectileSplashPrefab;
        }
        else
        {
            return projectilePrefab;
        }
    }

    public override void Reset()
	{
        base.Reset();
		// With no rig there is nothing to tear down, and controls and the charge are left
		// untouched.
		if(!_Guns)
		{
			return;
		}

		MonoBehaviour.Destroy(_Guns);
        _Avatar.RelicReleaseControls(true);

        // Aborting mid-sequence still spends the attack charge that the final shot would have
        // used.
        if(_Shooting)
        {
            _Avatar.UseATKCharge();
            _Shooting = false;
        }
    }
}
