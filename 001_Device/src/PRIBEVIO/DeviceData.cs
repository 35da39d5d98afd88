using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PRIBEVIO
{
    public class AltimeterData
    {
        public float AltitudeFt { get; set; }
        public float PressureMbar { get; set; }
        public float TemperatureDegC { get; set; }
        public uint BarometerEnabled { get; set; }
        public bool BarometerRawData { get; set; }
    }

    /// <summary>
    /// The device clock: milliseconds since the device was powered on.
    /// </summary>
    public class DeviceTimeData
    {
        public uint MillisecondsSinceBoot { get; set; }
    }

    /// <summary>
    /// An assert raised on the device: its code and the text the device sent with it.
    /// </summary>
    public class DeviceAssertData
    {
        public uint Code { get; set; }
        public string Text { get; set; } = string.Empty;
    }

    public class TrackingStatus
    {
        public TrackingMode CurrentTrackingMode { get; set; }
        public List<TrackingMode> SupportedTrackingModes { get; set; } = new List<TrackingMode>();
        public List<TrackingMode> EnabledTrackingModes { get; set; } = new List<TrackingMode>();
        public List<TrialStatus> TrialStatuses { get; set; } = new List<TrialStatus>();
    }

    /// <summary>
    /// The trials left for a tracking mode.
    /// </summary>
    public class TrialStatus
    {
        public TrialStatus(TrackingMode mode, ushort trials)
        {
            Mode = mode;
            Trials = trials;
        }

        public TrackingMode Mode { get; }
        public ushort Trials { get; }
    }

    /// <summary>
    /// The subscription the device reports as JSON: one subscription and a list of trials. A null
    /// JSON object gives no subscription and no trials.
    /// </summary>
    public class SubscriptionInfo : ISubscriptionDetailsProvider
    {
        public class SubscriptionDetails
        {
            public string Name { get; set; }
            public string Status { get; set; }
            public string ExpirationDate { get; set; }
        }

        public SubscriptionInfo(JObject json)
        {
            Subscription = json?["subscription"]?.ToObject<SubscriptionDetails>();
            SubscriptionTrials = json?["trials"]?.ToObject<List<SubscriptionDetails>>() ?? new List<SubscriptionDetails>();
        }

        public SubscriptionDetails Subscription { get; }
        public List<SubscriptionDetails> SubscriptionTrials { get; }

        public override string ToString()
        {
            return string.Format("subscription {0} {1} {2}, {3} trials", Subscription?.Name, Subscription?.Status, Subscription?.ExpirationDate, SubscriptionTrials.Count);
        }
    }

    /// <summary>
    /// A host request received by the device side: its type and the data it carried.
    /// </summary>
    public class ObjectArgs : EventArgs
    {
        public ObjectArgs(RequestType type, object data)
        {
            Type = type;
            Data = data;
        }

        public RequestType Type { get; }
        public object Data { get; }
    }
}
