// Stand-in for the map framework's core types (not served by any registry) that App and MainWindow
// use: the start-up services, the plugin interfaces, the docking interfaces and the assembly scan.
// The scan hands on to the Scrutor package.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TMAPY.GisCore;
using TMAPY.GisCore.ScrutorInterfaces;
using TMAPY.GisCore.WindowComponents;

namespace TMAPY.GisCore
{
    public enum ApplicationType
    {
        RcsGis
    }

    /// <summary>Verze programu, kterou App nastaví při startu.</summary>
    public class AppVersion : ISingletonService
    {
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>Správce dokovatelných oken; okno programu do něj registruje pohledy pluginů.</summary>
    public interface IDockManager
    {
        void RegisterWindow(IWindow pluginWindow);
    }
}

namespace TMAPY.GisCore.WindowComponents
{
    /// <summary>Pohled pluginu, který lze zadokovat do hlavního okna.</summary>
    public interface IWindow
    {
    }
}

namespace TMAPY.GisCore.ScrutorInterfaces
{
    /// <summary>Třída, kterou ScanCustomized zaregistruje jako singleton.</summary>
    public interface ISingletonService
    {
    }

    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers each class of the assemblies that is an ISingletonService as a singleton, as
        /// itself and as each of its interfaces, all resolving to one instance.
        /// </summary>
        public static IServiceCollection ScanCustomized(this IServiceCollection services, IEnumerable<Assembly> assemblies)
        {
            return services.Scan(scan => scan.FromAssemblies(assemblies)
                .AddClasses(classes => classes.AssignableTo<ISingletonService>())
                .AsSelfWithInterfaces()
                .WithSingletonLifetime());
        }
    }
}

namespace TMAPY.GisCore.LogHelpers
{
    /// <summary>Logger pro průběh DI; zapisuje pod kategorií "DiLogger" (soubor di_).</summary>
    public class DiLogger : ILogger, ISingletonService
    {
        private readonly ILogger _logger;

        public DiLogger(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger(nameof(DiLogger));
        }

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => _logger.BeginScope(state);

        public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => _logger.Log(logLevel, eventId, state, exception, formatter);
    }

    /// <summary>Továrna loggerů pro třídy, které logger nedostávají přes DI.</summary>
    public static class ApplicationLogging
    {
        public static ILoggerFactory? LoggerFactory { get; set; }
    }
}

namespace TMAPY.GisCore.PluginComponents
{
    public interface IPartImportsSatisfiedNotification
    {
        void OnImportsSatisfied();
    }

    public interface ISinglePlugin
    {
        string Name { get; }

        void Initialized();

        void ContentRendered();
    }
}

namespace TMAPY.GisCore.PluginInterfaces.Map
{
    public interface IMapPlugin
    {
        void SortMapLayers();
    }
}

namespace TMAPY.GisMainFormCore
{
    public interface IGisMainForm
    {
        void Init(ApplicationType applicationType);
    }

    /// <summary>
    /// Plain stand-in for the framework's splash screen: this build has none to show, so both calls
    /// do nothing.
    /// </summary>
    public static class ControlManager
    {
        public static void ShowSplashScreen(ApplicationType applicationType)
        {
        }

        public static void SetSplasherVersion(string version)
        {
        }
    }
}

namespace TMAPY.OrGISPlugin
{
    /// <summary>Vrstvy vozidel, která nejsou ve vozovém skladu; stand-in je jen zaloguje.</summary>
    public class MapVisualizer : ISingletonService
    {
        private readonly ILogger<MapVisualizer> _logger;

        public MapVisualizer(ILogger<MapVisualizer> logger)
        {
            _logger = logger;
        }

        public void InitOtherVehicleLayers(string gisVehicleProvider)
        {
            _logger.LogInformation("InitOtherVehicleLayers {GisVehicleProvider}", gisVehicleProvider);
        }
    }
}
