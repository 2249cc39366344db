// Plain stand-in for the map engine (not served by any registry; a whole engine is not rebuilt
// here). It is the one map adapter that the program resolves as IRCSAdapter, IRCSGisAdapter,
// IMapPlugin and ISinglePlugin. It draws no map: each command only writes one log line with its
// name and arguments, and the map view it docks is a blank placeholder.
using System.Windows.Controls;
using System.Windows.Media;
using GisPublicContracts.IntegrationDTOs.GeneralDTO;
using GisPublicContracts.IntegrationDTOs.GeometryDTO;
using GisPublicContracts.IntegrationDTOs.IncidentDTO;
using GisPublicContracts.IntegrationDTOs.VehicleDTO;
using GisPublicContracts.IntegrationInterfaces;
using GisPublicContracts.Resources;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TMAPY.GisCore;
using TMAPY.GisCore.PluginComponents;
using TMAPY.GisCore.PluginInterfaces.Map;
using TMAPY.GisCore.ScrutorInterfaces;
using TMAPY.GisCore.WindowComponents;
using Geometry = GisPublicContracts.IntegrationDTOs.GeometryDTO.Geometry;
using Lokalizace = GisPublicContracts.IntegrationDTOs.Lokalizace.Lokalizace;

namespace TMAPY.OrGISPlugin
{
    /// <summary>Prázdný pohled mapy, který se zadokuje do hlavního okna.</summary>
    public class MapPlaceholderView : UserControl, IWindow
    {
    }

    public class MapPlugin : ISingletonService, IRCSAdapter, IRCSGisAdapter, IMapPlugin, ISinglePlugin
    {
        private readonly ILogger<MapPlugin> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly HashSet<IntegrationMapLayers> _hiddenLayers = new();
        private long _lastCrosshairId;

        public MapPlugin(ILogger<MapPlugin> logger, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;
        }

#pragma warning disable CS0067 // Events the blank map never raises: it has no symbols to click or move.
        public event Action<long, long>? AssignVehicleToIncident;
        public event Action<Feature, Geometry, Feature?, Lokalizace>? MoveSymbol;
        public event Action<double, double>? NewFeatureFromMapEvent;
        public event Action<Feature, string>? MenuCommand;
        public event Action<long>? MouseOnOrpEvent;
        public event Action<Geometry, Lokalizace>? NewIncident;
        public event Action<Geometry, long, Lokalizace>? NewObject;
        public event Action<Geometry, long, Lokalizace>? NewTmi;
        public event Action<Geometry, long, Lokalizace>? NewZpv;
        public event Action<long>? FeatureSelected;
        public event EventHandler? MapRendering;
        public event EventHandler? MapRendered;
        public event Action<IEnumerable<Point>, IEnumerable<Point>, double, double, string, List<string>>? NewRouteEvent;
        public event Action<double, double>? PositionClick;
        public event Action<string, int>? SirenEvent;
        public event Action<List<string>>? VoxSelectedEvent;
        public event Action<long, bool, byte[], string>? WsdpGenerationCompleted;
        public event Action<Exception?>? ObjectsLoaded;
        public event Action<List<Feature>>? OSOSSaved;
        public event Action<string, string>? PhoneCallEvent;
        public event Action<string>? SearchHelperEvent;
#pragma warning restore CS0067
        public event EventHandler? GisStartedEvent;

        public string Name => GetType().Namespace!;

        public void InvokeGisStarted() => GisStartedEvent?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Docks the placeholder view. IDockManager (the main window) is resolved here and not in
        /// the constructor: the main window needs RemoteGisClient, which needs this adapter.
        /// </summary>
        public void Initialized() => _serviceProvider.GetRequiredService<IDockManager>().RegisterWindow(new MapPlaceholderView());

        public void ContentRendered()
        {
        }

        public void SortMapLayers() => Log(nameof(SortMapLayers));

        public void AddToSelect(long id, Type type) => Log(nameof(AddToSelect), id, type);
        public void RemoveFromSelect(long id, Type type) => Log(nameof(RemoveFromSelect), id, type);
        public void ClearSelect() => Log(nameof(ClearSelect));
        public void AddIncident(Incident incident) => Log(nameof(AddIncident), incident.Id);
        public void RemoveIncident(long incidentId) => Log(nameof(RemoveIncident), incidentId);
        public void UpdateIncident(Incident incident) => Log(nameof(UpdateIncident), incident.Id);
        public void AddVehicle(Vehicle vehicle) => Log(nameof(AddVehicle), vehicle);
        public void AddVehicle(OtherVehicle vehicle) => Log(nameof(AddVehicle), vehicle);
        public void RemoveVehicle(Vehicle vehicle) => Log(nameof(RemoveVehicle), vehicle);
        public void RemoveOtherVehicle(OtherVehicle vehicle) => Log(nameof(RemoveOtherVehicle), vehicle);
        public void UpdateVehicle(Vehicle vehicle) => Log(nameof(UpdateVehicle), vehicle);
        public void UpdateVehicle(OtherVehicle vehicle) => Log(nameof(UpdateVehicle), vehicle);
        public void ZoomToMapPoint(long id, Type type) => Log(nameof(ZoomToMapPoint), id, type);
        public void ZoomToCoordinates(double x, double y, int wkid) => Log(nameof(ZoomToCoordinates), x, y, wkid);
        public void ZoomToCoordinatesAndScale(double x, double y, double scale, int wkid) => Log(nameof(ZoomToCoordinatesAndScale), x, y, scale, wkid);
        public void ZoomToSelectedItems() => Log(nameof(ZoomToSelectedItems));
        public Task AddFeature(Feature feature) => LogAsync(nameof(AddFeature), feature);
        public Task AddFeatures(List<Feature> features) => LogAsync(nameof(AddFeatures), features.Count);
        public void PanToFeature(long featureId) => Log(nameof(PanToFeature), featureId);
        public Task ZoomToFeatures() => LogAsync(nameof(ZoomToFeatures));
        public void SelectFeature(long featureId, bool select) => Log(nameof(SelectFeature), featureId, select);
        public Task UpdateFeature(Feature feature) => LogAsync(nameof(UpdateFeature), feature);
        public void ZoomToIncident(long incidentId, double? scale, double? rotation) => Log(nameof(ZoomToIncident), incidentId, scale, rotation);
        public Task ExportMapAsync(int width, int height, int dpi, Point center, double scale, string filePath, int quality, IntegrationExportMapLayers layers)
            => LogAsync(nameof(ExportMapAsync), width, height, dpi, center, scale, filePath, quality, layers);
        public void RemoveFeature(long featureId) => Log(nameof(RemoveFeature), featureId);
        public void RemoveAllFeatures() => Log(nameof(RemoveAllFeatures));
        public void AddToTrack(long id, Type type) => Log(nameof(AddToTrack), id, type);
        public void RemoveFromTrack(long id, Type type) => Log(nameof(RemoveFromTrack), id, type);
        public void ClearTracked() => Log(nameof(ClearTracked));
        public void ShowVehicleHistoryTrack(List<VehicleHistoryPosition> positions, long vehicleId, Brush brush, bool zoomTo)
            => Log(nameof(ShowVehicleHistoryTrack), positions.Count, vehicleId, brush, zoomTo);
        public void ClearVehicleHistoryTrack(long vehicleId) => Log(nameof(ClearVehicleHistoryTrack), vehicleId);
        public void ClearAllVehicleHistoryTrack() => Log(nameof(ClearAllVehicleHistoryTrack));
        public void RefreshFeatureLayer(IntegrationMapLayers layer) => Log(nameof(RefreshFeatureLayer), layer);
        public void RefreshFeatureLayer(IntegrationMapLayers layer, long id) => Log(nameof(RefreshFeatureLayer), layer, id);
        public void FilterFeatureLayer(IntegrationMapLayers layer, string filter) => Log(nameof(FilterFeatureLayer), layer, filter);
        public void FilterFeatureLayer(IntegrationMapLayers layer, string filter, Point popupCenterPoint, double radius, bool showPopup)
            => Log(nameof(FilterFeatureLayer), layer, filter, popupCenterPoint, radius, showPopup);
        public void GenerateWsdpPdf(WsdpType type, long id) => Log(nameof(GenerateWsdpPdf), type, id);
        public void RemoveFilterFeatureLayer(IntegrationMapLayers layer) => Log(nameof(RemoveFilterFeatureLayer), layer);

        public void SetFeatureLayerVisibility(IntegrationMapLayers layer, bool visible)
        {
            Log(nameof(SetFeatureLayerVisibility), layer, visible);
            if (visible) _hiddenLayers.Remove(layer); else _hiddenLayers.Add(layer);
        }

        public bool GetFeatureLayerVisibility(IntegrationMapLayers layer)
        {
            Log(nameof(GetFeatureLayerVisibility), layer);
            return !_hiddenLayers.Contains(layer);
        }

        public void NotifyEndFeatureEdit(long featureId) => Log(nameof(NotifyEndFeatureEdit), featureId);
        public void NotifyEditFeatureMove(long featureId, Geometry geometry) => Log(nameof(NotifyEditFeatureMove), featureId, geometry);
        public void DrawCircle(Point center, int radius, Brush brush, string label, long id) => Log(nameof(DrawCircle), center, radius, brush, label, id);
        public void DrawLine(List<Point> points, Brush brush, string label, long id) => Log(nameof(DrawLine), points.Count, brush, label, id);
        public void ClearLine(long id) => Log(nameof(ClearLine), id);
        public void ClearLine() => Log(nameof(ClearLine));
        public void ApplyConfiguration(string configuration) => Log(nameof(ApplyConfiguration), configuration);
        public void SetCaller(Caller caller, Lokalizace location) => Log(nameof(SetCaller), caller, location);
        public void SetCaller(Caller caller, Brush brush, long? incidentId) => Log(nameof(SetCaller), caller, brush, incidentId);
        public void SetCallerPolygon(Caller caller, Polygon polygon) => Log(nameof(SetCallerPolygon), caller, polygon);
        public void SetCallerCircle(Caller caller, CircleSection circle) => Log(nameof(SetCallerCircle), caller, circle);
        public void RemoveCaller(long callerId) => Log(nameof(RemoveCaller), callerId);

        /// <summary>The blank map holds no telephony area, so no incident lies inside one.</summary>
        public bool IncidentInsideTelephonyAreaCheck(long incidentId)
        {
            Log(nameof(IncidentInsideTelephonyAreaCheck), incidentId);
            return false;
        }

        public Task SetRoutingStartEnd(Point start, Point end, List<Point> stops, int value1, int value2, int value3, bool flag, string text)
            => LogAsync(nameof(SetRoutingStartEnd), start, end, stops.Count, value1, value2, value3, flag, text);
        public void RemoveRouting() => Log(nameof(RemoveRouting));
        public void DrawRoutingStartEnd(Point start, Point end, List<Point> points, double length, int time)
            => Log(nameof(DrawRoutingStartEnd), start, end, points.Count, length, time);
        public void ShowPlannedRoute(long vehicleId, long incidentId) => Log(nameof(ShowPlannedRoute), vehicleId, incidentId);
        public void RemovePlannedRoutes() => Log(nameof(RemovePlannedRoutes));

        /// <summary>Each crosshair gets a new id, which RemoveCrosshair takes back.</summary>
        public Task<long> SetCrosshairAsync(double x, double y, long id)
        {
            Log(nameof(SetCrosshairAsync), x, y, id);
            return Task.FromResult(Interlocked.Increment(ref _lastCrosshairId));
        }

        public void RemoveCrosshair(long crosshairId) => Log(nameof(RemoveCrosshair), crosshairId);
        public Task DrawPplAsync(long id) => LogAsync(nameof(DrawPplAsync), id);
        public void ClearDrawPpl() => Log(nameof(ClearDrawPpl));
        public Task DrawPplRoutesAsync(long id, List<int> routes) => LogAsync(nameof(DrawPplRoutesAsync), id, string.Join(" ", routes));
        public void ClearDrawPplRoutes() => Log(nameof(ClearDrawPplRoutes));

        private void Log(string command, params object?[] arguments)
        {
            _logger.LogInformation("{Command}({Arguments})", command, string.Join(", ", arguments));
        }

        private Task LogAsync(string command, params object?[] arguments)
        {
            Log(command, arguments);
            return Task.CompletedTask;
        }
    }
}
