using UnityEngine;

/// <summary>
/// A row of the collection's stats page. Rows that only carry a title are plain items; stat rows
/// are scr_CollectionStat.
/// </summary>
public class scr_CollectionStatItem : MonoBehaviour
{
	public UILabel nameLabel;
}
