/*
 * Declares the delegate signatures for callbacks; RemoteGisRouting and RemoteGisTooltip subscribe
 * handlers matching the tooltip bytes, routing response and tooltip size shapes.
 */
using System.Collections.Generic;
using System.Windows;
using RcsGisBase;

namespace RcsGis;

public delegate void RequiresChangeWindowPosition(
    double top,
    double left,
    double width,
    double height,
    WindowState windowState);

public delegate void NewBusyMessage(string busyMessage);

public delegate void MapIncidentTooltipHandler(long incidentId, byte[] bytes);
    
public delegate void GetAlarmPlanHandler(long incidentId, List<AlarmPlanForGis> alarmPlanList);

public delegate void GisRoutingResponseHandler(string routingId, float time);

/// <summary>
/// Height comes before width, matching the order in which GisTooltipConfiguration assigns them.
/// </summary>
public delegate void GisTooltipConfigurationHandler(double height, double width);
