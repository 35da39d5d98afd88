using PRIBEVIO.Messaging;

namespace Signatures
{
	/// <summary>
	/// The device's answer to the signature handshake request; the host only waits for it.
	/// </summary>
	internal class DeviceSignatureDHReader : Message
	{
		public const Messages MessageType = Messages.GetDeviceSignatureDHResponse;

		public DeviceSignatureDHReader()
			: this( null )
		{
			Initialize( MessageType, 0 );
		}

		public DeviceSignatureDHReader( byte[] buf )
			: base( buf, 0 )
		{
		}
	}
}
