/*
 * Requests a route time for a vehicle from the remote GIS client and shows the answer
 * asynchronously. CalculateRoutingTime clears the old value, tags the request with a fresh id and
 * sends it; the GisRoutingResponse event later delivers the time, which is kept only if its id
 * matches the latest request. The formatted time goes into RoutingTime, raising PropertyChanged,
 * and is written into the TextBlock through the dispatcher captured at request time.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Threading;
using RcsGisBase;

namespace RcsGis;

public class RemoteGisRouting : INotifyPropertyChanged, IGisRouting
{
    private readonly RemoteGisClient _gisClient;
    private string _routingTime = string.Empty;
    private TextBlock? _textBlock;
    private Dispatcher? _dispatcher;
    private string? _lastRoutingId;

    public RemoteGisRouting(RemoteGisClient gisClient)
    {
        _gisClient = gisClient;
        _gisClient.GisRoutingResponse += GisRoutingResponse;
    }

    public string RoutingTime
    {
        get => _routingTime;
        set
        {
            if (_routingTime != value)
            {
                _routingTime = value;
                OnPropertyChanged();
            }
        }
    }

    public string CalculateRoutingTime(long vehicleId, TextBlock textBlock)
    {
        // Captured so the response handler can marshal the TextBlock update back to the calling
        // thread.
        _dispatcher = Dispatcher.CurrentDispatcher;

        RoutingTime = string.Empty;

        _textBlock = textBlock;
        if (_textBlock != null)
        {
            _textBlock.Text = string.Empty;
        }

        // Without a positive id or a target TextBlock, no request is sent and the cleared value is
        // returned.
        if (vehicleId > 0 && textBlock != null)
        {
            // Each request gets a new id, so a late answer to an earlier request fails the check
            // in GisRoutingResponse and is dropped.
            _lastRoutingId = Guid.NewGuid().ToString();

            _gisClient.GisRouting(vehicleId, _lastRoutingId);
        }

        // Returns the value cleared above unless a matching response arrived during the GisRouting
        // call.
        return RoutingTime;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }

    private void GisRoutingResponse(string routingId, float time)
    {
        if (routingId == _lastRoutingId)
        {
            // Reads time as minutes, for example 90.5 gives 01 from 90.5/60, 30 from 90.5%60 and
            // 30 from 5430%60, so "01:30:30".
            RoutingTime = $"{Math.Truncate(time/60):00}:{Math.Truncate(time % 60):00}:{Math.Truncate((time * 60) % 60):00}";

            _dispatcher?.Invoke(() =>
            {
                if (_textBlock != null)
                {
                    _textBlock.Text = RoutingTime;
                }
            });
        }
    }
}
