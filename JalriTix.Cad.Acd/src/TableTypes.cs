/// <summary>
/// Two table kinds, HOST and CURRENT, declared outside any namespace.
/// </summary>
public enum TableTypes
{
    HOST,
    CURRENT
}
