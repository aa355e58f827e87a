namespace LoF
{
	/// <summary>
	/// The kind of room object; only Standard rooms spawn a reward chest and cap health drops.
	/// </summary>
	public enum roomType
	{
		Standard
	}
}
