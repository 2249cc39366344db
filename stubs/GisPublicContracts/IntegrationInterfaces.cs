// Stand-in for the map framework's integration interfaces (not served by any registry): the map
// adapter that RemoteGisClient drives, and the enums that travel as ints over the pipe. Members and
// signatures are those that RcsGis calls; event arguments that RemoteGisClient sends unchanged are
// of types that GisMessageContext knows (long, int, double, bool, string).
using Brush = System.Windows.Media.Brush;
using GisPublicContracts.IntegrationDTOs.GeneralDTO;
using GisPublicContracts.IntegrationDTOs.GeometryDTO;
using GisPublicContracts.IntegrationDTOs.IncidentDTO;
using GisPublicContracts.IntegrationDTOs.VehicleDTO;
using GisPublicContracts.Resources;
using Lokalizace = GisPublicContracts.IntegrationDTOs.Lokalizace.Lokalizace;

namespace GisPublicContracts.IntegrationInterfaces
{
    public enum IntegrationMapLayers
    {
        MapZasahJendotka,
        MapZasahObjekt,
        MapZasahTimedOpatreni,
        MapZasahZdrojVody,
        MapZasahTabor
    }

    public enum IntegrationExportMapLayers
    {
    }

    /// <summary>Fasáda mapy, kterou ovládá hostitel přes rouru.</summary>
    public interface IRCSAdapter
    {
        event Action<long, long>? AssignVehicleToIncident;
        event Action<Feature, Geometry, Feature?, Lokalizace>? MoveSymbol;
        event Action<double, double>? NewFeatureFromMapEvent;
        event Action<Feature, string>? MenuCommand;
        event Action<long>? MouseOnOrpEvent;
        event Action<Geometry, Lokalizace>? NewIncident;
        event Action<Geometry, long, Lokalizace>? NewObject;
        event Action<Geometry, long, Lokalizace>? NewTmi;
        event Action<Geometry, long, Lokalizace>? NewZpv;
        event Action<long>? FeatureSelected;
        event EventHandler? MapRendering;
        event EventHandler? MapRendered;
        event Action<IEnumerable<Point>, IEnumerable<Point>, double, double, string, List<string>>? NewRouteEvent;
        event EventHandler? GisStartedEvent;
        event Action<double, double>? PositionClick;
        event Action<string, int>? SirenEvent;
        event Action<List<string>>? VoxSelectedEvent;
        event Action<long, bool, byte[], string>? WsdpGenerationCompleted;
        event Action<Exception?>? ObjectsLoaded;
        event Action<List<Feature>>? OSOSSaved;
        event Action<string, string>? PhoneCallEvent;
        event Action<string>? SearchHelperEvent;

        void AddToSelect(long id, Type type);
        void RemoveFromSelect(long id, Type type);
        void ClearSelect();
        void AddIncident(Incident incident);
        void RemoveIncident(long incidentId);
        void UpdateIncident(Incident incident);
        void AddVehicle(Vehicle vehicle);
        void AddVehicle(OtherVehicle vehicle);
        void RemoveVehicle(Vehicle vehicle);
        void RemoveOtherVehicle(OtherVehicle vehicle);
        void UpdateVehicle(Vehicle vehicle);
        void UpdateVehicle(OtherVehicle vehicle);
        void ZoomToMapPoint(long id, Type type);
        void ZoomToCoordinates(double x, double y, int wkid);
        void ZoomToCoordinatesAndScale(double x, double y, double scale, int wkid);
        void ZoomToSelectedItems();
        Task AddFeature(Feature feature);
        Task AddFeatures(List<Feature> features);
        void PanToFeature(long featureId);
        Task ZoomToFeatures();
        void SelectFeature(long featureId, bool select);
        Task UpdateFeature(Feature feature);
        void ZoomToIncident(long incidentId, double? scale, double? rotation);
        Task ExportMapAsync(int width, int height, int dpi, Point center, double scale, string filePath, int quality, IntegrationExportMapLayers layers);
        void RemoveFeature(long featureId);
        void RemoveAllFeatures();
        void AddToTrack(long id, Type type);
        void RemoveFromTrack(long id, Type type);
        void ClearTracked();
        void ShowVehicleHistoryTrack(List<VehicleHistoryPosition> positions, long vehicleId, Brush brush, bool zoomTo);
        void ClearVehicleHistoryTrack(long vehicleId);
        void ClearAllVehicleHistoryTrack();
        void RefreshFeatureLayer(IntegrationMapLayers layer);
        void RefreshFeatureLayer(IntegrationMapLayers layer, long id);
        void FilterFeatureLayer(IntegrationMapLayers layer, string filter);
        void FilterFeatureLayer(IntegrationMapLayers layer, string filter, Point popupCenterPoint, double radius, bool showPopup);
        void GenerateWsdpPdf(WsdpType type, long id);
        void RemoveFilterFeatureLayer(IntegrationMapLayers layer);
        void SetFeatureLayerVisibility(IntegrationMapLayers layer, bool visible);
        bool GetFeatureLayerVisibility(IntegrationMapLayers layer);
        void NotifyEndFeatureEdit(long featureId);
        void NotifyEditFeatureMove(long featureId, Geometry geometry);
        void DrawCircle(Point center, int radius, Brush brush, string label, long id);
        void DrawLine(List<Point> points, Brush brush, string label, long id);
        void ClearLine(long id);
        void ClearLine();
        void ApplyConfiguration(string configuration);
        void SetCaller(Caller caller, Lokalizace location);
        void SetCaller(Caller caller, Brush brush, long? incidentId);
        void SetCallerPolygon(Caller caller, Polygon polygon);
        void SetCallerCircle(Caller caller, CircleSection circle);
        void RemoveCaller(long callerId);
        bool IncidentInsideTelephonyAreaCheck(long incidentId);
        Task SetRoutingStartEnd(Point start, Point end, List<Point> stops, int value1, int value2, int value3, bool flag, string text);
        void RemoveRouting();
        void DrawRoutingStartEnd(Point start, Point end, List<Point> points, double length, int time);
        void ShowPlannedRoute(long vehicleId, long incidentId);
        void RemovePlannedRoutes();
        Task<long> SetCrosshairAsync(double x, double y, long id);
        void RemoveCrosshair(long crosshairId);
        Task DrawPplAsync(long id);
        void ClearDrawPpl();
        Task DrawPplRoutesAsync(long id, List<int> routes);
        void ClearDrawPplRoutes();
    }

    /// <summary>Strana fasády, kterou volá samotný program.</summary>
    public interface IRCSGisAdapter
    {
        /// <summary>Oznámí start mapy (vyvolá IRCSAdapter.GisStartedEvent).</summary>
        void InvokeGisStarted();
    }
}

namespace GisPublicContracts.Resources
{
    public enum WsdpType
    {
    }
}
