/*
 * Starts the WPF GIS application: the constructor sets up the licence, theme, tooltip defaults and
 * global exception logging, then builds the dependency-injection container and drives the startup
 * sequence of the resolved components. The same provider is used throughout, and the order
 * matters: logger setup precedes container build, imports-satisfied callbacks precede map and
 * main-form initialisation, and plugins are initialised before layers are sorted. OnStartup then
 * logs environment details, opens the remote pipe client, announces startup through the adapter
 * and shows the main window. The window's first render makes each plugin run its ContentRendered
 * step.
 */
using Esri.ArcGISRuntime;
using GisPublicContracts.IntegrationInterfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RcsGisBase;
using RcsGis.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using TMAPY.GisCore;
using TMAPY.GisCore.LogHelpers;
using TMAPY.GisCore.PluginComponents;
using TMAPY.GisCore.PluginInterfaces.Map;
using TMAPY.GisCore.ScrutorInterfaces;
using TMAPY.GisMainFormCore;
using TMAPY.OrGISPlugin;
using MainWindow = RcsGis.MainWindow;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace RcsGis
{
    public partial class App : Application
    {
        #region fields

        /// <summary>
        /// Null until resolved near the end of the container setup, so the exception handlers skip
        /// logging for failures that happen earlier in the constructor.
        /// </summary>
        private readonly ILogger<App>? _logger;
        private readonly ServiceProvider _serviceProvider;
        /// <summary>
        /// Filled once in the constructor and reused in OnStartup for the plugin summary and in the
        /// ContentRendered handler.
        /// </summary>
        private readonly List<ISinglePlugin> _singlePlugins;
        private readonly DiLogger? _diLogger;

        #endregion fields

        public App()
        {
            // The callback accepts a server certificate only when the platform reports no SSL
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            var appType = ApplicationType.RcsGis;
            ControlManager.ShowSplashScreen(appType);

            // The licence is set before any container-built map components exist.
            ArcGISRuntimeEnvironment.SetLicense(Settings.Default.ArcGISRuntimeLicenceKey);
            StyleManager.ApplicationTheme = new Windows8Theme();

            //Tooltipy má defaultně nastavenou délku na 5000 ms, ale to znamená, že se nedoví, pokud se od toho času 
            //nepohnu myší. Přitom v některých oknech můžu potřebovat text zobrazit déle bez interakce myší.
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                typeof(DependencyObject), new FrameworkPropertyMetadata(60_000));
            // Applied to DependencyObject, so every element's tooltip also appears while the
            // element is disabled.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(
                typeof(DependencyObject), new FrameworkPropertyMetadata(true));

            //obsloužení chyb
            Dispatcher.CurrentDispatcher.UnhandledException += Dispatcher_UnhandledException;
            // Registered before _logger exists, so these handlers check for null and stay silent
            // until the container is built.
            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Must run before the container is built, because the Serilog provider added in
            // ConfigureServices writes through the static Log.Logger set here.
            ConfigureLogger();

            IServiceCollection serviceCollection = new ServiceCollection();
            ConfigureServices(serviceCollection);
            _serviceProvider = serviceCollection.BuildServiceProvider();

            var appVersion = _serviceProvider.GetService<AppVersion>();
            // The entry assembly's version is written onto the resolved AppVersion object and then
            // shown on the splash screen.
            appVersion.Version = Assembly.GetEntryAssembly().GetName().Version.ToString()!;

            ControlManager.SetSplasherVersion(appVersion.Version);

            _logger = _serviceProvider.GetRequiredService<ILogger<App>>();
            _diLogger = _serviceProvider.GetService<DiLogger>();

            // Exposes the container's logger factory statically for code that is not created
            // through dependency injection.
            ApplicationLogging.LoggerFactory = _serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>();

            //metoda na ImportsSatisfied
            var importsSatisfied = _serviceProvider.GetServices<IPartImportsSatisfiedNotification>().Distinct().ToList();
            // Distinct removes repeated entries, so an object returned for several registrations
            // is notified only once.
            importsSatisfied.ForEach(x =>
            {
                x.OnImportsSatisfied();
                _diLogger?.LogInformation($"{x.GetType()} - OnImportsSatisfied");
            });

            //vozidla, která nemám na vozové sklad tak dostanu z integrační vrstvy
            _serviceProvider.GetService<MapVisualizer>().InitOtherVehicleLayers(Settings.Default.GisVehicleProvider);

            // Runs after every imports-satisfied callback, so the main form sees fully wired
            // dependencies.
            _serviceProvider.GetService<IGisMainForm>()?.Init(appType);

            // Distinct again prevents an instance from having Initialized called twice.
            _singlePlugins = _serviceProvider.GetServices<ISinglePlugin>().Distinct().ToList();
            _singlePlugins.ForEach(x =>
            {
                x.Initialized();
                _diLogger?.LogInformation($"{x.GetType()} - Initialized");
            });

            // Sorting comes last, after all plugins have had the chance to add their layers during
            // Initialized.
            _serviceProvider.GetRequiredService<IMapPlugin>().SortMapLayers();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var version = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);

            _logger?.LogInformation("--------------------------------------------------------");
            _logger?.LogInformation("Start aplikace {FileDescription} verze {FileVersion}", version.FileDescription, version.FileVersion);
            _logger?.LogInformation("--------------------------------------------------------");
            _logger?.LogInformation("Windows ({BitOperatingSystem} bit) verze {OSVersion}, Proces ({BitProcess} bit)",
                Environment.Is64BitOperatingSystem ? "64" : "32", Environment.OSVersion.Version, Environment.Is64BitProcess ? "64" : "32");
            _logger?.LogInformation("--------------------------------------------------------");
            // Logs only the last dotted segment of each plugin name, e.g. "TMAPY.OrGISPlugin"
            // becomes "OrGISPlugin".
            _logger?.LogInformation($"pocet pluginu {_singlePlugins.Count} - {string.Join("; ", _singlePlugins.Select(x => x.Name.Split(".").Last()))}");
            _logger?.LogInformation("--------------------------------------------------------");


            // Both pipe names get "_" plus the first command-line argument, e.g. argument "3"
            // gives "<name>_3". With no arguments, FirstOrDefault yields null and the names end
            // with a bare underscore.
            _serviceProvider.GetRequiredService<RemoteGisClient>().Start(
                Settings.Default.PipeFromGisName + "_" + e.Args.FirstOrDefault(),
                Settings.Default.PipeToGisName + "_" + e.Args.FirstOrDefault());

            _serviceProvider.GetRequiredService<IRCSGisAdapter>().InvokeGisStarted(); //produkce metody na public rozhraní fasádě

            // The window is a container singleton, the same instance that is also served as
            // IDockManager.
            MainWindow mainWindow = _serviceProvider.GetRequiredService<MainWindow>();
            // Subscribed before Show, so the first render is not missed.
            mainWindow.ContentRendered += App_ContentRendered;
            mainWindow.Show();
        }

        private void App_ContentRendered(object? sender, EventArgs e)
        {
            _singlePlugins.ForEach(x =>
            {
                x.ContentRendered();
                _diLogger?.LogInformation($"{x.GetType()} - ContentRendered");
            });
        }

        private static bool LogEventSourceContextStartsWith(Serilog.Events.LogEvent logEvent, string text)
        {
            // Returns false when an event has no SourceContext or it is not a scalar value, so
            // such events only reach sinks that do not require a match.
            return logEvent.Properties.GetValueOrDefault("SourceContext") is Serilog.Events.ScalarValue scalarValue
                   && scalarValue.Value?.ToString()?.StartsWith(text) == true;
        }
        private static void ConfigureLogger()
        {
            const string outputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] [{ThreadId}] {Message:lj}{NewLine}{Exception}";

            // Routing by SourceContext prefix: "RcsGis…" goes to RcsGis_ and everything else to
            // log_. So DiLogger, OperatorLogger and InterfaceCallsLogger events are written both
            // to log_ and to their own file. Error and above also go to error_. Each file rolls
            // daily or at 20 MiB (20971520 bytes).
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithThreadId()
                .MinimumLevel.Information()
                .WriteTo.Logger(lc =>
                    lc.Filter.ByIncludingOnly(le => LogEventSourceContextStartsWith(le, "RcsGis"))
                    .WriteTo.File("logs\\RcsGis_.txt", outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                        rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true))
                .WriteTo.Logger(lc =>
                    lc.Filter.ByExcluding(le => LogEventSourceContextStartsWith(le, "RcsGis"))
                    .WriteTo.File("logs\\log_.txt", outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                        rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true))
                .WriteTo.Logger(lc =>
                    lc.Filter.ByIncludingOnly(le => LogEventSourceContextStartsWith(le, "DiLogger"))
                    .WriteTo.File("logs\\di_.txt", outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                        rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true))
                .WriteTo.Logger(lc =>
                    lc.Filter.ByIncludingOnly(le => LogEventSourceContextStartsWith(le, "OperatorLogger"))
                    .WriteTo.File("logs\\operator_.txt", outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                        rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true))
                .WriteTo.Logger(lc =>
                    lc.Filter.ByIncludingOnly(le => LogEventSourceContextStartsWith(le, "InterfaceCallsLogger"))
                    .WriteTo.File("logs\\public_.txt", outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                        rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true))
                .WriteTo.File("logs\\error_.txt",
                    restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Error, outputTemplate: outputTemplate, fileSizeLimitBytes: 20971520,
                    rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true)
                .CreateLogger();
        }
        private static void ConfigureServices(IServiceCollection services)
        {
            //logování
            services.AddLogging(loggingBuilder => loggingBuilder.AddSerilog(dispose: true));

            //TMAPY + WPFAppCommonClasses assemblies, ostatní jsou loadovány dynamicky
            var messageBrokerAssemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => (x.FullName?.Contains("TMAPY") ?? false) || (x.FullName?.Contains("WPFAppCommonClasses") ?? false)).ToList();
            // Only assemblies already loaded at this moment are scanned, so registrations come
            // from what the process has loaded so far.
            services.ScanCustomized(messageBrokerAssemblies);

            //rozhraní pro dockovatelné okna
            services.AddSingleton<MainWindow>();
            // The factory resolves the MainWindow singleton, so docking requests and the shown
            // window are one object.
            services.AddSingleton<IDockManager, IDockManager>(x => x.GetRequiredService<MainWindow>());

            services.AddSingleton<RemoteGisClient>();

            // These three registrations follow the assembly scan, so for these interfaces they are
            // the ones a single GetService returns.
            services.AddSingleton<IGisRouting, RemoteGisRouting>();
            services.AddSingleton<IGisTooltip, RemoteGisTooltip>();
            services.AddSingleton<IGisAlarmPlan, RemoteGisAlarmPlan>();
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only logs. Handled is read but not changed, so whether the app keeps running depends
            // on other handlers.
            if (_logger != null)
                LogMessages.DispatcherUnhandledException(_logger, e.Exception, e.Handled);
        }
        private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The object can be a non-Exception, which is then not logged.
            if (e.ExceptionObject is Exception ex && _logger != null)
                LogMessages.AppDomainUnhandledException(_logger, ex, e.IsTerminating);
        }
        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            //Pokud task je spuštěn přes Task.Run(() => ...) tak se nejprve vždy loguje jako System.AggregateException zobrazující se ve file při opravě z WorkerThreadAnalyzer - .
            //Pokud ale je takto spuštěn task přes serviceProvider.GetRequiredService<DiCommandDispatcher>().SendCommand<IPluginDownloaderService>(x => x.Download("OrGISPlugin"));
            //tak se rovnou loguje InnerException (nechápu proč). Aby byl log proveden jednotně jako v prvním případě přepisuji tady a vyřeším to i v DiCommandDispatcher

            if (_logger == null)
                return;

            // For an AggregateException, InnerException is the first inner exception only, so any
            // further inner exceptions are not logged.
            if (e.Exception.InnerException != null)
                LogMessages.TaskSchedulerUnobservedTaskException(_logger, e.Exception.InnerException);
            else
                LogMessages.TaskSchedulerUnobservedTaskException(_logger, e.Exception);
        }
    }
}
