/*
 * Fills a bindable alarm-plan list for the incident whose context menu was opened. Opening the
 * menu clears the list, records the incident id and the current dispatcher, and asks the client
 * for the plan. A reply is applied only if it matches the latest incident, and it is applied on
 * the recorded dispatcher. A Separator is inserted wherever the alarm degree changes.
 */
using RcsGisBase;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Threading;
using GisPublicContracts.IntegrationDTOs.IncidentDTO;

namespace RcsGis
{
    public class RemoteGisAlarmPlan : IGisAlarmPlan
    {
        public ObservableCollection<object> AlarmPlanCollection { get; } = new ObservableCollection<object>();

        private readonly RemoteGisClient _gisClient;

        private Dispatcher _dispatcher;
        /// <summary>
        /// Replies to earlier requests are dropped once a newer incident has been requested.
        /// </summary>
        private long _lastIncidentId;
        public RemoteGisAlarmPlan(RemoteGisClient gisClient)
        {
            _gisClient = gisClient;
            _gisClient.GetAlarmPlanResponse += GetAlarmPlanResponse;
            _gisClient.IncidentContextMenuOnOpened = incident => { if (incident != null) { GetAlarmPlan(incident.Id); } };
        }

        private void GetAlarmPlan(long incidentId)
        {
            // Captured at request time because the reply may arrive on another thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            AlarmPlanCollection.Clear();
            _lastIncidentId = incidentId;
            _gisClient.GetAlarmPlan(incidentId);
        }
        private void GetAlarmPlanResponse(long incidentId, List<AlarmPlanForGis> alarmPlanList)
        {
            if (_lastIncidentId == incidentId)
            {
                // If no request has been made yet, the dispatcher is null and the reply is
                // dropped.
                _dispatcher?.Invoke(() =>
                {
                    // A second reply for the same incident replaces the list instead of adding to it.
                    AlarmPlanCollection.Clear();
                    AlarmPlanForGis prevAlarmPlanItem = null;
                    foreach (var alarmPlanItem in alarmPlanList)
                    {
                        // Example: degrees 1, 1, 2 give item, item, Separator, item, with no
                        // separator at either end.
                        if (prevAlarmPlanItem != null && prevAlarmPlanItem.AlarmDegree != alarmPlanItem.AlarmDegree)
                        {
                            AlarmPlanCollection.Add(new Separator());
                        }
                        AlarmPlanCollection.Add(alarmPlanItem);
                        prevAlarmPlanItem = alarmPlanItem;
                    }
                });
            }
        }
    }
}
