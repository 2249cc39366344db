/*
 * Checks that a batch of GisMessage objects survives a round trip through the source-generated
 * GisMessageContext. Typed parameters come back as JsonElement values that must be read with the
 * matching getter, a null ParamList stays null, and method names keep their order.
 */
using System.Text.Json;
using RcsGisBase;
using Xunit;

namespace RcsGis.Tests;

public class GisMessageContextTests
{
    [Fact]
    public void BatchRoundTripsThroughSourceGeneratedContext()
    {
        // Odeslání jako ve StartMessageSender, čtení jako ve StartMessageReceiver a ProcessMessage.
        var payload = JsonSerializer.SerializeToUtf8Bytes(new List<AlarmPlanForGis> { new() { AlarmDegree = 2 } });
        var batch = new List<GisMessage>
        {
            new("GetAlarmPlanResponse", new List<object> { 42L, 1.5d, "text", true, payload }),
            new("GisStartedEvent", null),
        };

        var bytes = JsonSerializer.SerializeToUtf8Bytes(batch, GisMessageContext.Default.ListGisMessage);
        var received = JsonSerializer.Deserialize(bytes, GisMessageContext.Default.ListGisMessage)!;

        Assert.Equal(new[] { "GetAlarmPlanResponse", "GisStartedEvent" }, received.Select(x => x.MethodName));
        Assert.Null(received[1].ParamList);
        var paramList = received[0].ParamList!.Cast<JsonElement>().ToList();
        Assert.Equal(42L, paramList[0].GetInt64());
        Assert.Equal(1.5d, paramList[1].GetDouble());
        Assert.Equal("text", paramList[2].GetString());
        Assert.True(paramList[3].GetBoolean());
        // The byte[] was written as a base64 JSON string, so GetBytesFromBase64 recovers the UTF-8
        // JSON of the alarm plan list, which is then deserialized a second time.
        var alarmPlan = JsonSerializer.Deserialize<List<AlarmPlanForGis>>(paramList[4].GetBytesFromBase64())!;
        Assert.Equal(2, Assert.Single(alarmPlan).AlarmDegree);
    }
}
