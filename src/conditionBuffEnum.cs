/// <summary>
/// Two buff-condition cases; inBuff is 0, the default of unset fields.
/// </summary>
public enum conditionBuffEnum
{
	inBuff,
	notInBuff
}
