/// <summary>
/// Two kinds: a plain connection, the zero default, or a node modification.
/// </summary>
public enum ConnectionType
{
    Connection = 0,
    ModifyNode = 1
}
