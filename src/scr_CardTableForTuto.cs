/// <summary>
/// The card table of the cards tutorial ("TowerTutorial" kit).
/// </summary>
public class scr_CardTableForTuto : scr_CardTable
{
}
