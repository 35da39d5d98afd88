/*
 * Connects one WebSocket client session to the shared device state. The session's ConnectionModel
 * is keyed by its session ID and lives in AppState.MainState.Connections; it is added on open and
 * removed on close, on device disconnect or on connect timeout. Each incoming JSON request is
 * dispatched by its Action to a handler. The handler looks up this session's connection, calls the
 * selected device and replies with a ResponseBase that carries an Action and an IsSuccess flag.
 * Connecting takes two steps: a Collection request fills the shared device list, then Connect
 * matches against that list and starts a 90-second watchdog. The device's OnConnect event
 * completes the link, cancels the watchdog and subscribes the handlers that push device data to
 * the client. Writes to shared state go through the WPF dispatcher, and every outgoing frame goes
 * through SendMessage, which catches and logs its own failures.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using TORTELIO.Middleware.Constants;
using TORTELIO.Middleware.Helpers;
using TORTELIO.Middleware.Models;
using TORTELIO.Middleware.Models.TrajectoryModel;
using TORTELIO.Middleware.Requests;
using TORTELIO.Middleware.Responses;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;
using LogLevel = TORTELIO.Middleware.Constants.LogLevel;
using VersionData = PRIBEVIO.Messaging.VersionData;

namespace TORTELIO.Middleware.Behaviors
{
    /// <summary>
    /// WebSocketSharp uses one behavior instance per session, so ID, State and _timer belong to a
    /// single client. AppState.MainState is shared by all sessions and is the only link between
    /// them. The ConnectionModel whose Id equals ID is this session's record, and almost every
    /// handler starts by finding it.
    /// </summary>
    public class GcQuadBehavior : WebSocketBehavior
    {
        /// <summary>
        /// One-shot watchdog for a pending device connect, created by ConnectDeviceAsync. It is
        /// disposed by OnDeviceConnect, by ConnectDeviceAsync's catch, by a later connect attempt
        /// on this session, or by OnClose. The field keeps the disposed instance afterwards, and
        /// the repeated Dispose calls on it are harmless. If it fires first, ConnectionTimeOut runs
        /// on a thread-pool thread.
        /// </summary>
        private Timer _timer;

        public GcQuadBehavior()
        {
        }


        /// <summary>
        /// Replies first, then registers the session. The reply carries the session ID as Data so
        /// the client learns the Id used by every lookup in this class. The new ConnectionModel has
        /// no device and LastActive set to the current UTC time. If anything throws, the client
        /// gets the same Open action with IsSuccess false and the exception message.
        /// </summary>
        protected override void OnOpen()
        {
            try
            {
                LogHelper.Write($"{ID} requests a websocket connection.");
                LogHelper.Write($"Session Count {Sessions.Count}");
                // Sent before the entry exists, so a client reacting to this reply could briefly
                // be absent from Connections; InvokeState below is synchronous, so the entry
                // exists once OnOpen returns.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Connection.Open,
                    IsSuccess = true,
                    Data = ID
                }));
                // Connections is mutated only through InvokeState. If no WPF Application exists,
                // the add is skipped silently, and lookups by ID return null until a Ping re-adds
                // the entry.
                InvokeState(() =>
                {
                    AppState.MainState.Connections.Add(new ConnectionModel
                    {
                        Id = ID,
                        SelectedDevice = null,
                        LastActive = DateTime.UtcNow
                    });
                });

                LogHelper.Write($"{ID} has opened the websocket connection.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to open websocket connection due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                // GetFrame(0) is the frame where the exception was thrown. GetFileLineNumber
                // returns 0 when no debug symbols are available, so a logged location of 0 means
                // no line information, not line zero.
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                // Like every reply in this class, it is only transmitted if the socket is still
                // Open; otherwise SendMessage just logs it.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Connection.Open,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Cleans up after the client leaves: cancels a pending connect watchdog, disconnects this
        /// session's selected device and drops the session's ConnectionModel. The lookup reads
        /// Connections on the socket thread; only the removal is marshaled to the UI thread.
        /// </summary>
        protected override void OnClose(CloseEventArgs e)
        {
            LogHelper.Write($"{ID} has closed the connection due to {e.Reason}.");
            // Without this, a connect still in progress could fire ConnectionTimeOut after the
            // session is gone, and its reply would only be logged as undeliverable.
            _timer?.Dispose();
            var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
            if (connection != null)
            {
                // The string argument is only the caller's name, "OnClose" here; Shutdown passes
                // "OnMessage" and the Disconnect request passes "Disconnect". The null-conditional
                // skips sessions that never selected a device.
                connection.SelectedDevice?.DeviceInfo.Disconnect(nameof(OnClose));
                // The device disconnect above runs first, on the calling thread; the list removal
                // then runs synchronously on the UI thread.
                InvokeState(() => { AppState.MainState.Connections.Remove(connection); });
            }

            base.OnClose(e);
        }

        /// <summary>
        /// Reports a socket-level error to the client under Common.Error with the error text. When
        /// the socket is no longer Open, SendMessage only logs it, so this also records errors
        /// raised during close.
        /// </summary>
        protected override void OnError(ErrorEventArgs e)
        {
            LogHelper.Write($"Error: {e.Message}");
            // The error reply uses ResponseBase<string>, as every failure reply in this class
            // does, so a client must check IsSuccess before treating Data as a typed payload.
            SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
            {
                Action = MessageConst.Common.Error,
                IsSuccess = false,
                Data = e.Message
            }));
            base.OnError(e);
        }


        /// <summary>
        /// Each request is a RequestBase JSON object whose Action selects the handler; only Connect
        /// and Trajectory read Body. The async handlers are run to completion with
        /// GetAwaiter().GetResult(), so OnMessage returns only after the device call and its reply
        /// are done. Those handlers catch their own exceptions. Replies reuse the request's Action,
        /// except Ping, which is answered with Pong, and unrecognized actions, which are answered
        /// with Common.Message.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e)
        {
            LogHelper.Write($"Message received from client {ID} with body:");
            LogHelper.Write(e.Data ?? "");
            var errorMessage = string.Empty;
            // Parsing is outside any try block. A null frame, malformed JSON or JSON that parses
            // to null makes this line or the switch throw out of OnMessage, and no reply is sent
            // to the client.
            var messageRequest = JsonConvert.DeserializeObject<RequestBase>(e.Data);
            // Fetched once up front but used only by the Ping case; the device handlers look the
            // connection up again themselves.
            ConnectionModel connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
            switch (messageRequest.Action)
            {
                case MessageConst.Application.Version:
                    // This is the middleware's own assembly version as a dotted four-part string,
                    // not the device's version, which the Device.Version case returns.
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Application.Version,
                        IsSuccess = true,
                        Data = $"{version}"
                    }));
                    break;
                case MessageConst.Device.Collection:
                    // Blocking on the task means the Collection reply, success or failure, has
                    // been sent before the next statement in OnMessage runs.
                    GetDevicesAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Connect:
                    ConnectDeviceAsync(messageRequest).ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Disconnect:
                    // Disconnect replies only on failure. The success reply under
                    // Device.Disconnect comes from OnDeviceDisconnect if the device raises its
                    // OnDisconnect event.
                    Disconnect();
                    break;
                case MessageConst.Device.Info:
                    GetDeviceInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Status:
                    GetDeviceStatusAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Altimeter:
                    GetDeviceAltimeterAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Time:
                    GetDeviceTimeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.HitZone:
                    GetDeviceHitZoneAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.LatestShot:
                    GetDeviceLatestShotAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.PuttingMode:
                    GetDevicePuttingModeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.SleepMode:
                    GetDeviceSleepModeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.SubscriptionInfo:
                    GetDeviceSubscriptionInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.TrackMode:
                    GetDeviceTrackModeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Device.Version:
                    GetDeviceVersionAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                case MessageConst.Connection.Ping:
                    // A known session gets LastActive refreshed on the UI thread and a reply whose
                    // Action and Data are both Pong.
                    if (connection != null)
                    {
                        InvokeState(() =>
                        {
                            connection.LastActive = DateTime.UtcNow;
                            LogHelper.Write(
                                $"MessageConst.Connection.Ping {connection.LastActive}");
                        });
                        SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                        {
                            Action = MessageConst.Connection.Pong,
                            IsSuccess = true,
                            Data = MessageConst.Connection.Pong
                        }));
                    }
                    else
                    {
                        
                        // This branch is reached when this session has no entry, for example after
                        // ConnectionTimeOut or OnDeviceDisconnect removed it, or after InvokeState
                        // skipped the add in OnOpen. Ping then recreates an entry without a device
                        // but sends no Pong. The client's next Ping takes the first branch and
                        // receives its Pong.
                        LogHelper.Write(
                            $"MessageConst.Connection.Ping connection = null {DateTime.UtcNow}");
                        InvokeState(() =>
                        {
                            AppState.MainState.Connections.Add(new ConnectionModel
                            {
                                Id = ID,
                                SelectedDevice = null,
                                LastActive = DateTime.UtcNow
                            });
                        });
                    }

                    break;
                case MessageConst.Common.Trajectory:
                {
                    // Trajectory needs no connection or device, only a non-empty Body holding
                    // TrajectoryModelParameters JSON. A null or empty Body gets IsSuccess false
                    // with empty Data. A Body that isn't valid JSON throws out of OnMessage,
                    // because this block has no try.
                    if (!string.IsNullOrEmpty(messageRequest.Body))
                    {
                        var trajectoryParameters =
                            JsonConvert.DeserializeObject<TrajectoryModelParameters>(messageRequest.Body);
                        var trajectoryResult = TrajectoryModelService.Run(trajectoryParameters);

                        // Success requires both a result and its Points. A result without Points
                        // is logged through its ToString and answered the same way as a missing
                        // result.
                        if (trajectoryResult != null && trajectoryResult.Points != null)
                        {
                            // The result is serialized on its own and then placed in Data as a
                            // string, so the client receives it double-encoded and must parse Data
                            // a second time to get the points.
                            var trajectoryResultJson = JsonConvert.SerializeObject(trajectoryResult);
                            LogHelper.Write($"Trajectory response {trajectoryResultJson}");
                            SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                            {
                                Action = MessageConst.Common.Trajectory,
                                IsSuccess = true,
                                Data = trajectoryResultJson
                            }));
                        }
                        else
                        {
                            LogHelper.Write($"Trajectory error {trajectoryResult}", LogLevel.Error);
                            SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                            {
                                Action = MessageConst.Common.Trajectory,
                                IsSuccess = false,
                                Data = ""
                            }));
                        }
                    }
                    else
                    {
                        SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                        {
                            Action = MessageConst.Common.Trajectory,
                            IsSuccess = false,
                            Data = ""
                        }));
                    }

                    break;
                }
                // Shutdown affects the whole process, not just this session. Inside one dispatcher
                // call it disconnects every session's selected device, asks WPF to shut down, then
                // ends the process with exit code 0. No reply is sent. If Application.Current is
                // null, InvokeState skips the callback, so nothing is disconnected and the process
                // keeps running.
                case MessageConst.Application.Shutdown:
                    InvokeState(() =>
                    {
                            // Iterates the shared list on the UI thread, so devices selected by
                            // other sessions are disconnected too, each with the caller label
                            // "OnMessage".
                            foreach (var item in AppState.MainState.Connections)
                            {
                                item.SelectedDevice?.DeviceInfo.Disconnect(nameof(OnMessage));
                            }
                            Application.Current.Shutdown();
                            // Environment.Exit does not return, so the process ends here rather
                            // than waiting for the WPF shutdown queued on the line above to
                            // unwind.
                            Environment.Exit(0);
                    
                    });
                    break;
                // Any Action not matched above lands here, including a null Action, because a
                // string switch sends null to default. The reply names this session's ID and is
                // also logged as an error.
                default:
                    errorMessage = $"Unable to recognize the information sent by client {ID}.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Common.Message,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage, LogLevel.Error);
                    break;
            }
        }

        /// <summary>
        /// Runs the callback synchronously on the WPF UI thread through Dispatcher.Invoke and
        /// blocks the caller until it finishes, so MainState is only changed on that thread.
        /// Changes are visible as soon as InvokeState returns. An exception in the callback
        /// propagates back to the caller. When Application.Current is null, the callback is dropped
        /// without running or logging.
        /// </summary>
        private void InvokeState(Action callback)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke((() => { callback.Invoke(); }));
        }

        /// <summary>
        /// Enumerates the devices and wraps each one in a DeviceModel that keeps the device object
        /// in DeviceInfo. The result replaces the shared Devices list and is returned to the
        /// client. ConnectDeviceAsync only finds devices present in this list, so a Collection
        /// request, from this or any other session, must come before Connect. An empty result
        /// clears the list and still reports success with an empty array.
        /// </summary>
        private async System.Threading.Tasks.Task GetDevicesAsync()
        {
            try
            {
                LogHelper.Write("Fetching the device list.");
                // ToList materializes the projection once, so the same DeviceModel instances are
                // stored in MainState and sent to the client.
                var devices = (await AppState.DeviceAPI.GetDevicesAsync(2000))
                    .Select(x =>
                        new DeviceModel
                        {
                            ConnectionType = x.ConnectionType,
                            Model = x.Model,
                            Serial = x.Serial,
                            DeviceInfo = x,
                            Type = x.DeviceType
                        }).ToList();
                LogHelper.Write($"There are {devices.Count} devices. Details: ");
                InvokeState(() =>
                {
                    // Clear then re-add replaces the list for all sessions. A session whose
                    // SelectedDevice points to an earlier DeviceModel keeps that instance even
                    // though it is no longer in the list.
                    AppState.MainState.Devices.Clear();
                    foreach (var device in devices)
                    {
                        AppState.MainState.Devices.Add(device);
                        LogHelper.Write($"{device.Serial} - {device.Model} - {device.ConnectionType}");
                    }
                });
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<System.Collections.Generic.List<DeviceModel>>
                {
                    Action = MessageConst.Device.Collection,
                    IsSuccess = true,
                    Data = devices
                }));
                LogHelper.Write("Device list successfully retrieved.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to get device list due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                // Failure replies use ResponseBase<string> with the exception message, while
                // success uses the list type, so the client has to branch on IsSuccess before
                // reading Data.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Collection,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Body must be a DeviceModel JSON. The device is matched in the shared Devices list on all
        /// four fields: ConnectionType, Model, Serial and Type. For example, a request with the
        /// right Serial and Model but a different ConnectionType finds nothing and gets a "not
        /// available" failure. On a match it arms the watchdog, subscribes OnDeviceConnect and
        /// starts the connect. Success is reported later by OnDeviceConnect, not here.
        /// </summary>
        private async System.Threading.Tasks.Task ConnectDeviceAsync(RequestBase request)
        {
            try
            {
                // A null Body, or one that parses to null, throws here or on the next line and
                // ends in the catch below with IsSuccess false.
                var requestSelectedDevice = JsonConvert.DeserializeObject<DeviceModel>(request.Body);
                LogHelper.Write(
                    $"Connecting to device: {requestSelectedDevice.Serial} - {requestSelectedDevice.Model} - {requestSelectedDevice.ConnectionType}");
                var selectedDevice = AppState.MainState.Devices.FirstOrDefault(x =>
                    x.ConnectionType == requestSelectedDevice.ConnectionType && x.Model == requestSelectedDevice.Model &&
                    x.Serial == requestSelectedDevice.Serial && x.Type == requestSelectedDevice.Type);
                if (selectedDevice == null)
                {
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Connect,
                        IsSuccess = false,
                        Data =
                            $"Device {requestSelectedDevice.Serial} - {requestSelectedDevice.Model} - {requestSelectedDevice.ConnectionType} not available"
                    }));
                    LogHelper.Write(
                        $"Device {requestSelectedDevice.Serial} - {requestSelectedDevice.Model} - {requestSelectedDevice.ConnectionType} not found.");
                    return;
                }

                // Disposing any earlier timer first means only the newest connect attempt on this
                // session can time out; otherwise an older attempt's timer could still fire
                // ConnectionTimeOut later.
                _timer?.Dispose();
                //set timer is 1.5 minute when connect to device during 1.5 minute
                _timer = new Timer(90000);
                // Hook up the Elapsed event for the timer.
                _timer.Elapsed += (s,e) => { ConnectionTimeOut();};
                // With AutoReset false, Elapsed fires at most once, 90000 ms after Start, instead
                // of repeating every 90 seconds.
                _timer.AutoReset = false;
                _timer.Start();
                // Removing before adding keeps exactly one copy of this instance's handler on the
                // device, even when the same device is connected repeatedly. Delegate equality
                // includes the target instance, so another session's subscription to the same
                // device is left alone.
                selectedDevice.DeviceInfo.OnConnect -= OnDeviceConnect;
                selectedDevice.DeviceInfo.OnConnect += OnDeviceConnect;
                // Only completion is awaited; the success reply comes from OnDeviceConnect. If
                // ConnectAsync throws, the catch disposes the timer and reports failure. If it
                // completes without OnConnect being raised, the timer later runs
                // ConnectionTimeOut.
                await selectedDevice.DeviceInfo.ConnectAsync();
            }
            catch (Exception ex)
            {
                // Stopping the watchdog here keeps a failed connect from being reported twice:
                // once now and again by ConnectionTimeOut 90 seconds later.
                _timer?.Dispose();
                LogHelper.Write("Unable to connect to device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Connect,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread 90 seconds after a connect began, unless OnDeviceConnect
        /// disposed the timer first. It removes this session's whole ConnectionModel rather than
        /// just clearing a device, and reports a Connect failure; the device's own connect is not
        /// cancelled here. Later requests get "No devices are currently connected." until a Ping
        /// recreates the entry.
        /// </summary>
        private void ConnectionTimeOut()
        {
            LogHelper.Write(
                $"Unable to connect to device due to timeout when connect to device",
                LogLevel.Error);
            // The lookup runs off the UI thread; only the removal is marshaled through
            // InvokeState.
            var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
            if (connection != null)
            {
                InvokeState(() => { AppState.MainState.Connections.Remove(connection); });
            }

            // Sent under Device.Connect, the same Action OnDeviceConnect uses for success, so the
            // client sees it as the outcome of its Connect request.
            SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
            {
                Action = MessageConst.Device.Connect,
                IsSuccess = false,
                Data = "Timeout when connect to device"
            }));
        }


        /// <summary>
        /// Requires a registered connection with a selected device and otherwise replies with a
        /// failure. It calls the device's Disconnect and logs the result, but sends no success
        /// reply and leaves SelectedDevice and the ConnectionModel unchanged. Those are handled by
        /// OnDeviceDisconnect when the device raises OnDisconnect.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                // Both a missing entry (removed by a timeout or a device disconnect) and an entry
                // without a device produce this same failure text.
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Disconnect,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Disconnecting to device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                // The string argument is the caller label "Disconnect", matching the labels passed
                // from OnClose and the Shutdown case.
                connection.SelectedDevice.DeviceInfo.Disconnect("Disconnect");
                LogHelper.Write(
                    $"Disconnected to device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to disconnect to device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Disconnect,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// The query handlers from here through GetDeviceVersionAsync share one pattern. Each finds
        /// this session's ConnectionModel and fails with "No devices are currently connected." when
        /// it or its SelectedDevice is missing. Otherwise it awaits a device call, sends the typed
        /// result under the request's Action, then logs it. Any exception, including a failing
        /// device call, becomes an IsSuccess false reply carrying the exception message.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceInfoAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Info,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving information of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
                // The reply is sent before the result is logged. If the logging or serialization
                // after the send throws, the catch sends a second reply under the same Action,
                // this time with IsSuccess false.
                var deviceInfo = await connection.SelectedDevice.DeviceInfo.GetDeviceInfoAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<DeviceInfo>
                {
                    Action = MessageConst.Device.Info,
                    IsSuccess = true,
                    Data = deviceInfo
                }));
                LogHelper.Write(
                    $"Information of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(deviceInfo) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved information of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve information for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Info,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Combines two sequential device calls, status and then hit zone, into one
        /// DeviceStatusReponse. If either call throws, only the failure is sent and no partial
        /// result. This handler calls GetHitZoneDataAsync with no argument, while
        /// GetDeviceHitZoneAsync and OnStatusDataHandler pass false.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceStatusAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Status,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving status of device {connection.SelectedDevice.Serial}   -   {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var status = await connection.SelectedDevice.DeviceInfo.GetStatusAsync();
                var hitZone = await connection.SelectedDevice.DeviceInfo.GetHitZoneDataAsync();
                var response = new DeviceStatusReponse
                {
                    Status = status,
                    HitZone = hitZone
                };
                // Uses the same Action and payload type as the unsolicited push in
                // OnStatusDataHandler, so a client can process requested and pushed status with
                // one code path.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<DeviceStatusReponse>
                {
                    Action = MessageConst.Device.Status,
                    IsSuccess = true,
                    Data = response
                }));
                LogHelper.Write(
                    $"Status of device {connection.SelectedDevice.Serial}   -   {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(status) ?? "");
                LogHelper.Write(
                    $"HitZone of device {connection.SelectedDevice.Serial}   -   {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(hitZone) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved status of device {connection.SelectedDevice.Serial}    -    {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve status for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Status,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern; the payload is the device's AltimeterData, serialized
        /// as is.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceAltimeterAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Altimeter,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving altimeter of device {connection.SelectedDevice.Serial}    -    {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var altimeter = await connection.SelectedDevice.DeviceInfo.GetAltimeterAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<AltimeterData>
                {
                    Action = MessageConst.Device.Altimeter,
                    IsSuccess = true,
                    Data = altimeter
                }));
                LogHelper.Write(
                    $"Altimeter of device {connection.SelectedDevice.Serial}    -    {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(altimeter) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved altimeter of device {connection.SelectedDevice.Serial}     -     {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve altimeter for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Altimeter,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern with DeviceTimeData as the payload.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceTimeAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Time,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving time of device {connection.SelectedDevice.Serial}     -     {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var time = await connection.SelectedDevice.DeviceInfo.GetDeviceTimeAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<DeviceTimeData>
                {
                    Action = MessageConst.Device.Time,
                    IsSuccess = true,
                    Data = time
                }));
                LogHelper.Write(
                    $"Time of device {connection.SelectedDevice.Serial}     -     {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(time) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved time of device {connection.SelectedDevice.Serial}     -     {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve time for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Time,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern. GetHitZoneDataAsync is called with false here, the
        /// same argument OnStatusDataHandler passes when it enriches pushed status.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceHitZoneAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.HitZone,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving hit zone of device {connection.SelectedDevice.Serial}      -      {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var hitZone = await connection.SelectedDevice.DeviceInfo.GetHitZoneDataAsync(false);
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<HitZoneData>
                {
                    Action = MessageConst.Device.HitZone,
                    IsSuccess = true,
                    Data = hitZone
                }));
                LogHelper.Write(
                    $"Hit zone of device {connection.SelectedDevice.Serial}      -      {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(hitZone) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved hit zone of device {connection.SelectedDevice.Serial}      -      {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve hit zone for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.HitZone,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Returns a BallLaunch under Device.LatestShot. OnBallLaunchHandler pushes the same type
        /// under Device.BallLaunch, so the client tells a polled shot from a live one by its
        /// Action.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceLatestShotAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.LatestShot,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving latest shot of device {connection.SelectedDevice.Serial}       -       {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
                var latestShot = await connection.SelectedDevice.DeviceInfo.GetLatestShotAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<BallLaunch>
                {
                    Action = MessageConst.Device.LatestShot,
                    IsSuccess = true,
                    Data = latestShot
                }));
                LogHelper.Write(
                    $"Latest shot of device {connection.SelectedDevice.Serial}       -       {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(latestShot) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved latest shot of device {connection.SelectedDevice.Serial}       -       {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve latest shot for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.LatestShot,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern; Data is the raw bool returned by the device.
        /// </summary>
        private async System.Threading.Tasks.Task GetDevicePuttingModeAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.PuttingMode,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving putting mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var puttingMode = await connection.SelectedDevice.DeviceInfo.GetPuttingModeAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<bool>
                {
                    Action = MessageConst.Device.PuttingMode,
                    IsSuccess = true,
                    Data = puttingMode
                }));
                LogHelper.Write(
                    $"Putting mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(puttingMode) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved putting mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve putting mode for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.PuttingMode,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern with the device's SubscriptionInfo as the payload.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceSubscriptionInfoAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.SubscriptionInfo,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving subscription info of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
                var subscriptionInfo = await connection.SelectedDevice.DeviceInfo.GetSubscriptionInfoAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<SubscriptionInfo>
                {
                    Action = MessageConst.Device.SubscriptionInfo,
                    IsSuccess = true,
                    Data = subscriptionInfo
                }));
                LogHelper.Write(
                    $"Subscription info of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(
                    JsonConvert.SerializeObject(subscriptionInfo) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved subscription info of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve subscription info for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.SubscriptionInfo,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Follows the shared query pattern with TrackingStatus as the payload.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceTrackModeAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.TrackMode,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving track mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var trackMode = await connection.SelectedDevice.DeviceInfo.GetTrackModeAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<TrackingStatus>
                {
                    Action = MessageConst.Device.TrackMode,
                    IsSuccess = true,
                    Data = trackMode
                }));
                LogHelper.Write(
                    $"Track mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(trackMode) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved track mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve track mode for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.TrackMode,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Unlike the other queries, it reduces the device's SleepMode value to a bool before
        /// replying; the raw enum value is kept only in the log.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceSleepModeAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.SleepMode,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving sleep mode of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}.");
                var sleepMode = await connection.SelectedDevice.DeviceInfo.GetSleepModeAsync();
                // True for every SleepMode value except SleepModeOffAndPeripheralsPoweredOn. That
                // value yields false, and any other value yields true.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<bool>
                {
                    Action = MessageConst.Device.SleepMode,
                    IsSuccess = true,
                    Data = sleepMode != SleepMode.SleepModeOffAndPeripheralsPoweredOn
                }));
                LogHelper.Write(
                    $"Sleep mode of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model}  -  {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(sleepMode) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved sleep mode of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve sleep mode for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.SleepMode,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// VersionData resolves through the using alias to PRIBEVIO.Messaging.VersionData. This is
        /// the device's version, separate from the middleware assembly version returned for
        /// Application.Version.
        /// </summary>
        private async System.Threading.Tasks.Task GetDeviceVersionAsync()
        {
            try
            {
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection == null || connection.SelectedDevice == null)
                {
                    var errorMessage = "No devices are currently connected.";
                    SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                    {
                        Action = MessageConst.Device.Version,
                        IsSuccess = false,
                        Data = errorMessage
                    }));
                    LogHelper.Write(errorMessage);
                    return;
                }

                LogHelper.Write(
                    $"Retrieving version of device {connection.SelectedDevice.Serial}  -  {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
                var version = await connection.SelectedDevice.DeviceInfo.GetVersionAsync();
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<VersionData>
                {
                    Action = MessageConst.Device.Version,
                    IsSuccess = true,
                    Data = version
                }));
                LogHelper.Write(
                    $"Version of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}:");
                LogHelper.Write(JsonConvert.SerializeObject(version) ?? "");
                LogHelper.Write(
                    $"Successfully retrieved version of device {connection.SelectedDevice.Serial} - {connection.SelectedDevice.Model} - {connection.SelectedDevice.ConnectionType}.");
            }
            catch (Exception ex)
            {
                LogHelper.Write("Unable to retrieve version for device due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Version,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Completes a connect started by ConnectDeviceAsync and is raised by the device itself. It
        /// disposes the watchdog, subscribes the handlers that push device data, stores the
        /// connected Device back into the matching DeviceModel and makes that model this session's
        /// SelectedDevice. It then reports success under Device.Connect.
        /// </summary>
        private void OnDeviceConnect(object sender, EventArgs e)
        {
            var device = sender as Device;
            try
            {
                    // Disposing the timer is what cancels the 90-second timeout for this connect.
                    // The field still refers to the disposed timer afterwards.
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Dispose();
                    }

                // Each remove-then-add pair leaves exactly one subscription from this instance on
                // each of the nine events. OnDisconnect goes to OnDeviceDisconnect; the other
                // eight forward their payloads to this session's client, each under its own
                // Action.
                device.OnDisconnect -= OnDeviceDisconnect;
                device.OnDisconnect += OnDeviceDisconnect;
                device.OnStatusData -= OnStatusDataHandler;
                device.OnStatusData += OnStatusDataHandler;
                device.OnBallLaunch -= OnBallLaunchHandler;
                device.OnBallLaunch += OnBallLaunchHandler;
                device.OnSpinData -= OnSpinDataHandler;
                device.OnSpinData += OnSpinDataHandler;
                device.OnClubData -= OnClubDataHandler;
                device.OnClubData += OnClubDataHandler;
                device.OnPuttBallLaunch -= OnPuttBallLaunchHandler;
                device.OnPuttBallLaunch += OnPuttBallLaunchHandler;
                device.OnPuttBallData -= OnPuttBallDataHandler;
                device.OnPuttBallData += OnPuttBallDataHandler;
                device.OnPuttDownSwingData -= OnPuttDownSwingDataHandler;
                device.OnPuttDownSwingData += OnPuttDownSwingDataHandler;
                device.OnDeviceAssertData -= OnDeviceAssertDataHandler;
                device.OnDeviceAssertData += OnDeviceAssertDataHandler;

                // The model is found again in the shared list from the connected device's own
                // properties, not reused from ConnectDeviceAsync. Its DeviceInfo is replaced with
                // the sender, so later queries use the object that raised OnConnect.
                var selectedDevice = AppState.MainState.Devices.FirstOrDefault(x =>x.Serial == device.Serial && x.Model == device.Model &&x.ConnectionType == device.ConnectionType&& x.Type == device.DeviceType);
                selectedDevice.DeviceInfo = device;
                // When this session has no entry, for example after a timeout, SelectedDevice is
                // not set anywhere. The success reply below is still sent.
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection != null)
                {
                    InvokeState(() =>
                    {
                        connection.SelectedDevice = selectedDevice;
                    });
                
                }

                var infoMessage = $"Successfully connected to device {device.Serial} - {device.Model} - {device.ConnectionType}.";
                // InvokeState runs synchronously, so SelectedDevice is already set when the client
                // receives this reply. A query sent right afterwards therefore finds the device.
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Connect,
                    IsSuccess = true,
                    Data = infoMessage
                }));
                LogHelper.Write(infoMessage);
            }
            catch (Exception ex)
            {
                LogHelper.Write($"Unable to connect to device {device.Serial} - {device.Model} - {device.ConnectionType} due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Connect,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Raised by a device whose OnDisconnect this instance subscribed to in OnDeviceConnect. It
        /// removes the session's entire ConnectionModel, not just SelectedDevice, and sends a
        /// Device.Disconnect success, which is also the success reply to an explicit Disconnect
        /// request. Afterwards queries report no connected device, and the next Ping takes the
        /// re-add branch without a Pong.
        /// </summary>
        private void OnDeviceDisconnect(object sender, EventArgs e)
        {
            var device = sender as Device;

            try
            {
                LogHelper.Write(
                    $"Disconnecting from device {device.Serial} - {device.Model} - {device.ConnectionType}.");
                var infoMessage = $"Device {device.Serial} - {device.Model} - {device.ConnectionType} has been disconnected.";
                // The lookup runs on the thread that raised the event; the removal is marshaled to
                // the UI thread.
                var connection = AppState.MainState.Connections.FirstOrDefault(x => x.Id == ID);
                if (connection != null)
                {
                    InvokeState(() =>
                    {
                        AppState.MainState.Connections.Remove(connection);
                    });
                }
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Disconnect,
                    IsSuccess = true,
                    Data = infoMessage
                }));
                LogHelper.Write(infoMessage);
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to disconnect from device {device.Serial} - {device.Model} - {device.ConnectionType} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Disconnect,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// The eight event handlers from here through OnStatusDataHandler forward data the device
        /// pushes. Each logs the event and its payload, then sends the payload to this session's
        /// client under a fixed Action with IsSuccess true; the seven before OnStatusDataHandler
        /// send e.Data unchanged. Any exception becomes an IsSuccess false message under the same
        /// Action. None of them consults Connections, so they keep sending even after this
        /// session's ConnectionModel has been removed.
        /// </summary>
        private void OnDeviceAssertDataHandler(object sender, DeviceAssertDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnDeviceAssertData");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<DeviceAssertData>
                {
                    Action = MessageConst.Device.Assert,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnDeviceAssertData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Assert,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards PuttDownSwingData under Device.PuttDownSwing following the forwarding pattern.
        /// </summary>
        private void OnPuttDownSwingDataHandler(object sender, PuttDownSwingDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnPuttDownSwingData");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<PuttDownSwingData>
                {
                    Action = MessageConst.Device.PuttDownSwing,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnPuttDownSwingData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.PuttDownSwing,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards PuttBallData under Device.PuttBall, a separate Action from the putt launch
        /// event below.
        /// </summary>
        private void OnPuttBallDataHandler(object sender, PuttBallDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnPuttBallData");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<PuttBallData>
                {
                    Action = MessageConst.Device.PuttBall,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnPuttBallData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.PuttBall,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards PuttBallLaunch under Device.PuttBallLaunch, separate from the full-swing
        /// Device.BallLaunch push.
        /// </summary>
        private void OnPuttBallLaunchHandler(object sender, PuttBallLaunchArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnPuttBallLaunch");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<PuttBallLaunch>
                {
                    Action = MessageConst.Device.PuttBallLaunch,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnPuttBallLaunch data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.PuttBallLaunch,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards ClubData under Device.Club following the forwarding pattern.
        /// </summary>
        private void OnClubDataHandler(object sender, ClubDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnClubData");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<ClubData>
                {
                    Action = MessageConst.Device.Club,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnClubData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Club,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards SpinData under Device.Spin following the forwarding pattern.
        /// </summary>
        private void OnSpinDataHandler(object sender, SpinDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnSpinData");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<SpinData>
                {
                    Action = MessageConst.Device.Spin,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnSpinData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Spin,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Forwards a BallLaunch under Device.BallLaunch; the same payload type is returned for a
        /// LatestShot query under a different Action.
        /// </summary>
        private void OnBallLaunchHandler(object sender, BallLaunchArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnBallLaunch");
                LogHelper.Write(JsonConvert.SerializeObject(e.Data) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<BallLaunch>
                {
                    Action = MessageConst.Device.BallLaunch,
                    IsSuccess = true,
                    Data = e.Data
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnBallLaunch data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.BallLaunch,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Unlike the other forwarders, this one adds data to the event. It reads the hit zone from
        /// the device and sends status plus hit zone as a DeviceStatusReponse under Device.Status,
        /// the same shape the Status request returns. If the hit-zone read throws, no status is
        /// pushed, only the failure.
        /// </summary>
        private void OnStatusDataHandler(object sender, StatusDataArgs e)
        {
            var device = sender as Device;
            try
            {
                LogHelper.Write($"Device {device.Serial} - {device.Model} - {device.ConnectionType} has received event OnStatusData");
                // Blocks inside the device's event callback until the hit-zone read completes.
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, so the catch logs the real message.
                var hitZoneData = device.GetHitZoneDataAsync(false).GetAwaiter().GetResult();
                var response = new DeviceStatusReponse
                {
                    Status = e.Data,
                    HitZone = hitZoneData
                };

                LogHelper.Write(JsonConvert.SerializeObject(response) ?? "");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<DeviceStatusReponse>
                {
                    Action = MessageConst.Device.Status,
                    IsSuccess = true,
                    Data = response
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Write(
                    $"Unable to transmit event OnStatusData data from device {device.Serial} - {device.Model} - {device.ConnectionType} to client {ID} due to:",
                    LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
                SendMessage(JsonConvert.SerializeObject(new ResponseBase<string>
                {
                    Action = MessageConst.Device.Status,
                    IsSuccess = false,
                    Data = ex.Message
                }));
            }
        }

        /// <summary>
        /// Sends every outgoing frame in this class. It logs the full payload, then sends only
        /// while the socket State is Open; otherwise it logs the state and drops the message.
        /// Exceptions inside the try are logged and not rethrown, so a failed send never reaches
        /// the callers' catch blocks and never triggers a second failure reply.
        /// </summary>
        private void SendMessage(string data)
        {
            try
            {
                // Logging happens before the State check, so dropped messages still appear in the
                // log.
                LogHelper.Write(data ?? "");
                // Device events can still arrive after the client has closed. Checking State makes
                // those late pushes get dropped and logged here instead of failing inside Send.
                if (State == WebSocketState.Open)
                {
                    Send(data);
                    LogHelper.Write($"Data successfully transmitted to client {ID}.");
                }
                else
                {
                    LogHelper.Write($"Unable to send messate to client {ID} due to: State is {State}", LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write($"Unable to send messate to client {ID} due to:", LogLevel.Error);
                LogHelper.Write(ex.Message, LogLevel.Error);
                LogHelper.Write("Stack Trace: " + ex.StackTrace);
                LogHelper.Write($"Error occurred at: {new StackTrace(ex, true).GetFrame(0).GetFileLineNumber()}");
            }
        }
    }
}
