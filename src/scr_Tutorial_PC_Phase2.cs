/// <summary>
/// Second phase of the PC controls tutorial: the aggro-zone fight, where the avatar can die and
/// respawns at respawnPoint.
/// </summary>
public class scr_Tutorial_PC_Phase2 : scr_Tutorial_Phase3
{
}
