using System;
using System.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace App.Messaging
{
	/// <summary>
	/// Carries a device assert: a 4-byte code at offset 6, then the assert text to the end.
	/// </summary>
	internal class TrackModeReader : Message
	{
		public const Messages MessageType = Messages.DeviceAssertMessage;

		public TrackModeReader()
			: this( null )
		{
			Initialize( MessageType, 4 );
		}

		public TrackModeReader( byte[] buf )
			: base( buf, 0 )
		{
		}

		public DeviceAssertData GetData()
		{
			DeviceAssertData data = new DeviceAssertData();
			data.Code = ToUInt32( 6 );
			data.Text = ByteArrayToString( _buffer, 10, _buffer.Length - 10, trimNulls: true, trimPadding: false );
			return data;
		}

		public void SetData( DeviceAssertData data )
		{
			byte[] text = Encoding.UTF8.GetBytes( data.Text ?? string.Empty );
			Initialize( MessageType, 4 + (uint)text.Length );
			SetField( data.Code, 6 );
			Buffer.BlockCopy( text, 0, _buffer, 10, text.Length );
		}
	}

	/// <summary>
	/// The answer to a set handedness request: one result byte, Success when the device took it.
	/// </summary>
	internal class HandednessPayload : Message
	{
		public const Messages MessageType = Messages.SetHandednessResponse;

		public HandednessPayload()
			: this( null )
		{
			Initialize( MessageType, 1 );
		}

		public HandednessPayload( byte[] buf )
			: base( buf, 0 )
		{
		}

		public bool GetData()
		{
			return (Response)ToByte( 6 ) == Response.Success;
		}

		public void SetData( bool success )
		{
			_buffer[6] = (byte)( success ? Response.Success : Response.Fail );
		}
	}

	/// <summary>
	/// A club mode change: the club mode byte at offset 6 and, when the payload has 2 bytes, the
	/// speed training byte at offset 7.
	/// </summary>
	internal class ClubModeReader : Message
	{
		public const Messages MessageType = Messages.ClubModeChangedMessage;

		public ClubModeReader( byte[] buf )
			: base( buf, 0 )
		{
		}

		public bool IsClubMode()
		{
			return ToByte( 6 ) != 0;
		}

		public bool IsSpeedTraining()
		{
			return SizeFromHeader() >= 2 && ToByte( 7 ) != 0;
		}
	}

	/// <summary>
	/// The answer to the handshake unlock request; same layout as the unlock response.
	/// </summary>
	internal class RawDataResponse : Payloads.RawResponse
	{
		public const Messages MessageType = Messages.UnlockDeviceDHResponse;

		public RawDataResponse()
			: this( null )
		{
			Initialize( MessageType, 6 );
		}

		public RawDataResponse( byte[] buf )
			: base( buf )
		{
		}
	}

	/// <summary>
	/// The subscription information as UTF-8 JSON text filling the payload.
	/// </summary>
	internal class SubscriptionReader : Message
	{
		public const Messages MessageType = Messages.GetSubscriptionInfoResponse;

		public SubscriptionReader()
			: this( null )
		{
			Initialize( MessageType, 0 );
		}

		public SubscriptionReader( byte[] buf )
			: base( buf, 0 )
		{
		}

		public string GetData()
		{
			return ByteArrayToString( _buffer, 6, (int)SizeFromHeader(), trimNulls: true, trimPadding: false );
		}

		public void SetData( string json )
		{
			byte[] text = Encoding.UTF8.GetBytes( json );
			Initialize( MessageType, (uint)text.Length );
			Buffer.BlockCopy( text, 0, _buffer, 6, text.Length );
		}
	}

	/// <summary>
	/// The device time: milliseconds since power on, 4 bytes at offset 6.
	/// </summary>
	internal class DeviceTimeReader : Message
	{
		public const Messages MessageType = Messages.GetDeviceTimeResponse;

		public DeviceTimeReader()
			: this( null )
		{
			Initialize( MessageType, 4 );
		}

		public DeviceTimeReader( byte[] buf )
			: base( buf, 0 )
		{
		}

		public DeviceTimeData GetData()
		{
			DeviceTimeData data = new DeviceTimeData();
			data.MillisecondsSinceBoot = ToUInt32( 6 );
			return data;
		}

		public void SetData( DeviceTimeData data )
		{
			SetField( data.MillisecondsSinceBoot, 6 );
		}
	}

	/// <summary>
	/// Network settings for the device: interface byte at 6, enabled byte at 7, the access point
	/// name in 32 bytes from 8, the password in 64 bytes from 40 and the auto connect byte at 104.
	/// </summary>
	internal class NetworkInfoMessage : Message
	{
		public const Messages MessageType = Messages.SetNetworkInfoMessage;

		public NetworkInfoMessage()
			: this( null )
		{
			Initialize( MessageType, 99 );
		}

		public NetworkInfoMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

		public void SetInterface( PRIBEVIO.Device.NetworkInterface networkInterface )
		{
			_buffer[6] = (byte)networkInterface;
		}

		public void SetEnabled( bool enabled )
		{
			_buffer[7] = (byte)( enabled ? 1 : 0 );
		}

		public void SetAccessPoint( string ssid )
		{
			SetString( ssid, _buffer, 8, 32 );
		}

		public void SetPassword( string password )
		{
			SetString( password, _buffer, 40, 64 );
		}

		public void SetAutoConnect( bool autoConnect )
		{
			_buffer[104] = (byte)( autoConnect ? 1 : 0 );
		}
	}
}
