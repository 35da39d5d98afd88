using App.Text;
using PRIBEVIO.Messaging;
using KeyExchangeAndAesWrapper;
using Payloads;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PRIBEVIO
{
    /// <summary>
    /// This is an abstract class containing data and functionality that
    /// is common between devices
    /// </summary>
    public abstract partial class Device : IComparable
    {
        /// <summary>
        /// The pending responses of requests sent to the device
        /// </summary>
        private Dictionary<Messages, TaskCompletionSource<object>> pendingResponses = new Dictionary<Messages, TaskCompletionSource<object>>();

        /// <summary>
        /// This is the default constructor that stores the specified parameter
        /// for thread synchronization control
        /// </summary>
        /// <param name="info">Device info object with name, serial, model...</param>
        /// <param name="timeoutms">Specified timeout in milliseconds for
        /// calling thread</param>
        public Device(DeviceInfo info, int timeoutms = 5000)
        {
            Info = info;
            // This timeout is kept for the calling thread's waits; the default is 5000 ms.
            refreshTimeoutMs = timeoutms;
        }

        /// <summary>
        /// This is the destructor that releases resources when Finalize is called
        /// </summary>
        ~Device()
        {
            // Close our device if the application is being closed without closing devices
            if (state_ != State.Initial && state_ != State.Closed)
            {
                // The finalizer logs only when the device was left open. It then disconnects and
                // closes the protocol in every state, on the finalizer thread.
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString254(), state_, ToString(false)),
                    false, false, false, StringTable.CachedString4(), false);
            }

            // This runs even when the state is already Closed or NotValid, so StateTransition and
            // CloseProtocol are reached again on an already closed device.
            StateTransition(Action.Disconnect, StringTable.CachedString255());
            CloseProtocol();
        }

        #region Events

        /// <summary>
        /// This will contain a thread to call all the event handlers
        /// </summary>
        private Thread eventThread;

        /// <summary>
        /// This is a thread-safe blocking queue of events and their arguments
        /// </summary>
        private BlockingCollection<ValueTuple<EventHandlerType, object>> eventQueue = new
            BlockingCollection<ValueTuple<EventHandlerType, object>>();

        /// <summary>
        /// This starts the thread that calls all the event handlers
        /// </summary>
        private void StartEventThread()
        {
            // The event thread starts lazily on the first queued event, and later calls reuse it.
            // There is one thread per device, so events are delivered one at a time in queue
            // order.
            if (eventThread == null)
            {
                eventThread = new Thread(ProcessEventQueue);

                DeviceAPI.WriteLog(string.Format(StringTable.CachedString256(), eventThread.ManagedThreadId, DeviceType, Serial, ConnectionType),
                    false, false, false, StringTable.CachedString4(), false);

                eventThread.Name = string.Format(StringTable.CachedString257(), DeviceType, Serial,
                    ConnectionType);

                // Force the thread to quit at the end of the API
                eventThread.IsBackground = true;

                // Increase our priority for these events to happen as soon as possible
                eventThread.Priority = ThreadPriority.AboveNormal;

                eventThread.Start();
            }
        }

        /// <summary>
        /// This method will add an event to the blocking queue
        /// </summary>
        private void QueueEvent(EventHandlerType eventHandler, object eventArgs)
        {
            // BlockingCollection.Add throws InvalidOperationException once CompleteAdding has been
            // called, so events cannot be queued after the queue is completed.
            eventQueue.Add((eventHandler, eventArgs));

            DeviceAPI.WriteLog(string.Format(StringTable.CachedString258(), eventHandler, eventQueue.Count),
                false, false, false, StringTable.CachedString4(), false);

            // The thread is started after the add, so the first event is already waiting when the
            // thread begins taking.
            StartEventThread();
        }

        /// <summary>
        /// This takes the queued events and calls their event handlers
        /// </summary>
        private void ProcessEventQueue()
        {
            DeviceAPI.WriteLog(StringTable.CachedString259(), false, false, false, StringTable.CachedString4(), false);

            // The loop ends only after CompleteAdding has been called on the queue and every
            // queued item has been taken. Until then the thread keeps polling.
            while (!eventQueue.IsCompleted)
            {
                // The 500 ms timeout lets the loop recheck IsCompleted at least twice a second, so
                // it can end once adding is completed and the queue has drained.
                if (eventQueue.TryTake(out (EventHandlerType eventHandlerType, object eventArgs) item, 500))
                {
                    try
                    {
                        DispatchEvent(item.eventHandlerType, item.eventArgs);
                    }
                    catch (Exception)
                    {
                        // A handler's exception was logged by DispatchEvent; the next event is
                        // still delivered.
                    }
                }
            }

            // Clearing the field lets a later StartEventThread call create a new thread instead of
            // seeing this finished one.
            eventThread = null;

            DeviceAPI.WriteLog(StringTable.CachedString260(), false, false, false, StringTable.CachedString4(), false);
        }

        /// <summary>
        /// Determines if an event is handled based on the state of the device
        /// </summary>
        private bool IsEventAllowed(EventHandlerType eventHandlerType)
        {
            // All events pass while Connected. Assert data also passes while Connecting, so device
            // asserts during the handshake still reach the app. Disconnect also passes while
            // Closed or ReFindDevice, so it can be reported after the state has already moved on.
            if (state_ == State.Connected ||
                (eventHandlerType == EventHandlerType.OnDeviceAssertData && state_ == State.Connecting) ||
                (eventHandlerType == EventHandlerType.OnDisconnect && (state_ == State.Closed || state_ == State.ReFindDevice)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This calls the event handler of the specified event type
        /// </summary>
        private void DispatchEvent(EventHandlerType eventHandlerType,
            object eventArgs)
        {
            // The context is a value passed by ref, so ReportResult and FormatElapsed can read and
            // update the same copy.
            EventContext context = default;
            context.device = this;
            context.name = eventHandlerType.ToString();

            // Only call events when appropriate
            if (!IsEventAllowed(eventHandlerType))
            {
                // A rejected event is logged and discarded, not requeued. It is lost even if the
                // state later allows it.
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString261(),
                    context.name, state_), false, false, false, StringTable.CachedString4(), false);

                return;
            }

            // Timing starts only after the state check, so the elapsed time covers the subscriber
            // check and the handler call.
            context.stopwatch = new Stopwatch();
            context.stopwatch.Start();

            switch (eventHandlerType)
            {
                case EventHandlerType.OnConnect:
                {
                    // ReportResult is told whether anyone subscribed. A false result returns
                    // before the handler call and before the timing log.
                    if (!ReportResult(OnConnect != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        // The args are cast with as. An object of the wrong type reaches the
                        // handler as null instead of throwing here.
                        OnConnect?.Invoke(this, eventArgs as EventArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        // A handler exception is rethrown as a plain Exception whose message
                        // carries the original text; the original is not the InnerException.
                        // ProcessEventQueue catches it and goes on with the next event.
                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnDisconnect:
                {
                    if (!ReportResult(OnDisconnect != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnDisconnect?.Invoke(this, eventArgs as EventArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnStatusData:
                {
                    if (!ReportResult(OnStatusData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnStatusData?.Invoke(this, eventArgs as StatusDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnBallLaunch:
                {
                    if (!ReportResult(OnBallLaunch != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnBallLaunch?.Invoke(this, eventArgs as BallLaunchArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnSpinData:
                {
                    if (!ReportResult(OnSpinData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnSpinData?.Invoke(this, eventArgs as SpinDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnClubData:
                {
                    if (!ReportResult(OnClubData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnClubData?.Invoke(this, eventArgs as ClubDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnPuttBallLaunch:
                {
                    if (!ReportResult(OnPuttBallLaunch != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnPuttBallLaunch?.Invoke(this, eventArgs as PuttBallLaunchArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnPuttBallData:
                {
                    if (!ReportResult(OnPuttBallData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnPuttBallData?.Invoke(this, eventArgs as PuttBallDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnPuttDownSwingData:
                {
                    if (!ReportResult(OnPuttDownSwingData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnPuttDownSwingData?.Invoke(this, eventArgs as PuttDownSwingDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() + x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                case EventHandlerType.OnDeviceAssertData:
                {
                    if (!ReportResult(OnDeviceAssertData != null, ref context))
                    {
                        return;
                    }

                    try
                    {
                        OnDeviceAssertData?.Invoke(this, eventArgs as DeviceAssertDataArgs);
                    }
                    catch (Exception x)
                    {
                        string xMsg = StringTable.CachedString262() + context.name + StringTable.CachedString158() +
                            x;

                        DeviceAPI.WriteLog(xMsg, false, false, false, StringTable.CachedString4(), false);

                        throw new Exception(xMsg);
                    }

                    break;
                }
                // Unlisted event types invoke nothing but still reach the timing log below.
                default:
                    break;
            }

            // This log is written only for events whose handlers actually ran, because the early
            // returns above skip it.
            string xMsg1 = StringTable.CachedString263() + context.name + StringTable.CachedString264() +
                FormatElapsed(ref context) + StringTable.CachedString119() + ToString(false);

            LogCallback(xMsg1);
        }

        /// <summary>
        /// This event occurs when the device has connected
        /// </summary>
        public event EventHandler<EventArgs> OnConnect;

        /// <summary>
        /// This event occurs when the device has been disconnected
        /// </summary>
        public event EventHandler<EventArgs> OnDisconnect;

        /// <summary>
        /// This event occurs when an updated status data arrives
        /// </summary>
        public event EventHandler<StatusDataArgs> OnStatusData;

        /// <summary>
        /// This event occurs when a new ball is launched
        /// </summary>
        public event EventHandler<BallLaunchArgs> OnBallLaunch;

        /// <summary>
        /// This event occurs when new spin data is available from a ball launch
        /// </summary>
        public event EventHandler<SpinDataArgs> OnSpinData;

        /// <summary>
        /// This event occurs when new club data is available from a ball launch
        /// </summary>
        public event EventHandler<ClubDataArgs> OnClubData;

        /// <summary>
        /// This event occurs when a new putt ball is launched
        /// </summary>
        public event EventHandler<PuttBallLaunchArgs> OnPuttBallLaunch;

        /// <summary>
        /// This event occurs when new putt ball data is available from a ball launch
        /// </summary>
        public event EventHandler<PuttBallDataArgs> OnPuttBallData;

        /// <summary>
        /// This event occurs when new putt down swing data is available from a ball launch
        /// </summary>
        public event EventHandler<PuttDownSwingDataArgs> OnPuttDownSwingData;

        /// <summary>
        /// This event occurs when the device has asserted
        /// </summary>
        public event EventHandler<DeviceAssertDataArgs> OnDeviceAssertData;

        #endregion

        #region DeviceInfo

        /// <summary>
        /// The device name such as "GCQUAD" or "LM"
        /// </summary>
        public string Name { get { return Info.Name; } }

        /// <summary>
        /// The serial number of the device
        /// </summary>
        public string Serial { get { return Info.Serial; } }

        /// <summary>
        /// The model of the device such as "GCQUAD", "MEVO" or "MEVO+"
        /// </summary>
        public string Model { get { return Info.Model; } }

        /// <summary>
        /// The model variant of the device
        /// </summary>
        public string ModelVariant { get { return Info.ModelVariant; } }

        /// <summary>
        /// The type of device such as DeviceTypes.LM or DeviceTypes.MEVOPLUS
        /// </summary>
        public DeviceInfo.DeviceTypes DeviceType { get { return Info.DeviceType; } }

        /// <summary>
        /// The date shown on the device such as "10/10/2023"
        /// </summary>
        public string Date { get { return Info.Date; } }

        /// <summary>
        /// The firmware on the device such as "1.03"
        /// </summary>
        public string Firmware { get { return Info.Firmware; } }

        /// <summary>
        /// The long version of firmware on the device
        /// </summary>
        public string FirmwareLong { get { return Info.FirmwareLong; } }

        /// <summary>
        /// The hardware of the device such as "96"
        /// </summary>
        public string Hardware { get { return Info.Hardware; } }

        /// <summary>
        /// The locale of the machine such as "en-US"
        /// </summary>
        public string Locale { get { return Info.Locale; } }

        /// <summary>
        /// The communication method with the device such as ConnectionType.USB or ConnectionType.BT
        /// </summary>
        public ConnectionType ConnectionType { get { return Info.ConnectionType; } }
        #endregion

        #region Properties

        /// <summary>
        /// The object that contains meta data about the device
        /// </summary>
        public DeviceInfo Info { get; private set; } = new DeviceInfo();

        /// <summary>
        /// This object stores the key results of the device key exchange
        /// </summary>
        private DeviceKeyExchange keyExchange;

        /// <summary>
        /// This property will return the latest device key exchange
        /// </summary>
        public DeviceKeyExchange DeviceKeyExchange
        {
            get
            {
                // The key exchange is exposed only when the app key is managed offline. Otherwise
                // the getter returns null even when an exchange was stored.
                if (LicenseAPI.IsOfflineAppKeyManaged(DeviceFetcher.g_appKey))
                {
                    DeviceAPI.WriteLog(StringTable.CachedString265(), false, false, false, StringTable.CachedString4(), false);

                    return keyExchange;
                }
                else
                {
                    DeviceAPI.WriteLog(StringTable.CachedString266(), false, false, false, StringTable.CachedString4(), false);

                    return null;
                }
            }

            private set
            {
                keyExchange = value;
            }
        }

        #endregion

        /// <summary>
        /// The port path or block guid of the device
        /// </summary>
        protected Guid Guid = Guid.NewGuid();

        /// <summary>
        /// This contains the time in milliseconds for calling thread to wait
        /// </summary>
        private readonly int refreshTimeoutMs;

        /// <summary>
        /// The elliptic curve key exchange used to secure the connection
        /// </summary>
        internal EcDiffieHellman KeyExchange = new EcDiffieHellman();

        /// <summary>
        /// The session key received from the device
        /// </summary>
        private byte[] sessionKey;

        /// <summary>
        /// The worker that runs the protocol with the device
        /// </summary>
        private DeviceWorker protocolWorker;

        /// <summary>
        /// The current state of the device
        /// </summary>
        protected State state_;

        /// <summary>
        /// The previous state of the device
        /// </summary>
        protected State prevState_;

        /// <summary>
        /// Lock object for connecting
        /// </summary>
        private readonly object connectLock = new object();

        /// <summary>
        /// Lock object for state changes
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Lock object for the queue
        /// </summary>
        private readonly object queueLock = new object();

        /// <summary>
        /// The time of the last ping in UTC time
        /// </summary>
        private DateTime lastPingTime = DateTime.MinValue;

        /// <summary>
        /// The time of the last altimeter reading in UTC time
        /// </summary>
        private DateTime lastAltimeterTime = DateTime.MinValue;

        private const int BufferSize = 20;
        private const int DefaultTimeoutMs = 10000;
        private const int PollIntervalMs = 200;
        private const int ReadIntervalMs = 200;
        private const int ReconnectDelayMs = 2000;
        private const int MaxAttempts = 30;

        private volatile bool replyReceived = true;
        private volatile bool isTrackModeApplied;
        private volatile bool messageReceived = true;
        private volatile bool isPingValid = true;
        private volatile uint resetResult;
        private volatile bool isRightHanded = true;
        private volatile bool clubModeOn;
        private volatile bool isPuttingMode;
        private volatile bool isSpeedTraining;
        private volatile bool clubModeSet;
        private volatile uint puttingModeResult = 2u;

        /// <summary>
        /// Set when the license check reports the device as blocked
        /// </summary>
        private volatile bool isLicenseBlocked;

        /// <summary>
        /// Set while the thread that pings the device exists
        /// </summary>
        protected internal volatile bool PingThreadExists_;

        private volatile bool isInitialized;
        private volatile bool isClosing;
        private volatile float timeOffset;

        /// <summary>
        /// The number this device was given among the devices created
        /// </summary>
        internal int instanceNumber;

        #region AltimeterData

        /// <summary>
        /// This object contains the last altimeter data from the device
        /// </summary>
        private AltimeterData altimeterData = new AltimeterData();

        /// <summary>
        /// This object contains the last altimeter reading
        /// </summary>
        private AltimeterData altimeterReading;

        #endregion

        #region StatusData

        /// <summary>
        /// This object contains the last status of the device
        /// </summary>
        private StatusData statusData = new StatusData();

        /// <summary>
        /// This object contains the last tracking status of the device
        /// </summary>
        private TrackingStatus trackingStatus = new TrackingStatus();

        #endregion

        #region BallLaunch

        /// <summary>
        /// This object contains the last ball launch event
        /// </summary>
        private volatile BallLaunch lastBallLaunch = new BallLaunch();

        #endregion

        #region HitZoneData

        private HitZoneData hitZoneData;

        private HitZoneData hitZoneInfo;

        #endregion

        #region Hardware

        private SetSleepModeResponseResult sleepModeResponse;

        private SleepMode sleepMode;

        private byte[] pendingBytes = new byte[0];

        /// <summary>
        /// This object stores the last time info data from the device
        /// </summary>
        private DeviceTimeData deviceTime = new DeviceTimeData();

        #endregion

        /// <summary>
        /// This method refreshes the device within the specified timeout
        /// </summary>
        /// <param name="timeoutms">The timeout in milliseconds</param>
        /// <returns>True if the refresh was successful, otherwise false</returns>
        protected abstract bool Refresh(int timeoutms = 5000);

        #region Connection

        /// <summary>
        /// Connects to the device, performs the key exchange and validates the license
        /// of the device, then starts pinging the device
        /// </summary>
        /// <returns>True if the device is connected, otherwise false</returns>
        private bool ConnectProtocol()
        {
            ConnectContext context = new ConnectContext();
            context.device = this;

            // An already connected device returns true without repeating the handshake or starting
            // another worker.
            if (state_ == State.Connected)
            {
                DeviceAPI.WriteLog(StringTable.CachedString267() + ToString(false), false, false, false, StringTable.CachedString4(), false);

                return true;
            }

            // Connecting is allowed only from Connecting or Reconnecting. Any other state returns
            // false without changing anything.
            if (state_ != State.Connecting && state_ != State.Reconnecting)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString268(), state_) + ToString(false),
                    false, false, false, StringTable.CachedString4(), false);

                return false;
            }

            // The state changes before the worker starts, so messages the worker handles are seen
            // in the new state.
            StateTransition(Action.Connect, StringTable.CachedString269());

            DeviceAPI.WriteLog(StringTable.CachedString270() + ToString(true), false, false, false, StringTable.CachedString4(), false);

            // Each connect creates a new worker and replaces the reference to any earlier one.
            protocolWorker = new DeviceWorker(this);
            protocolWorker.Start();

            byte[] payload = null;
            string payloadText = StringTable.CachedString4();
            ConnectResponse response = null;

            context.publicKey = KeyExchange.GetPublicKeyBytes(StringTable.CachedString271());

            // Running on the thread pool keeps the blocking wait from needing the caller's
            // synchronization context.
            ByteArrayResponse keyResponse = Task.Run(() => context.RequestSessionKeyAsync()).GetAwaiter().GetResult();

            // A missing response leaves sessionKey null. The flow continues and passes it as is to
            // EncryptGCQ.
            sessionKey = keyResponse?.GetHostPublicKey();

            if (sessionKey == null)
            {
                DeviceAPI.WriteLog(StringTable.CachedString272(), false, false, false, StringTable.CachedString4(), false);
            }
            else
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString273(), sessionKey.Length),
                    false, false, false, StringTable.CachedString4(), false);
            }

            // ASCII encoding turns any non-ASCII character of the app key into '?'.
            byte[] appKeyBytes = Encoding.ASCII.GetBytes(DeviceFetcher.g_appKey);
            byte[] encryptedKey = KeyExchange.EncryptGCQ(sessionKey, appKeyBytes, 0, -1);
            string licenseToken = string.Empty;
            DeviceTimeData deviceTimeData;

            // With the PLM feature, a licence token is obtained from the licence service and sent;
            // otherwise the encrypted app key is sent directly.
            if (Info.HasFeature(DeviceInfo.DeviceFeature.PlmKeyExchange))
            {
                DeviceAPI.WriteLog(StringTable.CachedString274(), false, false, false, StringTable.CachedString4(), false);

                KeyExchangeReader exchange = ExchangeKeysAsync(encryptedKey).ConfigureAwait(false).GetAwaiter().GetResult();

                // The device key exchange is stored before the licence service call, so it is kept
                // even if that call fails.
                keyExchange = new DeviceKeyExchange(exchange.PublicKey, exchange.SessionKey, exchange.JsonPayload);

                LicenseAPI licenseApi = new LicenseAPI();
                bool exchanged = false;

                try
                {
                    exchanged = licenseApi.DeviceKeyExchange(exchange.PublicKey, exchange.Signature,
                        exchange.JsonPayload, ref licenseToken);
                }
                catch (Exception x)
                {
                    // A licence service exception counts as a failed exchange. Nothing is sent to
                    // the device, so response stays null.
                    exchanged = false;

                    DeviceAPI.WriteLog(StringTable.CachedString275() + x, false, false, false, StringTable.CachedString4(), false);
                }

                if (exchanged)
                {
                    DeviceAPI.WriteLog(string.Format(StringTable.CachedString276(), licenseToken.Length),
                        false, false, false, StringTable.CachedString4(), false);

                    response = SendLicenseTokenAsync(encryptedKey, licenseToken).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                else
                {
                    DeviceAPI.WriteLog(StringTable.CachedString277() + licenseToken, false, false, false, StringTable.CachedString4(), false);
                }
            }
            else
            {
                response = SendAppKeyAsync(encryptedKey).ConfigureAwait(false).GetAwaiter().GetResult();
            }

            if (response == null)
            {
                DeviceAPI.WriteLog(StringTable.CachedString278(), false, false, false, StringTable.CachedString4(), false);
            }
            else
            {
                payload = response.GetSignature();
                payloadText = Encoding.UTF8.GetString(payload);
            }

            // With no payload, the connection fails with an exception unless the app key is
            // managed offline. In that case it continues to the handshake without validation.
            if (payload == null || payload.Length == 0)
            {
                if (!LicenseAPI.IsOfflineAppKeyManaged(DeviceFetcher.g_appKey))
                {
                    CloseProtocol();

                    DeviceAPI.WriteLog(StringTable.CachedString279(), false, false, false, StringTable.CachedString4(), false);

                    throw new Exception(StringTable.CachedString280());
                }
            }
            else if (payloadText.Contains(StringTable.CachedString281()))
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString282(), this), false, false, false, StringTable.CachedString4(), false);

                isLicenseBlocked = true;
            }
            else
            {
                string validationText = StringTable.CachedString4();
                byte[] validation;
                LicenseAPI licenseApi = new LicenseAPI();

                if (Info.HasFeature(DeviceInfo.DeviceFeature.PlmKeyExchange))
                {
                    string payloadBase64 = Convert.ToBase64String(payload);
                    validationText = licenseApi.PlmValidateDevice(payloadBase64, licenseToken);
                    // The validation text is Base64 decoded before the failure markers are
                    // checked, so text that is not Base64 throws FormatException here instead.
                    validation = Convert.FromBase64String(validationText);

                    if (validationText.Contains(StringTable.CachedString283()) ||
                        validationText.Contains(StringTable.CachedString73()) ||
                        validationText.Contains(StringTable.CachedString284()))
                    {
                        DeviceAPI.WriteLog(StringTable.CachedString285() + validationText, false, false, false, StringTable.CachedString4(), false);

                        CloseProtocol();

                        throw new Exception(validationText);
                    }
                }
                else
                {
                    validation = licenseApi.ValidateDevice(payload, DeviceFetcher.g_appKey, Info.Name);
                    validationText = Encoding.ASCII.GetString(validation);

                    if (validationText.Contains(StringTable.CachedString283()) ||
                        validationText.Contains(StringTable.CachedString73()) ||
                        validationText.Contains(StringTable.CachedString71()) ||
                        validationText.Contains(StringTable.CachedString284()))
                    {
                        DeviceAPI.WriteLog(StringTable.CachedString286() + validationText, false, false, false, StringTable.CachedString4(), false);

                        CloseProtocol();

                        throw new Exception(validationText);
                    }
                }

                // An empty validation result is not applied, and the connection continues.
                if (validation.Length != 0)
                {
                    ApplyValidation(validation);
                }
            }

            try
            {
                // The handshake runs inside the try, so its failure also closes the protocol.
                CompleteHandshakeAsync(encryptedKey).GetAwaiter().GetResult();

                StatusData status = GetStatusAsync(true).ConfigureAwait(false).GetAwaiter().GetResult();

                DeviceAPI.WriteLog(string.Format(StringTable.CachedString287(), status), false, false, false, StringTable.CachedString4(), false);

                GetHitZoneDataAsync(false, false).ConfigureAwait(false).GetAwaiter().GetResult();

                // Connected is set before the remaining queries and before OnConnect is queued,
                // because IsEventAllowed drops OnConnect and status events in any other state.
                StateTransition(Action.Connected, StringTable.CachedString288());

                GetDeviceInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                GetVersionAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                // This call is not awaited, so connecting does not wait for it and its failures
                // are not caught here.
                GetSubscriptionInfoAsync();

                QueueEvent(EventHandlerType.OnConnect, new EventArgs());
                QueueEvent(EventHandlerType.OnStatusData, new StatusDataArgs(statusData));
            }
            catch (Exception x)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString289(), x), false, false, false, StringTable.CachedString4(), false);

                // Any failure in these steps closes the protocol and returns false. The error
                // also leaves Connected, so a later Connect runs the whole handshake again.
                StateTransition(Action.Error, "Error: Connect failed");
                CloseProtocol();

                return false;
            }

            // A ping thread is started only when none exists. It is a foreground thread by
            // default, so it keeps the process alive while it runs.
            if (!PingThreadExists_)
            {
                new Thread(RunPingLoop)
                {
                    Name = string.Format(StringTable.CachedString290(), DeviceType, Serial, ConnectionType)
                }.Start();
            }

            // The device time is read only after a successful connection and is used only for the
            // final log.
            deviceTimeData = GetDeviceTimeAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            DeviceAPI.WriteLog(string.Format(StringTable.CachedString291(), ToString(true), deviceTimeData),
                false, false, true, StringTable.CachedString4(), false);

            return true;
        }

        #endregion
    }
}
