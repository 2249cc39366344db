// Stand-in for the map framework's integration DTOs (not served by any registry). Only the
// members that RcsGis and RcsGraphic read are here; the rest of a received JSON object is ignored.
using GisPublicContracts.IntegrationInterfaces;

namespace GisPublicContracts.IntegrationDTOs.GeneralDTO
{
    public class Feature
    {
    }

    /// <summary>Informace o objektu v okolí, jak ji čtou převodníky NearFeatureInfo*.</summary>
    public class FeatureInfo
    {
        /// <summary>Hodnota výčtu <see cref="IntegrationMapLayers"/>.</summary>
        public int IntegrationMapLayerId { get; set; }
        public string? Info { get; set; }
        public bool DistanceSpecified { get; set; }
        public double Distance { get; set; }
    }

    public class Caller
    {
    }
}

namespace GisPublicContracts.IntegrationDTOs.GeometryDTO
{
    public class Geometry
    {
    }

    public class Point
    {
    }

    public class Polygon
    {
    }

    public class CircleSection
    {
    }
}

namespace GisPublicContracts.IntegrationDTOs.IncidentDTO
{
    public class Incident
    {
        public long Id { get; set; }
    }
}

namespace GisPublicContracts.IntegrationDTOs.Lokalizace
{
    public class Lokalizace
    {
    }
}

namespace GisPublicContracts.IntegrationDTOs.VehicleDTO
{
    public class Vehicle
    {
    }

    public class OtherVehicle
    {
    }

    public class VehicleHistoryPosition
    {
    }
}
