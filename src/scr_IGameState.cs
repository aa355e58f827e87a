/// <summary>
/// What the game manager asks of its current state: started when it is assigned, updated each
/// frame, ended when another state takes its place.
/// </summary>
public interface scr_IGameState
{
	void Start();
	void Update();
	void End();
	bool UseControl();
}
