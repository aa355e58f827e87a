/// <summary>
/// Fourth and last phase of the PC controls tutorial: the final aggro-zone fight, where the
/// avatar can die and respawns at respawnPoint.
/// </summary>
public class scr_Tutorial_PC_Phase4 : scr_Tutorial_Phase6
{
}
