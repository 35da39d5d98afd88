using System;
using PRIBEVIO.Messaging;

namespace App.Messaging
{
	/// <summary>
	/// Carries the 16-byte value for the device signature handshake in the payload.
	/// </summary>
	internal class DeviceSignatureDhMessage : Message
	{
		// boilerplate
		public const Messages MessageType = Messages.GetDeviceSignatureDHMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public DeviceSignatureDhMessage()
			: this( null )
		{
			// Reserves a 16-byte payload to hold the value set by SetSignature.
			Initialize( MessageType, 16 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public DeviceSignatureDhMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

		public void SetSignature( byte[] clientKey)
		{
			// Copies exactly 16 bytes into the payload, which starts at offset 6 of the buffer;
			// clientKey must hold at least 16 bytes or BlockCopy throws, and any bytes past the
			// sixteenth are ignored.
			Buffer.BlockCopy( clientKey, 0, _buffer, 6, 16 );
		}
		
		public byte[] GetSignature()
		{
			byte[] dhInfo = new byte[ 16 ];
			// Reads the same 16 bytes at offset 6 that SetSignature writes, returning a fresh
			// array so callers cannot alter the message buffer through it.
			Buffer.BlockCopy( _buffer, 6, dhInfo, 0, 16 );

			return dhInfo;
		}
		
	}
	
	internal class DeviceTimeMessage : Message
	{
		// boilerplate
		public const Messages MessageType = Messages.GetDeviceTimeMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public DeviceTimeMessage()
			: this( null )
		{
			// Zero-length payload, since this request carries only its message type.
			Initialize( MessageType, 0 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public DeviceTimeMessage( byte[] buf )
			: base( buf, 0 )
		{
		}
	}

	internal class HandednessMessage : Message
	{
		public const Messages MessageType = Messages.SetHandednessMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public HandednessMessage()
			: this( null )
		{
			// A single payload byte holds the handedness flag read by RightHanded.
			Initialize( MessageType, 1 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public HandednessMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

		public bool RightHanded
		{
			// The wire encoding is inverted against the property name: 0 means right-handed and
			// any other byte reads as left-handed.
			get { return _buffer[6] == 0; }
			// Writes 0 for right-handed and 1 for left-handed, so a true value round-trips as byte
			// 0.
			set { _buffer[6] = (byte)(value ? 0 : 1); }
		}
	}
	
	internal class UnlockDeviceDhMessage : Message
	{
		// boilerplate
		public const Messages MessageType = Messages.UnlockDeviceDHMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public UnlockDeviceDhMessage()
			: this( null )
		{
			Initialize( MessageType, 16 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public UnlockDeviceDhMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

		public void SetPayload( byte[] clientKey)
		{
			// Same layout as the signature message: 16 bytes at offset 6, and clientKey must have
			// at least 16 bytes.
			Buffer.BlockCopy( clientKey, 0, _buffer, 6, 16 );
		}
	}

	internal class DeviceKeyExchangeMessage : Message
	{

		public const Messages MessageType = Messages.GetDeviceKeyExchangeMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public DeviceKeyExchangeMessage()
			: this( null )
		{
			Initialize( MessageType, 0 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public DeviceKeyExchangeMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

	}
	
	internal class SleepModeMessage : Message
	{
		public const Messages MessageType = Messages.GetSleepModeMessage;

		public SleepModeMessage()
			:this( null)
		{
			Initialize( MessageType, 0);
		}

		public SleepModeMessage (byte[] buf)
			:base(buf, 0)
		{}
	}
	
	internal class TrackModeMessage : Message
	{
		public const Messages MessageType = Messages.GetTrackModeMessage;

		public TrackModeMessage( )
			: this( null )
		{
			Initialize( MessageType, 0 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public TrackModeMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

	}

	internal class SubscriptionInfoMessage : Message
	{
		public const Messages MessageType = Messages.GetSubscriptionInfoMessage;

		/// <summary>
		/// Default constructor. Initializes a message buffer.
		/// </summary>
		public SubscriptionInfoMessage( )
			: this( null )
		{
			Initialize( MessageType, 0 );
		}

		/// <summary>
		/// Parameterized constructor. Used when the message is received.
		/// </summary>
		public SubscriptionInfoMessage( byte[] buf )
			: base( buf, 0 )
		{
		}

	}
}
