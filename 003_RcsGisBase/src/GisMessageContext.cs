using System.Text.Json.Serialization;

namespace RcsGisBase;

/// <summary>
/// Kontext generátoru System.Text.Json pro dávky zpráv. Každý typ, který se vkládá do
/// GisMessage.ParamList, musí být uveden, jinak odesílatel skončí NotSupportedException.
/// </summary>
[JsonSerializable(typeof(List<GisMessage>))]
[JsonSerializable(typeof(long))]
[JsonSerializable(typeof(int))]
[JsonSerializable(typeof(double))]
[JsonSerializable(typeof(float))]
[JsonSerializable(typeof(bool))]
[JsonSerializable(typeof(string))]
[JsonSerializable(typeof(byte[]))]
public partial class GisMessageContext : JsonSerializerContext
{
}
