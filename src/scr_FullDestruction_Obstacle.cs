/// <summary>
/// An obstacle that disappears completely once its break has played out.
/// </summary>
public class scr_FullDestruction_Obstacle : scr_DestructibleObjects
{
	public override void BreakObstacle(LoF.HitData hData)
	{
		base.BreakObstacle(hData);
		StartCoroutine(FullDestroyObstacle(explosionDuration));
	}
}
