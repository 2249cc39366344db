/*
 * Bridges a WPF map component, reached through IRCSAdapter, and a separate GIS process over two
 * local named pipes. Adapter events and the public request methods become GisMessage entries in an
 * outgoing queue, which a background sender drains in JSON batches. A background receiver reads
 * JSON batches from the other pipe into an incoming queue, and ProcessMessage replays them on the
 * WPF dispatcher as adapter calls, property changes or events. Objects travel as UTF-8 JSON byte
 * arrays, which appear as base64 strings inside a batch. Start must be called after construction;
 * when either pipe task fails, both are cancelled and a new pair starts five seconds later.
 */
using GisPublicContracts.Graphic.Incident;
using GisPublicContracts.Graphic.Vehicle;
using GisPublicContracts.IntegrationDTOs.GeneralDTO;
using GisPublicContracts.IntegrationDTOs.GeometryDTO;
using GisPublicContracts.IntegrationDTOs.IncidentDTO;
using GisPublicContracts.IntegrationDTOs.Lokalizace;
using GisPublicContracts.IntegrationDTOs.VehicleDTO;
using GisPublicContracts.IntegrationInterfaces;
using GisPublicContracts.Resources;
using Microsoft.Extensions.Logging;
using RcsGisBase;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows.Media;

namespace RcsGis
{
	/// <summary>
	/// Must be created where System.Windows.Application.Current exists, because the constructor
	/// captures its dispatcher and every incoming message is handled there; nothing crosses the
	/// pipes until Start(string, string) is called.
	/// </summary>
	public class RemoteGisClient : INotifyPropertyChanged
	{
		private readonly ILogger<RemoteGisClient> _logger;
		private readonly IRCSAdapter _rcsAdapter;
		/// <summary>
		/// Outgoing messages, filled from any thread by SendGisMessage and drained only by the
		/// sender task, at most 30 per write.
		/// </summary>
		private ConcurrentQueue<GisMessage> _gisMessageList = new();
		/// <summary>
		/// Incoming messages queued by the receiver task and drained on the dispatcher by
		/// ProcessMessage.
		/// </summary>
		private ConcurrentQueue<GisMessage> _processMessageList = new();
		private System.Windows.Threading.Dispatcher _dispatcher;
		/// <summary>
		/// True while a drain is scheduled or running on the dispatcher; tested and set under
		/// _processMessageLock, and cleared by the drain itself once the queue is empty.
		/// </summary>
		private bool _processingMessage;
		private long _applicationCid;
		private bool _showCallSignOnTech;
		/// <summary>
		/// Set by the ApplyConfiguration message; until then window size changes are not saved, and
		/// SendConfiguration is sent with true.
		/// </summary>
		private bool _configurationLoaded;
		/// <summary>
		/// True for two seconds after the window is maximized, and while it is set WindowToTop
		/// messages are ignored.
		/// </summary>
		private bool _windowsStateChange;
		/// <summary>
		/// Linked source for the current sender and receiver pair, replaced on each reconnect.
		/// </summary>
		private CancellationTokenSource? _cancellationTokenSource;
		/// <summary>
		/// Set by Start(string, string) and checked before each automatic reconnect.
		/// </summary>
		private bool _keepAlive;
		private object _processMessageLock = new();
		/// <summary>
		/// Last known window size in WPF device-independent pixels, updated by GisWindowSizeChanged
		/// and by WindowPlacement messages; ZoomToBox derives its scale from it. Both stay 0 until
		/// one of these runs.
		/// </summary>
		private double _lastHeight;
		private double _lastWidth;
		/// <summary>
		/// Maps the key sent with SetCrosshair to the id the adapter returned, so RemoveCrosshair
		/// and a repeated SetCrosshair can remove the symbol; only touched inside the dispatcher
		/// drain.
		/// </summary>
		private Dictionary<long, long> _crosshairDictionary = new Dictionary<long, long>();
		/// <summary>
		/// Defaults that Start(string, string) overwrites before any connection is made.
		/// </summary>
		private string _pipeToGisName = "PipeToGis";
		private string _pipeFromGisName = "PipeFromGis";
		public event PropertyChangedEventHandler? PropertyChanged;
		public event RequiresChangeWindowPosition? RequiresChangeWindowPosition;
		public event Action? RequiresWindowToTop;
		public event NewBusyMessage? NewBusyMessage;
		public event GetAlarmPlanHandler? GetAlarmPlanResponse;
		public event MapIncidentTooltipHandler? MapIncidentTooltip;
		public event GisTooltipConfigurationHandler? GisTooltipConfiguration;
		public event GisRoutingResponseHandler? GisRoutingResponse;
		/// <summary>
		/// Invoked from the static incident context menu hook installed in Initialize, each time
		/// that menu opens.
		/// </summary>
		public Action<Incident>? IncidentContextMenuOnOpened { get; set; }
		/// <summary>
		/// Raises PropertyChanged only when the value differs; the ApplicationCid message sets it
		/// on the dispatcher thread.
		/// </summary>
		public long ApplicationCid
		{
			get => _applicationCid;
			set
			{
				if (_applicationCid != value)
				{
					_applicationCid = value;
					OnPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Same change-only notification, set by the ShowCallSignOnTech message.
		/// </summary>
		public bool ShowCallSignOnTech
		{
			get => _showCallSignOnTech;
			set
			{
				if (_showCallSignOnTech != value)
				{
					_showCallSignOnTech = value;
					OnPropertyChanged();
				}
			}
		}
		/// <summary>
		/// The dispatcher is captured before Initialize so later message drains can marshal to it;
		/// with no running WPF Application the constructor fails.
		/// </summary>
		public RemoteGisClient(ILogger<RemoteGisClient> logger, IRCSAdapter rcsAdapter)
		{
			_logger = logger;
			_rcsAdapter = rcsAdapter;
			_dispatcher = System.Windows.Application.Current.Dispatcher;
			Initialize();
		}
		/// <summary>
		/// One-way request: the answer arrives later as a GetAlarmPlanResponse message and is
		/// raised through the event of that name.
		/// </summary>
		public void GetAlarmPlan(long incidentId)
		{
			SendGisMessage("GetAlarmPlan", new List<object> { incidentId });
		}
		/// <summary>
		/// The reply comes back as a MapIncidentTooltip message carrying the incident id and raw
		/// bytes.
		/// </summary>
		public void GetMapIncidentTooltip(long incidentId)
		{
			SendGisMessage("GetMapIncidentTooltip", new List<object> { incidentId });
		}
		/// <summary>
		/// The message carries routingId before vehicleId, the reverse of this method's parameter
		/// order; the reply is raised through GisRoutingResponse.
		/// </summary>
		public void GisRouting(long vehicleId, string routingId)
		{
			SendGisMessage("GisRouting", new List<object> { routingId, vehicleId });
		}
		/// <summary>
		/// Always records the size for ZoomToBox, but forwards the placement only once
		/// configuration has been applied, so layout changes during startup are not saved. The
		/// state is sent as its enum name, the same form WindowPlacement messages parse back.
		/// </summary>
		public void GisWindowSizeChanged(double top, double left, double width, double height, System.Windows.WindowState windowState)
		{
			_lastHeight = height;
			_lastWidth = width;
			if (_configurationLoaded)
			{
				SendGisMessage("SaveGisPlacement", new List<object> { top, left, width, height, windowState.ToString() });
			}
		}
		/// <summary>
		/// Only a maximize sets the flag; the delay's continuation clears it on a pool thread two
		/// seconds later, and other states leave it unchanged.
		/// </summary>
		public void GisWindowStateChanged(System.Windows.WindowState windowState)
		{
			if (windowState == System.Windows.WindowState.Maximized)
			{
				_windowsStateChange = true;
				Task.Delay(2000).ContinueWith((task) => { _windowsStateChange = false; });
			}
		}
		/// <summary>
		/// Wires the adapter's events to outgoing messages and installs static menu item providers.
		/// Objects are serialized here to UTF-8 JSON byte arrays, which the batch serializer then
		/// writes as base64 strings; numbers and strings go through as they are.
		/// </summary>
		private void Initialize()
		{
			_rcsAdapter.AssignVehicleToIncident += (vehicleId, incidentId) =>
			{
				SendGisMessage("AssignVehicleToIncident", new List<object> { vehicleId, incidentId });
			};
			_rcsAdapter.MoveSymbol += (mapSymbol, geometry, dropSymbol, locationInfo) =>
			{
				SendGisMessage("MoveSymbol", new List<object>
					{
						JsonSerializer.SerializeToUtf8Bytes(mapSymbol),
						JsonSerializer.SerializeToUtf8Bytes(geometry),
						JsonSerializer.SerializeToUtf8Bytes(locationInfo)
					});
			};
			_rcsAdapter.NewFeatureFromMapEvent += (x, y) =>
			{
				SendGisMessage("NewFeatureFromMapEvent", new List<object> { x, y });
			};
			// The symbol is sent as JSON bytes, followed by the command id as a plain value.
			_rcsAdapter.MenuCommand += (mapSymbol, id) =>
			{
				SendGisMessage("MenuCommand", new List<object> {
					JsonSerializer.SerializeToUtf8Bytes(mapSymbol),
					id });
			};
			_rcsAdapter.MouseOnOrpEvent += (orpId) => { SendGisMessage("MouseOnOrpEvent", new List<object> { orpId }); };
			_rcsAdapter.NewIncident += (geometry, locationInfo) =>
			{
				SendGisMessage("NewIncident", new List<object> {
				JsonSerializer.SerializeToUtf8Bytes(geometry),
				JsonSerializer.SerializeToUtf8Bytes(locationInfo) });
			};
			// NewObject, NewTmi and NewZpv share one three-value layout: geometry bytes, id,
			// location bytes.
			_rcsAdapter.NewObject += (geometry, id, locationInfo) =>
			{
				SendGisMessage("NewObject", new List<object> {
				JsonSerializer.SerializeToUtf8Bytes(geometry), id ,
				JsonSerializer.SerializeToUtf8Bytes(locationInfo) });
			};
			_rcsAdapter.NewTmi += (geometry, id, locationInfo) =>
			{
				SendGisMessage("NewTmi", new List<object> {
				JsonSerializer.SerializeToUtf8Bytes(geometry), id ,
				JsonSerializer.SerializeToUtf8Bytes(locationInfo) });
			};
			_rcsAdapter.NewZpv += (geometry, id, locationInfo) =>
			{
				SendGisMessage("NewZpv", new List<object> {
				JsonSerializer.SerializeToUtf8Bytes(geometry), id ,
				JsonSerializer.SerializeToUtf8Bytes(locationInfo) });
			};
			_rcsAdapter.FeatureSelected += (id) => { SendGisMessage("FeatureSelected", new List<object> { id }); };
			// MapRendering and MapRendered ignore their event arguments and send no parameters.
			_rcsAdapter.MapRendering += (x, y) => { SendGisMessage("MapRendering", null); };
			_rcsAdapter.MapRendered += (x, y) => { SendGisMessage("MapRendered", null); };
			// The message carries five values; routeDirections is not included, and both sequences
			// are turned into lists before serializing.
			_rcsAdapter.NewRouteEvent += (stopPoints, routeVertexes, routeLength, routeTime, streetViewUrl, routeDirections) =>
			{
				SendGisMessage("NewRouteEvent", new List<object> {
					JsonSerializer.SerializeToUtf8Bytes(stopPoints.ToList()),
					JsonSerializer.SerializeToUtf8Bytes(routeVertexes.ToList()),
					routeLength,
					routeTime,
					streetViewUrl});
			};
			_rcsAdapter.GisStartedEvent += (x, y) => { SendGisMessage("GisStartedEvent", null); };
			_rcsAdapter.PositionClick += (x, y) => { SendGisMessage("PositionClick", new List<object> { x, y }); };
			_rcsAdapter.SirenEvent += (address, type) => { SendGisMessage("SirenEvent", new List<object> { address, type }); };
			_rcsAdapter.VoxSelectedEvent += (voxDeviceList) => { SendGisMessage("VoxSelectedEvent", new List<object> { JsonSerializer.SerializeToUtf8Bytes(voxDeviceList) }); };
			// Only id, result and file path are forwarded; the data argument is not.
			_rcsAdapter.WsdpGenerationCompleted += (id, res, data, filePath) => { SendGisMessage("WsdpGenerationCompleted", new List<object> { id, res, filePath }); };
			// A load without exception sends an empty string and a failure sends its exception
			// text, so the receiver always gets a string.
			_rcsAdapter.ObjectsLoaded += (exception) => { SendGisMessage("ObjectsLoaded", new List<object> { exception?.ToString() ?? string.Empty }); };
			_rcsAdapter.OSOSSaved += (grafikaLists) => { };
			_rcsAdapter.PhoneCallEvent += (number, description) => { SendGisMessage("PhoneCallEvent", new List<object> { number, description }); };
			_rcsAdapter.SearchHelperEvent += (screenDeviceName) => { SendGisMessage("SearchHelperEvent", new List<object> { screenDeviceName }); };
			// Each time the menu asks for items the resource dictionary is loaded again and the
			// array under the key is copied into a new list; a missing key or a non-array value
			// yields an empty list.
			GisPublicContracts.Graphic.Incident.IncidentContextMenu.GetMenuItems = () =>
			 {
				 List<object> list = new List<object>();
				 var res = new System.Windows.ResourceDictionary { Source = new Uri("RcsGraphic;component/Resources/IncidentSymbol.xaml", UriKind.Relative) };
				 if (res["IncidentContextMenuItems"] is Array array)
				 {
					 for (int i = 0; i < array.Length; i++)
					 {
						 list.Add(array.GetValue(i));
					 }
				 }
				 return list;
			 };
			// The property is read each time the menu opens, so a handler assigned to
			// IncidentContextMenuOnOpened later (RemoteGisAlarmPlan) is called too.
			GisPublicContracts.Graphic.Incident.IncidentContextMenu.OnOpenedAction += incident => IncidentContextMenuOnOpened?.Invoke(incident);
			// Same pattern as the incident menu, with the vehicle resource and key.
			GisPublicContracts.Graphic.Vehicle.VehicleContextMenu.GetMenuItems = () =>
			{
				List<object> list = new List<object>();
				var res = new System.Windows.ResourceDictionary { Source = new Uri("RcsGraphic;component/Resources/VehicleSymbol.xaml", UriKind.Relative) };
				if (res["VehicleContextMenuItems"] is Array array)
				{
					for (int i = 0; i < array.Length; i++)
					{
						list.Add(array.GetValue(i));
					}
				}
				return list;
			};
			// Same pattern, reading from resources in the GisPublicContracts assembly; the Zpv
			// menu below does likewise.
			GisPublicContracts.Graphic.Object.IkisOPtsSymbolContextMenu.GetMenuItems = () =>
			 {
				 List<object> list = new List<object>();
				 var res = new System.Windows.ResourceDictionary { Source = new Uri("GisPublicContracts;component/Graphic/Object/ObjectSymbol.xaml", UriKind.Relative) };
				 if (res["SpojarObjectContextMenuItems"] is Array array)
				 {
					 for (int i = 0; i < array.Length; i++)
					 {
						 list.Add(array.GetValue(i));
					 }
				 }
				 return list;
			 };
			GisPublicContracts.Graphic.Zpv.ZpvContextMenu.GetMenuItems = () =>
			{
				List<object> list = new List<object>();
				var res = new System.Windows.ResourceDictionary { Source = new Uri("GisPublicContracts;component/Graphic/Zpv/ZpvSymbol.xaml", UriKind.Relative) };
				if (res["SpojarZpvContextMenuItems"] is Array array)
				{
					for (int i = 0; i < array.Length; i++)
					{
						list.Add(array.GetValue(i));
					}
				}
				return list;
			};
		}
		/// <summary>
		/// Stores the pipe names, enables reconnecting and starts the pipe tasks. After 1.5 seconds
		/// it sends SendConfiguration with true unless a configuration was already applied;
		/// automatic reconnects go through the private Start and do not send it again.
		/// </summary>
		public void Start(string pipeFromGisName, string pipeToGisName)
		{
			_pipeFromGisName = pipeFromGisName;
			_pipeToGisName = pipeToGisName;
			_keepAlive = true;
			Start();
			Task.Delay(1500).ContinueWith((task) => { SendGisMessage("SendConfiguration", new List<object> { !_configurationLoaded }); });
		}
		/// <summary>
		/// One cancellation source per task, linked into one: a cancel from either task fires the
		/// registered callback, which cancels the other too and schedules a fresh Start after five
		/// seconds while _keepAlive is set. The previous linked source is disposed first, and each
		/// restart builds new sources and pipe clients.
		/// </summary>
		private void Start()
		{
			var senderToken = new CancellationTokenSource();
			var receiverToken = new CancellationTokenSource();
			_cancellationTokenSource?.Dispose();
			_cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(senderToken.Token, receiverToken.Token);
			_cancellationTokenSource.Token.Register(() =>
			{
				if (!senderToken.IsCancellationRequested)
				{
					senderToken.Cancel();
				}
				if (!receiverToken.IsCancellationRequested)
				{
					receiverToken.Cancel();
				}
				// Runs on a pool thread after the delay, so the failing task's thread is not held
				// during the wait.
				Task.Delay(5000).ContinueWith((task) => { if (_keepAlive) { Start(); } });
			});
			StartMessageSender(senderToken);
			StartMessageReceiver(receiverToken);
		}
		/// <summary>
		/// The caller's member name supplies the property name when none is given.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string? propName = null)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		/// <summary>
		/// Long-running task that connects as a client to the pipe named by _pipeFromGisName and
		/// polls the outgoing queue every 50 ms. Messages queued before the connection succeeds
		/// wait in the queue.
		/// </summary>
		private void StartMessageSender(CancellationTokenSource cancelTokenSource)
		{
			Task.Factory.StartNew(async () =>
			{
				System.Windows.Threading.Dispatcher.CurrentDispatcher.Thread.Name = "RemoteGis_MessageSender";
				try
				{
					using var pipeClient = new NamedPipeClientStream(".", _pipeFromGisName, PipeDirection.InOut, PipeOptions.None);
					// ConnectAsync without a timeout waits until the server side offers the pipe.
					await pipeClient.ConnectAsync();
					pipeClient.ReadMode = PipeTransmissionMode.Message;
					while (!cancelTokenSource.IsCancellationRequested && pipeClient.IsConnected)
					{
						if (!_gisMessageList.IsEmpty)
						{
							var messageList = new List<GisMessage>();
							// At most 30 messages go into one JSON array per write, and the rest
							// wait for the next round. Messages taken here are already off the
							// queue, so if the write fails they are not sent again.
							while (messageList.Count < 30 && _gisMessageList.TryDequeue(out var message))
							{
								messageList.Add(message);
								LogMessages.MessageSend(_logger, message.MethodName);
								LogMessages.MessageSendFull(_logger, message);
							}
							try
							{
								// The source-generated GisMessageContext serializes the batch,
								// writing byte[] parameters as base64 strings.
								var messageBytes = JsonSerializer.SerializeToUtf8Bytes(messageList, GisMessageContext.Default.ListGisMessage);
								await pipeClient.WriteAsync(messageBytes, 0, messageBytes.Length);
							}
							catch (Exception exc)
							{
								LogMessages.GisPipeSenderError(_logger, exc);
								// A failed write cancels this task's source, which through the
								// link stops the receiver and schedules the reconnect.
								cancelTokenSource.Cancel();
							}
						}
						// The sleep also follows a send, so throughput is bounded at 30 messages
						// per 50 ms, about 600 per second.
						Thread.Sleep(50);
					}
				}
				catch (Exception exc)
				{
					LogMessages.GisPipeSenderError(_logger, exc);
					cancelTokenSource.Cancel();
				}
			}, cancelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}
		/// <summary>
		/// Connects to the pipe named by _pipeToGisName and reads one pipe message per pass, each a
		/// JSON array of GisMessage. A read error or a closed pipe ends the loop and cancels the
		/// source, which restarts both tasks through the link set up in Start.
		/// </summary>
		private void StartMessageReceiver(CancellationTokenSource cancelTokenSource)
		{
			Task.Factory.StartNew(async () =>
			{
				System.Windows.Threading.Dispatcher.CurrentDispatcher.Thread.Name = "RemoteGis_MessageReciever";
				using var pipeClient = new NamedPipeClientStream(".", _pipeToGisName, PipeDirection.InOut, PipeOptions.None);
				try
				{
					await pipeClient.ConnectAsync();
					pipeClient.ReadMode = PipeTransmissionMode.Message;
					while (!cancelTokenSource.IsCancellationRequested && pipeClient.IsConnected)
					{
						try
						{
							// A pipe message larger than the 10 KB buffer arrives over several
							// reads; the do-while appends chunks until IsMessageComplete, so a 25
							// KB message takes three reads of 10, 10 and 5 KB.
							var buffer = new byte[10240];
							var bytesRead = 0;
							using (var memoryStream = new MemoryStream())
							{
								do
								{
									bytesRead = await pipeClient.ReadAsync(buffer, 0, buffer.Length, cancelTokenSource.Token);
									memoryStream.Write(buffer, 0, bytesRead);
								} while (!pipeClient.IsMessageComplete);
								memoryStream.Seek(0, SeekOrigin.Begin);
								// An empty read, such as one when the server side closes, produces
								// no message. The loop then ends because IsConnected turns false,
								// and the cancel after it schedules the reconnect.
								if (memoryStream.Length > 0)
								{
									var messageList = JsonSerializer.Deserialize(memoryStream.ToArray(), GisMessageContext.Default.ListGisMessage);
									if (messageList != null)
									{
										foreach (var message in messageList)
										{
											// The whole batch is queued before ProcessMessage is
											// called, so one drain normally handles it all.
											_processMessageList.Enqueue(message);
										}
										ProcessMessage();
									}
								}
							}
						}
						catch (Exception exc)
						{
							LogMessages.GisPipeRecieverError(_logger, exc);
							cancelTokenSource.Cancel();
						}
					}
					// Reached when the pipe disconnects or cancellation was requested; cancelling
					// here is what schedules the reconnect after the server side closes.
					cancelTokenSource.Cancel();
				}
				catch (Exception exc)
				{
					LogMessages.GisPipeRecieverError(_logger, exc);
					cancelTokenSource.Cancel();
				}
			}, cancelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}
		/// <summary>
		/// Only enqueues, so callers on any thread return at once; delivery waits for the sender
		/// task and a connected pipe.
		/// </summary>
		private void SendGisMessage(string methodName, List<object>? paramList)
		{
			_gisMessageList.Enqueue(new GisMessage(methodName, paramList));
		}
		/// <summary>
		/// Starts at most one drain of the incoming queue on the dispatcher. The lock makes the
		/// test and set of _processingMessage atomic between the receiver thread and the
		/// rescheduled calls, so a call that finds a drain running returns and leaves its messages
		/// to that drain.
		/// </summary>
		private void ProcessMessage()
		{
			lock (_processMessageLock)
			{
				if ((!_processingMessage && !_processMessageList.IsEmpty))
				{
					_processingMessage = true;
					// Invoke blocks the receiver only until the async lambda first awaits or
					// finishes; after an await the drain continues on the dispatcher with the lock
					// already released, which is why _processingMessage, not the lock, marks a
					// drain as busy.
					_dispatcher.Invoke(async () =>
					{
						while (_processMessageList.TryDequeue(out var message))
						{
							LogMessages.MessageReceive(_logger, message.MethodName);
							LogMessages.MessageReceiveFull(_logger, message);
							try
							{
								var methodName = message.MethodName;
								// Parameters deserialized as object come back as JsonElement, so
								// each is read with the matching Get method; a missing list is
								// treated as empty, and a missing index then throws into the catch
								// below.
								var paramList = message.ParamList?.Cast<JsonElement>().ToList();
								if (paramList == null)
								{
									paramList = new List<JsonElement>();
								}
								switch (methodName)
								{
									case ("WindowPlacement"):
										// Parameters are top, left, width, height and the window
										// state's enum name; width and height are also kept for
										// ZoomToBox.
										RequiresChangeWindowPosition?.Invoke(paramList[0].GetDouble(), paramList[1].GetDouble(), paramList[2].GetDouble(), paramList[3].GetDouble(), Enum.Parse<System.Windows.WindowState>(paramList[4].GetString() ?? string.Empty));
										_lastWidth = paramList[2].GetDouble();
										_lastHeight = paramList[3].GetDouble();
										break;
									case ("Stop"):
										// Shutdown is queued on the dispatcher instead of running
										// inside this switch.
										_ = System.Windows.Application.Current.Dispatcher.InvokeAsync(() => System.Windows.Application.Current.Shutdown());
										break;
									case ("WindowToTop"):
										// Ignored during the two seconds after a maximize set by
										// GisWindowStateChanged.
										if (_windowsStateChange) { break; }
										RequiresWindowToTop?.Invoke();
										break;
									case ("BusyMessage"):
										NewBusyMessage?.Invoke(paramList[0].GetString());
										break;
									case ("ApplicationCid"):
										ApplicationCid = paramList[0].GetInt64();
										break;
									case ("ShowCallSignOnTech"):
										ShowCallSignOnTech = paramList[0].GetBoolean();
										break;
									case ("AddToSelect"):
										// The second parameter is a type name that GetGisType
										// resolves.
										_rcsAdapter.AddToSelect(paramList[0].GetInt64(), GetGisType(paramList[1].GetString()));
										break;
									case ("RemoveFromSelect"):
										_rcsAdapter.RemoveFromSelect(paramList[0].GetInt64(), GetGisType(paramList[1].GetString()));
										break;
									case ("ClearSelect"):
										_rcsAdapter.ClearSelect();
										break;
									case ("AddIncident"):
										var incidentJson = paramList[0];
										// Object parameters arrive as base64 of UTF-8 JSON; a null
										// result throws, and only this message is skipped.
										var incident = JsonSerializer.Deserialize<Incident>(incidentJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.AddIncident(incident);
										break;
									case ("RemoveIncident"):
										_rcsAdapter.RemoveIncident(paramList[0].GetInt64());
										break;
									case ("UpdateIncident"):
										var updateIncidentJson = paramList[0];
										var updateIncident = JsonSerializer.Deserialize<Incident>(updateIncidentJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.UpdateIncident(updateIncident);
										break;
									case ("AddVehicle"):
										var vehicleJson = paramList[0];
										var vehicle = JsonSerializer.Deserialize<Vehicle>(vehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.AddVehicle(vehicle);
										break;
									case ("AddOtherVehicle"):
										var otherVehicleJson = paramList[0];
										var otherVehicle = JsonSerializer.Deserialize<OtherVehicle>(otherVehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.AddVehicle(otherVehicle);
										break;
									case ("RemoveVehicle"):
										var removeVehicleJson = paramList[0];
										var removeVehicle = JsonSerializer.Deserialize<Vehicle>(removeVehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.RemoveVehicle(removeVehicle);
										break;
									case ("RemoveOtherVehicle"):
										var removeOtherVehicleJson = paramList[0];
										var removeOtherVehicle = JsonSerializer.Deserialize<OtherVehicle>(removeOtherVehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.RemoveOtherVehicle(removeOtherVehicle);
										break;
									case ("UpdateVehicle"):
										var updateVehicleJson = paramList[0];
										var updateVehicle = JsonSerializer.Deserialize<Vehicle>(updateVehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.UpdateVehicle(updateVehicle);
										break;
									case ("UpdateOtherVehicle"):
										var updateOtherVehicleJson = paramList[0];
										var updateOtherVehicle = JsonSerializer.Deserialize<OtherVehicle>(updateOtherVehicleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.UpdateVehicle(updateOtherVehicle);
										break;
									case ("ZoomToMapPoint"):
										_rcsAdapter.ZoomToMapPoint(paramList[0].GetInt64(), GetGisType(paramList[1].GetString()));
										break;
									case ("ZoomToCoordinates"):
										_rcsAdapter.ZoomToCoordinates(paramList[0].GetDouble(), paramList[1].GetDouble(), paramList[2].GetInt32());
										break;
									case ("ZoomToCoordinatesAndScale"):
										_rcsAdapter.ZoomToCoordinatesAndScale(paramList[0].GetDouble(), paramList[1].GetDouble(), paramList[2].GetDouble(), paramList[3].GetInt32());
										break;
									case ("ZoomToBox"):
										// The box arrives as two pairs, b1 and b2 for one axis and
										// bx1 and bx2 for the other; the centre is passed negated,
										// with the second pair's midpoint first.
										var b1 = paramList[0].GetDouble();
										var b2 = paramList[1].GetDouble();
										var bx1 = paramList[2].GetDouble();
										var bx2 = paramList[3].GetDouble();
										var bc1 = (b1 + b2) / 2;
										var bc2 = (bx1 + bx2) / 2;
										// A box of zero size is a single point and is shown at the
										// fixed scale 5000, with the same last argument as the
										// other branch.
										if (b1 == b2 && bx1 == bx2)
										{
											_rcsAdapter.ZoomToCoordinatesAndScale(-bc2, -bc1, 5000, 102067);
										}
										else
										{
											// Each span times 1000 is divided by the window extent
											// in millimetres (pixels × 25.4 / 96, minus 40, using
											// half the height). Example: spans 2 and 3 in a window
											// 1000 wide and 800 high give 2000 / 65.83 ≈ 30.38 and
											// 3000 / 224.58 ≈ 13.36, so the larger, 30.38, is used
											// and both spans fit.
											var heightScale = (Math.Abs(b2 - b1) * 1000) / (_lastHeight / 2 * 25.4 / 96 - 40);
											var widthScale = (Math.Abs(bx2 - bx1) * 1000) / (_lastWidth * 25.4 / 96 - 40);
											_rcsAdapter.ZoomToCoordinatesAndScale(-bc2, -bc1, heightScale > widthScale ? heightScale : widthScale, 102067);
										}
										break;
									case ("ZoomToSelectedItems"):
										_rcsAdapter.ZoomToSelectedItems();
										break;
									case ("AddFeature"):
										var featureJson = paramList[0];
										var feature = JsonSerializer.Deserialize<Feature>(featureJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										// While this await is pending the dispatcher can run other
										// work, but messages stay in order because the loop
										// dequeues the next only after it completes.
										await _rcsAdapter.AddFeature(feature);
										break;
									case ("AddFeatures"):
										var featuresJson = paramList[0];
										var features = JsonSerializer.Deserialize<List<Feature>>(featuresJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										await _rcsAdapter.AddFeatures(features);
										break;
									case ("PanToFeature"):
										_rcsAdapter.PanToFeature(paramList[0].GetInt64());
										break;
									case ("ZoomToFeatures"):
										await _rcsAdapter.ZoomToFeatures();
										break;
									case ("SelectFeature"):
										_rcsAdapter.SelectFeature(paramList[0].GetInt64(), paramList[1].GetBoolean());
										break;
									case ("UpdateFeature"):
										var updateFeatureJson = paramList[0];
										var updateFeature = JsonSerializer.Deserialize<Feature>(updateFeatureJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										await _rcsAdapter.UpdateFeature(updateFeature);
										break;
									case ("ZoomToIncident"):
										// The second and third values are optional and are passed
										// as null when the list is shorter.
										_rcsAdapter.ZoomToIncident(paramList[0].GetInt64(), paramList.Count > 1 ? paramList[1].GetDouble() : null, paramList.Count > 2 ? paramList[2].GetDouble() : null);
										break;
									case ("ExportMapAsync"):
										var exportPointJson = paramList[3];
										var exportPoint = JsonSerializer.Deserialize<Point>(exportPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										// The point sits at index 3, between the integer values
										// and the double; the last value is cast to
										// IntegrationExportMapLayers.
										await _rcsAdapter.ExportMapAsync(paramList[0].GetInt32(), paramList[1].GetInt32(), paramList[2].GetInt32(), exportPoint, paramList[4].GetDouble(), paramList[5].GetString() ?? string.Empty, paramList[6].GetInt32(), (IntegrationExportMapLayers)paramList[7].GetInt32());
										break;
									case ("RemoveFeature"):
										_rcsAdapter.RemoveFeature(paramList[0].GetInt64());
										break;
									case ("RemoveAllFeatures"):
										_rcsAdapter.RemoveAllFeatures();
										break;
									case ("AddToTrack"):
										_rcsAdapter.AddToTrack(paramList[0].GetInt64(), GetGisType(paramList[1].GetString()));
										break;
									case ("RemoveFromTrack"):
										_rcsAdapter.RemoveFromTrack(paramList[0].GetInt64(), GetGisType(paramList[1].GetString()));
										break;
									case ("ClearTracked"):
										_rcsAdapter.ClearTracked();
										break;
									case ("ShowVehicleHistoryTrack"):
										var historyPositionsJson = paramList[0];
										var historyPositions = JsonSerializer.Deserialize<List<VehicleHistoryPosition>>(historyPositionsJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										// The colour string goes through WPF's ColorConverter, so
										// names such as Red or hex forms such as #FF0000 are
										// accepted; an invalid string throws and skips the
										// message.
										_rcsAdapter.ShowVehicleHistoryTrack(historyPositions, paramList[1].GetInt64(), new SolidColorBrush((Color)ColorConverter.ConvertFromString(paramList[2].GetString())), paramList[3].GetBoolean());
										break;
									case ("ClearVehicleHistoryTrack"):
										_rcsAdapter.ClearVehicleHistoryTrack(paramList[0].GetInt64());
										break;
									case ("ClearAllVehicleHistoryTrack"):
										_rcsAdapter.ClearAllVehicleHistoryTrack();
										break;
									case ("RefreshFeatureLayer"):
										// Layer ids arrive as integers and are cast directly to
										// IntegrationMapLayers.
										_rcsAdapter.RefreshFeatureLayer((IntegrationMapLayers)paramList[0].GetInt32());
										break;
									case ("RefreshFeatureLayer2"):
										// The 2 suffix selects the overload that also takes an id;
										// FilterFeatureLayer2, SetCaller2 and ClearLine2 follow
										// the same naming.
										_rcsAdapter.RefreshFeatureLayer((IntegrationMapLayers)paramList[0].GetInt32(), paramList[1].GetInt64());
										break;
									case ("FilterFeatureLayer"):
										_rcsAdapter.FilterFeatureLayer((IntegrationMapLayers)paramList[0].GetInt32(), paramList[1].GetString() ?? string.Empty);
										break;
									case ("FilterFeatureLayer2"):
										var ffl2popupCenterPointJson = paramList[2];
										var ffl2popupCenterPoint = JsonSerializer.Deserialize<Point>(ffl2popupCenterPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.FilterFeatureLayer((IntegrationMapLayers)paramList[0].GetInt32(), paramList[1].GetString() ?? string.Empty, ffl2popupCenterPoint, paramList[3].GetDouble(), paramList[4].GetBoolean());
										break;
									case ("GenerateWsdpPdf"):
										_rcsAdapter.GenerateWsdpPdf((WsdpType)paramList[0].GetInt32(), paramList[1].GetInt64());
										break;
									case ("RemoveFilterFeatureLayer"):
										_rcsAdapter.RemoveFilterFeatureLayer((IntegrationMapLayers)paramList[0].GetInt32());
										break;
									case ("SetFeatureLayerVisibility"):
										_rcsAdapter.SetFeatureLayerVisibility((IntegrationMapLayers)paramList[0].GetInt32(), paramList[1].GetBoolean());
										break;
									case ("GetFeatureLayerVisibility"):
										_rcsAdapter.GetFeatureLayerVisibility((IntegrationMapLayers)paramList[0].GetInt32());
										break;
									case ("NotifyEndFeatureEdit"):
										_rcsAdapter.NotifyEndFeatureEdit(paramList[0].GetInt64());
										break;
									case ("NotifyEditFeatureMove"):
										var geometryJson = paramList[1];
										var geometry = JsonSerializer.Deserialize<GisPublicContracts.IntegrationDTOs.GeometryDTO.Geometry>(geometryJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.NotifyEditFeatureMove(paramList[0].GetInt64(), geometry);
										break;
									case ("DrawCircle"):
										var pointJson = paramList[0];
										var point = JsonSerializer.Deserialize<Point>(pointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.DrawCircle(point, paramList[1].GetInt32(), new SolidColorBrush((Color)ColorConverter.ConvertFromString(paramList[2].GetString())), paramList[3].GetString() ?? string.Empty, paramList[4].GetInt64());
										break;
									case ("DrawLine"):
										var drawLinePointsJson = paramList[0];
										var drawLinePoints = JsonSerializer.Deserialize<List<Point>>(drawLinePointsJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.DrawLine(drawLinePoints, new SolidColorBrush((Color)ColorConverter.ConvertFromString(paramList[1].GetString())), paramList[2].GetString() ?? string.Empty, paramList[3].GetInt64());
										break;
									case ("ClearLine"):
										_rcsAdapter.ClearLine(paramList[0].GetInt64());
										break;
									case ("ClearLine2"):
										_rcsAdapter.ClearLine();
										break;
									case ("ApplyConfiguration"):
										// The flag is set before applying, so it stays set even if
										// the adapter call throws, and from then on size changes
										// are saved.
										_configurationLoaded = true;
										_rcsAdapter.ApplyConfiguration(paramList[0].GetString() ?? string.Empty);
										break;
									case ("SetCaller"):
										var callerJson = paramList[0];
										var caller = JsonSerializer.Deserialize<Caller>(callerJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var telefonyLocationJson = paramList[1];
										var telefonyLocation = JsonSerializer.Deserialize<Lokalizace>(telefonyLocationJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.SetCaller(caller, telefonyLocation);
										break;
									case ("SetCaller2"):
										var setCaller2Json = paramList[0];
										var setCaller2 = JsonSerializer.Deserialize<Caller>(setCaller2Json.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										// A third value of 0 is passed as null.
										_rcsAdapter.SetCaller(setCaller2, new SolidColorBrush((Color)ColorConverter.ConvertFromString(paramList[1].GetString())), paramList[2].GetInt64() == 0 ? null : paramList[2].GetInt64());
										break;
									case ("SetCallerPolygon"):
										var callerPolygonCallerJson = paramList[0];
										var callerPolygonCaller = JsonSerializer.Deserialize<Caller>(callerPolygonCallerJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var callerPolygonJson = paramList[1];
										var callerPolygon = JsonSerializer.Deserialize<Polygon>(callerPolygonJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.SetCallerPolygon(callerPolygonCaller, callerPolygon);
										break;
									case ("SetCallerCircle"):
										var callerCircleCallerJson = paramList[0];
										var callerCircleCaller = JsonSerializer.Deserialize<Caller>(callerCircleCallerJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var callerCircleJson = paramList[1];
										var callerCircle = JsonSerializer.Deserialize<CircleSection>(callerCircleJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.SetCallerCircle(callerCircleCaller, callerCircle);
										break;
									case ("RemoveCaller"):
										_rcsAdapter.RemoveCaller(paramList[0].GetInt64());
										break;
									case ("IncidentInsideTelephonyAreaCheck"):
										// The second value is the argument for the check; the
										// first is sent back unchanged alongside the result.
										var incidentInsideTelephonyAreaCheckResult = _rcsAdapter.IncidentInsideTelephonyAreaCheck(paramList[1].GetInt64());
										SendGisMessage("IncidentInsideTelephonyAreaCheckResult", new List<object> { paramList[0].GetInt64(), incidentInsideTelephonyAreaCheckResult });
										break;
									case ("SetRoutingStartEndAsync"):
										var routingStartingPointJson = paramList[0];
										var routingStartingPoint = JsonSerializer.Deserialize<Point>(routingStartingPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var routingEndingPointJson = paramList[1];
										var routingEndingPoint = JsonSerializer.Deserialize<Point>(routingEndingPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										// An empty list is passed as the third argument, and
										// values 2 to 6 follow in order.
										await _rcsAdapter.SetRoutingStartEnd(routingStartingPoint, routingEndingPoint, new List<Point>(), paramList[2].GetInt32(), paramList[3].GetInt32(), paramList[4].GetInt32(), paramList[5].GetBoolean(), paramList[6].GetString() ?? string.Empty);
										break;
									case ("RemoveRouting"):
										_rcsAdapter.RemoveRouting();
										break;
									case ("DrawRoutingStartEnd"):
										var drawRoutingStartEndStartingPointJson = paramList[0];
										var drawRoutingStartEndStartingPoint = JsonSerializer.Deserialize<Point>(drawRoutingStartEndStartingPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var drawRoutingStartEndEndingPointJson = paramList[1];
										var drawRoutingStartEndEndingPoint = JsonSerializer.Deserialize<Point>(drawRoutingStartEndEndingPointJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										var drawRoutingStartEndPointsJson = paramList[2];
										var drawRoutingStartEndPoints = JsonSerializer.Deserialize<List<Point>>(drawRoutingStartEndPointsJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										_rcsAdapter.DrawRoutingStartEnd(drawRoutingStartEndStartingPoint, drawRoutingStartEndEndingPoint, drawRoutingStartEndPoints, paramList[3].GetDouble(), paramList[4].GetInt32());
										break;
									case ("ShowPlannedRoute"):
										_rcsAdapter.ShowPlannedRoute(paramList[0].GetInt64(), paramList[1].GetInt64());
										break;
									case ("RemovePlannedRoutes"):
										_rcsAdapter.RemovePlannedRoutes();
										break;
									case ("SetCrosshair"):
										// A key that is already in use replaces its crosshair, so
										// the old one is removed from the map first.
										if (_crosshairDictionary.Remove(paramList[2].GetInt64(), out long oldCrosshairId))
										{
											_rcsAdapter.RemoveCrosshair(oldCrosshairId);
										}
										var setCrosshairId = await _rcsAdapter.SetCrosshairAsync(paramList[0].GetDouble(), paramList[1].GetDouble(), paramList[2].GetInt64());
										// Only one drain runs at a time, so no other SetCrosshair
										// can add this key during the await above.
										_crosshairDictionary.Add(paramList[2].GetInt64(), setCrosshairId);
										break;
									case ("RemoveCrosshair"):
										// A key with no entry does nothing.
										if (_crosshairDictionary.TryGetValue(paramList[0].GetInt64(), out long crosshairId))
										{
											_rcsAdapter.RemoveCrosshair(crosshairId);
											_crosshairDictionary.Remove(paramList[0].GetInt64());
										}
										break;
									case ("DrawPplAsync"):
										await _rcsAdapter.DrawPplAsync(paramList[0].GetInt64());
										break;
									case ("ClearDrawPpl"):
										_rcsAdapter.ClearDrawPpl();
										break;
									case ("DrawPplRoutesAsync"):
										var pplRoutesJson = paramList[1];
										var pplRoutes = JsonSerializer.Deserialize<List<int>>(pplRoutesJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
										await _rcsAdapter.DrawPplRoutesAsync(paramList[0].GetInt64(), pplRoutes);
										break;
									case ("ClearDrawPplRoutes"):
										_rcsAdapter.ClearDrawPplRoutes();
										break;
									case ("GetAlarmPlanResponse"):
										// The payload is decoded only when there is a subscriber;
										// otherwise the message is dropped.
										if (GetAlarmPlanResponse != null)
										{
											var getAlarmPlanResponseJson = paramList[1];
											var getAlarmPlanResponse = JsonSerializer.Deserialize<List<AlarmPlanForGis>>(getAlarmPlanResponseJson.GetBytesFromBase64()) ?? throw new Exception("Nepodařilo se převést na třídu");
											GetAlarmPlanResponse?.Invoke(paramList[0].GetInt64(), getAlarmPlanResponse);
										}
										break;
									case ("MapIncidentTooltip"):
										if (MapIncidentTooltip != null)
										{
											// The tooltip bytes are passed on undecoded.
											MapIncidentTooltip?.Invoke(paramList[0].GetInt64(), paramList[1].GetBytesFromBase64());
										}
										break;
									case ("GisTooltipConfiguration"):
										if (GisTooltipConfiguration != null)
										{
											GisTooltipConfiguration?.Invoke(paramList[0].GetDouble(), paramList[1].GetDouble());
										}
										break;
									case ("GisRoutingResponse"):
										if (GisRoutingResponse != null)
										{
											// The second value is narrowed to float.
											GisRoutingResponse?.Invoke(paramList[0].GetString() ?? string.Empty, (float)paramList[1].GetDouble());
										}
										break;
									// Unknown method names are ignored without logging.
									default:
										break;
								}
							}
							catch (Exception exc)
							{
								// Any failure, whether a missing index, a wrong JSON kind, a
								// failed decode or an adapter exception, is logged with the method
								// name and the drain moves to the next message.
								LogMessages.ProcessMessageError(_logger, exc, message.MethodName);
							}
						}
						// Cleared outside the lock; a receiver call arriving between the last
						// TryDequeue and this line sees the flag still set and returns, so the
						// ProcessMessage scheduled 50 ms later picks up what it queued.
						_processingMessage = false;
						Task.Delay(50).ContinueWith((task) => ProcessMessage());
					});
				}
			}
		}
		/// <summary>
		/// Resolves a type name sent over the pipe against the GisPublicContracts assembly by
		/// appending that assembly's full name; null or whitespace throws ArgumentException, and a
		/// name not found throws because throwOnError is true.
		/// </summary>
		private Type GetGisType(string stringType)
		{
			ArgumentException.ThrowIfNullOrWhiteSpace(stringType);
			return Type.GetType(stringType + ", GisPublicContracts, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true);
		}
	}
}
