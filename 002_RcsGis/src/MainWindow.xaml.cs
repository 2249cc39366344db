/*
 * Hosts plugin windows inside the main window, exposes the tooltip, routing and alarm-plan
 * services and the remote client's settings as bindable properties, and keeps the window's
 * placement in step with the remote client. The window listens to four client events and relays
 * two client property changes as its own. User-driven size and state changes are sent to the
 * client, while placements requested by the client are applied with that reporting switched off,
 * so they are not echoed back. The window also registers itself as the static proxy instance and
 * as the application's main window.
 */
using GisPublicContracts.Graphic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RcsGisBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TMAPY.GisCore;
using TMAPY.GisCore.ScrutorInterfaces;
using TMAPY.GisCore.WindowComponents;

namespace RcsGis
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
        , INotifyPropertyChanged
        , IDockManager
        , ISingletonService
        , IGisBaseWindow
    {
        private readonly ILogger<MainWindow> _logger;
        private readonly IGisTooltip _gisTooltip;
        private readonly IGisRouting _gisRouting;
        private readonly IGisAlarmPlan _gisAlarmPlan;
        private readonly RemoteGisClient _gisClient;
        private List<IWindow> _pluginWindowList = new List<IWindow>();
        /// <summary>
        /// False only while a client-requested placement is being applied, so the SizeChanged and
        /// StateChanged it causes are not reported back to the client.
        /// </summary>
        private bool _notifyWindowChange = true;

        public MainWindow(ILogger<MainWindow> logger
            , IGisTooltip gisTooltip
            , IGisRouting gisRouting
            , IGisAlarmPlan gisAlarmPlan
            , RemoteGisClient gisClient)
        {
            _logger = logger;
            _gisTooltip = gisTooltip;
            _gisRouting = gisRouting;
            _gisAlarmPlan = gisAlarmPlan;
            _gisClient = gisClient;
            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;
            InitializeComponent();
            _gisClient.RequiresChangeWindowPosition += GisClient_RequiresChangeWindowPosition;
            _gisClient.RequiresWindowToTop += GisClient_RequiresWindowToTop;
            _gisClient.NewBusyMessage += GisClient_NewBusyMessage;
            _gisClient.PropertyChanged += GisClient_PropertyChanged;
            OrGISProxy.RcsStaticInstance = this;
            Application.Current.MainWindow = this;            
        }

        /// <summary>
        /// Only the ApplicationCid and ShowCallSignOnTech changes are relayed, and other client
        /// properties are ignored; the match relies on the client using the same property names as
        /// this window.
        /// </summary>
        private void GisClient_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ApplicationCid))
            {
                OnPropertyChanged(nameof(ApplicationCid));
            }
            else if (e.PropertyName == nameof(ShowCallSignOnTech))
            {
                OnPropertyChanged(nameof(ShowCallSignOnTech));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public long ApplicationCid => _gisClient.ApplicationCid;
        public bool ShowCallSignOnTech => _gisClient.ShowCallSignOnTech;

        public IGisTooltip GisTooltip => _gisTooltip;
        public IGisRouting GisRouting => _gisRouting;
        public IGisAlarmPlan GisAlarmPlan => _gisAlarmPlan;

        private string _busyMessage;
        public string BusyMessage
        {
            get { return _busyMessage; }
            set
            {
                // Raises PropertyChanged only when the text actually changes.
                if (_busyMessage != value)
                {
                    _busyMessage = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only plugin windows that are UIElements are kept. The first one replaces whatever the
        /// grid held, and later ones are stored in the list but not displayed.
        /// </summary>
        public void RegisterWindow(IWindow pluginWindow)
        {
            if (pluginWindow is UIElement windowElem)
            {
                _pluginWindowList.Add(pluginWindow);
                if (_pluginWindowList.Count == 1)
                {
                    ContentGrid.Children.Clear();
                    ContentGrid.Children.Add(windowElem);
                }
            }
        }

        /// <summary>
        /// With no argument, propName is the name of the calling property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propName = null)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propName));
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Shutdown is queued on the dispatcher instead of called directly, so the current
            // closing sequence finishes first; closing this window ends the whole application.
            Application.Current.Dispatcher.InvokeAsync(() => { Application.Current.Shutdown(); });
            base.OnClosing(e);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_notifyWindowChange)
            {
                // Reports the window's full bounds and state on every user-driven resize.
                _gisClient.GisWindowSizeChanged(Top, Left, Width, Height, WindowState);
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (_notifyWindowChange)
            {
                _gisClient.GisWindowStateChanged(WindowState);
            }
        }

        /// <summary>
        /// Moves the window back only when its centre lies off the virtual screen. Example: a
        /// virtual screen with top 0 and height 1080, and a window with Top 1500 and Height 400,
        /// gives a centre of 1700 &gt; 1080, so Top becomes 0. The horizontal check works the same
        /// way with Left and Width.
        /// </summary>
        private void CorrectPlacement()
        {
            if (SystemParameters.VirtualScreenTop > Top + Height/2 ||
                SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight < Top + Height / 2)
            {
                Top = SystemParameters.VirtualScreenTop;
            }
            if (SystemParameters.VirtualScreenLeft > Left + Width/2 ||
                SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth < Left + Width / 2)
            {
                Left = SystemParameters.VirtualScreenLeft;
            }
        }

        private void GisClient_RequiresChangeWindowPosition(double top, double left, double width, double height, WindowState windowState)
        {
            _notifyWindowChange = false;
            // Manual sizing lets the explicit Width and Height below take effect.
            SizeToContent = SizeToContent.Manual;
            Top = top;
            Left = left;
            Width = width;
            Height = height;
            CorrectPlacement();
            // The state is applied after the bounds are corrected, so a maximized window restores
            // to the corrected bounds.
            WindowState = windowState;
            // Re-enabled only after the layout pass, which raises the size change of this request.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => _notifyWindowChange = true));
        }
        private void GisClient_RequiresWindowToTop()
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            // Setting Topmost on and then off brings the window to the front without leaving it
            // pinned above other windows.
            this.Topmost = true;
            this.Topmost = false;
        }
        private void GisClient_NewBusyMessage(string busyMessage)
        {
            this.BusyMessage = busyMessage;
        }
    }
}
