/*
 * Event-argument classes for device notifications, each wrapping one data object in a Data
 * property. The constructors assign through that property, whose setter is internal, so code
 * outside the assembly can read Data but not replace it. DisconnectData carries a single Reconnect
 * flag under the same rule.
 */
using System;

namespace PRIBEVIO
{
	#region 【イベント引数】

	/// <summary>
	/// Stores the BallLaunch reference it is given; a null is kept as is, since there is no check.
	/// </summary>
	public class BallLaunchArgs : EventArgs
	{
		private BallLaunch data;

		public BallLaunchArgs(BallLaunch data)
		{
			this.Data = data;
		}

		public BallLaunch Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class PuttBallLaunchArgs : EventArgs
	{
		private PuttBallLaunch data;

		public PuttBallLaunchArgs(PuttBallLaunch data)
		{
			this.Data = data;
		}

		public PuttBallLaunch Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class PuttBallDataArgs : EventArgs
	{
		private PuttBallData data;

		public PuttBallDataArgs(PuttBallData data)
		{
			this.Data = data;
		}

		public PuttBallData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class SpinDataArgs : EventArgs
	{
		private SpinData data;

		public SpinDataArgs(SpinData data)
		{
			this.Data = data;
		}

		public SpinData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class ClubDataArgs : EventArgs
	{
		private ClubData data;

		public ClubDataArgs(ClubData data)
		{
			this.Data = data;
		}

		public ClubData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class PuttDownSwingDataArgs : EventArgs
	{
		private PuttDownSwingData data;

		public PuttDownSwingDataArgs(PuttDownSwingData data)
		{
			this.Data = data;
		}

		public PuttDownSwingData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	public class StatusDataArgs : EventArgs
	{
		private StatusData data;

		public StatusDataArgs(StatusData data)
		{
			this.Data = data;
		}

		public StatusData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

	/// <summary>
	/// Same pattern as the classes above, wrapping a DeviceAssertData.
	/// </summary>
	public class DeviceAssertDataArgs : EventArgs
	{
		private DeviceAssertData data;

		public DeviceAssertDataArgs(DeviceAssertData data)
		{
			this.Data = data;
		}

		public DeviceAssertData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}

    /// <summary>
    /// Reconnect stays false until code inside the assembly sets it.
    /// </summary>
    public class DisconnectData
    {
	    public bool Reconnect { get; internal set; }
    }
	
	/// <summary>
	/// Wraps the DisconnectData declared just above, and Data is replaceable only within the
	/// assembly.
	/// </summary>
	public class DisconnectDataArgs : EventArgs
	{
		private DisconnectData data;
		public DisconnectDataArgs(DisconnectData data)
		{
			this.Data = data;
		}
		
		public DisconnectData Data
		{
			get { return data; }
			internal set { this.data = value; }
		}
	}
	#endregion
}
