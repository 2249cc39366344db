// Stand-in for the map framework's graphic hooks (not served by any registry): the holders through
// which the program hands the map its context-menu items, and the static link to the main window.
namespace GisPublicContracts.Graphic
{
    /// <summary>Hlavní okno, na které se váží symboly mapy.</summary>
    public interface IGisBaseWindow
    {
    }

    public static class OrGISProxy
    {
        /// <summary>Okno programu; šablony symbolů z něj berou svá data.</summary>
        public static IGisBaseWindow? RcsStaticInstance { get; set; }
    }
}

namespace GisPublicContracts.Graphic.Incident
{
    public static class IncidentContextMenu
    {
        public static Func<List<object>>? GetMenuItems { get; set; }

        /// <summary>Volá se při otevření kontextové nabídky události.</summary>
        public static Action<IntegrationDTOs.IncidentDTO.Incident>? OnOpenedAction { get; set; }
    }
}

namespace GisPublicContracts.Graphic.Vehicle
{
    public static class VehicleContextMenu
    {
        public static Func<List<object>>? GetMenuItems { get; set; }
    }
}

namespace GisPublicContracts.Graphic.Object
{
    public static class IkisOPtsSymbolContextMenu
    {
        public static Func<List<object>>? GetMenuItems { get; set; }
    }
}

namespace GisPublicContracts.Graphic.Zpv
{
    public static class ZpvContextMenu
    {
        public static Func<List<object>>? GetMenuItems { get; set; }
    }
}
