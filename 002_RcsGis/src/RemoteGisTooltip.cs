/*
 * Fetches incident tooltip images from the remote GIS client and shows them in a WPF Image.
 * GetIncidentTooltip remembers the incident and the target Image, then asks the client; the
 * MapIncidentTooltip event returns the image bytes, which are decoded only when they belong to the
 * remembered incident. A separate configuration event sets the tooltip size, reported to bindings
 * through PropertyChanged.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using RcsGisBase;

namespace RcsGis;

public class RemoteGisTooltip : INotifyPropertyChanged, IGisTooltip
{
    private readonly RemoteGisClient _gisClient;
    /// <summary>
    /// Default size, used until the client sends a configuration.
    /// </summary>
    private double _tooltipWidth = 250;
    private double _tooltipHeight = 300;
    private long? _lastIncidentId;
    private BitmapImage? _lastBitmap;
    private Image? _lastImage;

    public RemoteGisTooltip(RemoteGisClient gisClient)
    {
        _gisClient = gisClient;
        _gisClient.GisTooltipConfiguration += GisTooltipConfiguration;
        _gisClient.MapIncidentTooltip += MapIncidentTooltip;
    }

    public double TooltipWidth
    {
        get => _tooltipWidth;
        set
        {
            if (_tooltipWidth != value)
            {
                _tooltipWidth = value;
                OnPropertyChanged();
            }
        }
    }

    public double TooltipHeight
    {
        get => _tooltipHeight;
        set
        {
            if (_tooltipHeight != value)
            {
                _tooltipHeight = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Only the latest incident and Image are kept, so a newer call replaces the target of any
    /// earlier one.
    /// </summary>
    public void GetIncidentTooltip(long incidentId, Image image)
    {
        _lastIncidentId = incidentId;
        _lastImage = image;

        _gisClient.GetMapIncidentTooltip(incidentId);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }

    private void GisTooltipConfiguration(double height, double width)
    {
        TooltipHeight = height;
        TooltipWidth = width;
    }

    private void MapIncidentTooltip(long incidentId, byte[] bytes)
    {
        // Bytes for any other incident, such as an older request, are ignored.
        if (_lastIncidentId == incidentId)
        {
            using (var stream = new MemoryStream(bytes))
            {
                _lastBitmap = new BitmapImage();
                _lastBitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                // when the using block ends.
                _lastBitmap.CacheOption = BitmapCacheOption.OnLoad;
                _lastBitmap.StreamSource = stream;
                _lastBitmap.EndInit();
            }

            _lastImage.Source = _lastBitmap;
        }
    }
}
