namespace RcsGisBase;

/// <summary>
/// Jedna zpráva rourového protokolu: název metody a její parametry.
/// Parametry se na straně příjemce čtou jako JsonElement.
/// </summary>
public class GisMessage
{
    public GisMessage(string methodName, List<object>? paramList)
    {
        MethodName = methodName;
        ParamList = paramList;
    }

    public string MethodName { get; }

    public List<object>? ParamList { get; }
}
