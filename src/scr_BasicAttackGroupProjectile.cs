using UnityEngine;

/// <summary>
/// Spawns and takes back the heroes' basic attack projectiles: pooled shots go through the
/// pooler, and the charged big shot is created fresh and destroyed when it ends.
/// </summary>
public class scr_BasicAttackGroupProjectile : MonoBehaviour
{
	public static scr_BasicAttackGroupProjectile instance;

	public GameObject rasimovProjectilePrefab;
	public GameObject rasimovBigProjectilePrefab;

	void Awake()
	{
		instance = this;
	}

	public void ReturnProj(scr_BasicAttackProjectile proj)
	{
		scr_Pooler.instance.ReturnProjToPool(proj.gameObject);
	}

	/// <summary>
	/// One flame, turned by a random angle of up to maxAngleOffset either side.
	/// </summary>
	public void RasimovShootNormal(Vector3 pos, Quaternion rot, BasicAttack_Rasimov param)
	{
		rot *= Quaternion.Euler(0f, Random.Range(-param.maxAngleOffset, param.maxAngleOffset), 0f);
		scr_Pooler.instance.InstantiateProjectileFromPool(rasimovProjectilePrefab, pos, rot);
	}

	public void RasimovShootBigNonPooled(Vector3 pos, Quaternion rot)
	{
		GameObject go = Instantiate(rasimovBigProjectilePrefab, pos, rot) as GameObject;
		// Not from the pooler, so it is set up here; PoolReturn destroys it.
		go.GetComponent<scr_BasicAttackProjectile>().PoolStart();
	}
}
