namespace RcsGisBase;

/// <summary>
/// Položka poplachového plánu, kterou posílá hostitel v odpovědi GetAlarmPlanResponse.
/// </summary>
public class AlarmPlanForGis
{
    public int AlarmDegree { get; set; }
}
