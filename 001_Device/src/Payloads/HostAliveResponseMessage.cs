using System.Collections.Generic;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    /// <summary>
    /// A device's answer to the host alive query. The payload holds the same fixed-width strings
    /// as the device info message (Name 6/20, Serial 26/8, Model 34/8, Date 42/9, Hardware 51/4),
    /// then ModelVariant (55/8), the system state (63), the connection type (64), the feature bits
    /// (65, 4 bytes), the number of TCP ports (69) and the ports, 2 bytes each, from 70.
    /// </summary>
    internal class HostAliveResponseMessage : Message
    {
        public const Messages MessageId = Messages.DeviceAliveMessage;

        public HostAliveResponseMessage() : this(null)
        {
            // A 64-byte payload after the 6-byte header makes 70 bytes, offsets 0 to 69. That
            // covers every fixed field through the port count at 69, with no ports.
            Initialize(Messages.DeviceAliveMessage, 64u);
        }

        public HostAliveResponseMessage(byte[] data) : base(data, 0)
        {
        }

        public void WriteDeviceInfo(DeviceInfo info)
        {
            // Each port adds two bytes. With 3 ports the payload is 70 bytes, and the ports sit at
            // 70, 72 and 74.
            Initialize(Messages.DeviceAliveMessage, 64u + 2u * (uint)info.TCPListPorts.Count);
            SetString(info.Name, _buffer, 6, 20);
            SetString(info.Serial, _buffer, 26, 8);
            SetString(info.Model, _buffer, 34, 8);
            SetString(info.Date, _buffer, 42, 9);
            SetString(info.Hardware, _buffer, 51, 4);
            SetString(info.ModelVariant, _buffer, 55, 8);
            _buffer[63] = (byte)info.SystemState;
            _buffer[64] = (byte)info.ConnectionType;
            SetField((uint)info.Features, 65);
            // The count is stored in one byte.
            _buffer[69] = (byte)info.TCPListPorts.Count;
            for (int i = 0; i < info.TCPListPorts.Count; i++)
            {
                // Only ports 0 to 65535 survive the cast to ushort.
                SetField((ushort)info.TCPListPorts[i], 70 + 2 * i);
            }
        }

        public DeviceInfo ReadDeviceInfo()
        {
            DeviceInfo info = new DeviceInfo();
            info.Name = ByteArrayToString(_buffer, 6, 20, trimNulls: true, trimPadding: false);
            info.Serial = ByteArrayToString(_buffer, 26, 8, trimNulls: true, trimPadding: false);
            info.Model = ByteArrayToString(_buffer, 34, 8, trimNulls: true, trimPadding: false);
            info.Date = ByteArrayToString(_buffer, 42, 9, trimNulls: true, trimPadding: false);
            info.Hardware = ByteArrayToString(_buffer, 51, 4, trimNulls: true, trimPadding: false);
            info.ModelVariant = ByteArrayToString(_buffer, 55, 8, trimNulls: true, trimPadding: false);
            // DeviceType is not on the wire; it is derived from Model.
            info.DeviceType = info.Model.ParseDeviceType();
            info.SystemState = (DeviceInfo.SystemStates)ToByte(63);
            info.ConnectionType = (ConnectionType)ToByte(64);
            info.Features = (DeviceInfo.DeviceFeature)ToUInt32(65);
            info.TCPListPorts = new List<int>();
            for (int i = 0; i < ToByte(69); i++)
            {
                info.TCPListPorts.Add(ToUInt16(70 + 2 * i));
            }
            return info;
        }
    }
}
