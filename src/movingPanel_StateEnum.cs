/// <summary>
/// Which end of its path a moving panel is at: myPointA or myPointB.
/// </summary>
public enum movingPanel_StateEnum
{
	PointA,
	PointB
}
