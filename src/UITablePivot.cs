/// <summary>
/// The project's NGUI table for the credits and loading-screen texts.
/// </summary>
public class UITablePivot : UITable
{
}
