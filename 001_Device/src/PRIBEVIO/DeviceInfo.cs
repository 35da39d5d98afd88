using System;
using System.Collections.Generic;
using System.Net;
using HidSharp;
using Newtonsoft.Json;

namespace PRIBEVIO
{
    /// <summary>
    /// Describes one device: what it reports about itself, what it supports, and how it is reached.
    /// Two infos are equal when they name the same device over the same kind of connection; the
    /// handles and endpoints do not take part, so a device found again compares equal.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Json.NET writes enums as numbers by default, so inserting or reordering members changes
        /// the meaning of saved data.
        /// </summary>
        public enum DeviceTypes
        {
            Unknown,
            GC2,
            GC3,
            LaunchPro,
            GC3S,
            LPi,
            Falcon,
            GCQuad,
            GCQuadRE,
            QuadMAX,
            GCHawk
        }

        /// <summary>
        /// Feature bits; a device supports a feature when its bit is set in Features.
        /// </summary>
        [Flags]
        public enum DeviceFeature : uint
        {
            /// <summary>
            /// HasFeature(None) is always true. A combination of bits needs all of them to be set.
            /// </summary>
            None = 0,
            Handedness = 1 << 0,
            StatusHandedness = 1 << 1,
            ExtendedFirmware = 1 << 2,
            DeviceTime = 1 << 3,
            TRACKING_MODE = 1 << 4,
            GET_SUBSCRIPTION = 1 << 5,
            PlmKeyExchange = 1 << 6,
            MirroredZones = 1 << 7,
            ReversedZoneOrder = 1 << 8
        }

        /// <summary>
        /// The host alive message carries this as one byte at offset 63.
        /// </summary>
        public enum SystemStates : byte
        {
            SystemReady,
            SystemBooting
        }

        public string Name { get; set; } = string.Empty;
        public string Serial { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string ModelVariant { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string Hardware { get; set; } = string.Empty;
        public string Firmware { get; set; } = string.Empty;
        public string FirmwareLong { get; set; } = string.Empty;
        public string Locale { get; set; } = string.Empty;
        public DeviceTypes DeviceType { get; set; }
        public ConnectionType ConnectionType { get; set; } = ConnectionType.ConnectionUndefined;
        public SystemStates SystemState { get; set; }
        public DeviceFeature Features { get; set; }
        public PRIBEVIO.Messaging.VersionData CurrentVersion { get; set; }

        /// <summary>
        /// Handles and endpoints are not serialized. After deserializing they are null, and only
        /// the string forms remain.
        /// </summary>
        [JsonIgnore]
        public HidDevice UsbHidDevice { get; set; }
        [JsonIgnore]
        public HidStream UsbHidStream { get; set; }
        [JsonIgnore]
        public IPEndPoint TCPDeviceIPEndPoint { get; set; }
        [JsonIgnore]
        public IPEndPoint TCPLocalIPEndPoint { get; set; }
        public string TCPDeviceIPString { get; set; }
        public string TCPDeviceIPApipaString { get; set; }
        public string TCPLocalIPString { get; set; }
        /// <summary>
        /// The host alive message stores the port count in one byte and each port in two bytes.
        /// </summary>
        public List<int> TCPListPorts { get; set; } = new List<int>();

        public bool HasFeature(DeviceFeature feature)
        {
            return (Features & feature) == feature;
        }

        public override bool Equals(object obj)
        {
            // A null or non-DeviceInfo obj gives false. Strings compare case-sensitively.
            return obj is DeviceInfo other && Name == other.Name && Serial == other.Serial && Model == other.Model &&
                ModelVariant == other.ModelVariant && DeviceType == other.DeviceType && ConnectionType == other.ConnectionType;
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals, so equal infos hash alike. Keep the two methods in
            // step.
            return HashCode.Combine(Name, Serial, Model, ModelVariant, DeviceType, ConnectionType);
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool Concise)
        {
            // The concise form is type, model, serial and connection only.
            string text = string.Format("{0} {1} {2} {3}", DeviceType, Model, Serial, ConnectionType);
            if (Concise)
            {
                return text;
            }
            return text + string.Format(" name {0} variant {1} date {2} hardware {3} firmware {4} state {5} features {6} address {7}",
                Name, ModelVariant, Date, Hardware, FirmwareLong, SystemState, Features, TCPDeviceIPString);
        }
    }
}
