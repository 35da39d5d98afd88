using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PRIBEVIO.Messaging;
using App.Messaging;
using App.Text;
using Payloads;

namespace PRIBEVIO
{
	/// <summary>
	/// The abstract base class for a GC2 or GCHawk device.
	/// </summary>
	public abstract partial class Device : IComparable
	{
		/// <summary>
		/// Obtains device information from the device and copies it into this device's info.
		/// </summary>
		/// <returns>The device information read from the device.</returns>
		public async Task<DeviceInfo> GetDeviceInfoAsync()
		{
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString874(), false, false, false, StringTable.CachedString4(), false);
			var Query = await this.EnqueueMessageWithTimeoutAndRetry<DeviceInfoMessage>(new InfoRequest(), Messages.GetDeviceInfoResponse).ConfigureAwait(false);

			var infoOther = Query.ReadDeviceInfo();
			// Fields are copied one by one into the existing Info instead of replacing it, so code
			// already holding Info sees the new values.
			Info.Name = infoOther.Name;
			Info.Serial = infoOther.Serial;
			Info.Model = infoOther.Model;
			Info.Date = infoOther.Date;
			Info.Hardware = infoOther.Hardware;
			Info.ModelVariant = infoOther.ModelVariant;
			Info.DeviceType = infoOther.DeviceType;

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString875(), false, false, false, StringTable.CachedString4(), false);

			return infoOther;
		}


		/// <summary>
		/// Gets hotspot and zone data from the device as a whole.
		/// </summary>
		/// <returns>The hit zone data.</returns>
		public async Task<HitZoneData> GetHitZoneDataAsync(bool client_configured = false, bool config = false)
		{
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString876(), isRightHanded, client_configured, config, ToString(false)), false, false, false, StringTable.CachedString4(), false);

			// The shared copy hitZoneData is filled once and never handed out; every caller gets a
			// clone below, so the model-specific swaps and mirroring further down never touch the
			// cache.
			HitZoneData tempData = hitZoneData;
			if (tempData == null)
			{
				// A pending hitZoneInfo is consumed once and cleared, so the device is queried
				// only when neither a cached copy nor a pending one exists.
				if (hitZoneInfo != null)
				{
					tempData = hitZoneInfo; hitZoneInfo = null;

					if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString877(), tempData), false, false, false, StringTable.CachedString4(), false);
				}
				else
				{
					var query = await GetHitZoneResponseAsync().ConfigureAwait(false);
					tempData = query.GetHitZone();

					if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString878(), tempData), false, false, false, StringTable.CachedString4(), false);
				}

				// A null result is not cached, so the next call asks the device again.
				if (tempData == null)
				{
					DeviceAPI.WriteLog(StringTable.GetString879() + ToString(false), false, false, false, StringTable.CachedString4(), false);

					return null;
				}

				// Devices with mirrored zones are flipped on X once before caching, so the cached
				// copy is already mirrored; right-handed devices keep the layout as read.
				if (Info.HasFeature(DeviceInfo.DeviceFeature.MirroredZones) && !isRightHanded)
				{
					MirrorX(tempData);

					if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString880(), DeviceType, tempData), false, false, false, StringTable.CachedString4(), false);
				}

				// The cache is set only after the optional mirroring, so later calls reuse the
				// adjusted layout without flipping it a second time.
				hitZoneData = tempData;
			}

			// Later steps change the returned copy only; without the clone, each call would apply
			// its swaps and mirroring again to the cached data.
			tempData = tempData.Clone(); // we make a copy to return back

			// Clients order the zone corners differently per model: Quad models swap ball-only
			// points 2 and 3 and ball-and-club points 3 and 4, while Hawk and Falcon swap 2 and 3
			// in both. Other device types are returned unchanged.
			if (client_configured) // if it has been configured by clients
			{
				switch (DeviceType)
				{
					case DeviceInfo.DeviceTypes.GCQuad:
					case DeviceInfo.DeviceTypes.GCQuadRE:
					case DeviceInfo.DeviceTypes.QuadMAX:
						SwapPixels(tempData.BallOnlyZonePoints, 2, 3);
						SwapPixels(tempData.BallAndClubZonePoints, 3, 4);

						if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString881(), tempData), false, false, false, StringTable.CachedString4(), false);

						break;
					case DeviceInfo.DeviceTypes.GCHawk:
					case DeviceInfo.DeviceTypes.Falcon:
						SwapPixels(tempData.BallOnlyZonePoints, 2, 3);
						SwapPixels(tempData.BallAndClubZonePoints, 2, 3);

						if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString882(), tempData), false, false, false, StringTable.CachedString4(), false);

						break;
				}
			}

			// With config set, left-handed devices are mirrored on X once more on the copy; for
			// mirrored-zone models this undoes the flip applied before caching.
			if (config)
			{
				if (isRightHanded)
				{
					if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString883(), tempData), false, false, false, StringTable.CachedString4(), false);
				}
				else
				{
					MirrorX(tempData);

					if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString884(), tempData), false, false, false, StringTable.CachedString4(), false);
				}
			}
			else if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString885(), (isRightHanded ? StringTable.CachedString4() : StringTable.GetString886()), tempData), false, false, false, StringTable.CachedString4(), false);

			return tempData;
		}

		/// <summary>
		/// Requests the hit zone data from the device.
		/// </summary>
		/// <returns>The device's hit zone response.</returns>
		private async Task<HitZoneReader> GetHitZoneResponseAsync()
		{
			var request = new HitZoneRequest();
			return await this.EnqueueMessageWithTimeoutAndRetry<HitZoneReader>(request, Messages.GetHitZoneResponse).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends an unlock payload to the device.
		/// </summary>
		/// <param name="payload">The payload to send.</param>
		/// <returns>The device's raw response.</returns>
		internal async Task<RawDataResponse> UnlockDeviceAsync(byte[] payload)
		{
			var message = new UnlockDeviceDhMessage();
			message.SetPayload(payload);
			return await this.EnqueueMessageWithTimeoutAndRetry<RawDataResponse>(message, Messages.UnlockDeviceDHResponse).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends a byte array request to the device.
		/// </summary>
		/// <param name="payload">The payload to send.</param>
		/// <returns>The device's byte array response.</returns>
		private async Task<ByteArrayResponse> SendByteArrayAsync(byte[] payload)
		{
			var request = new ByteArrayRequest();
			request.SetHostPublicKeyPayload(payload);
			return await this.EnqueueMessageWithTimeoutAndRetry<ByteArrayResponse>(request, Messages.HostPublicKeyResponse).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends a byte array to the device and returns the bytes it answers with.
		/// </summary>
		/// <param name="payload">The payload to send.</param>
		/// <returns>The bytes returned by the device.</returns>
		internal async Task<byte[]> ReadByteArrayAsync(byte[] payload)
		{
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString887(), false, false, false, StringTable.CachedString4(), false);

			byte[] result = (await SendByteArrayAsync(payload).ConfigureAwait(false)).Data();

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString888(), false, false, false, StringTable.CachedString4(), false);

			return result;
		}

		/// <summary>
		/// Gets whether putting mode is on.
		/// </summary>
		/// <returns>True when putting mode is on.</returns>
		public async Task<bool> GetPuttingModeAsync()
		{
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString892(), false, false, false, StringTable.CachedString4(), false);

			bool puttingMode = (await this.EnqueueMessageWithTimeoutAndRetry<bool>(new ByteRequest(), Messages.GetPuttingModeResponse).ConfigureAwait(false));

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString893(), false, false, false, StringTable.CachedString4(), false);

			return puttingMode;
		}

		/// <summary>
		/// Gets altimeter data from the device.
		/// </summary>
		/// <returns>The current altimeter data.</returns>
		public async Task<AltimeterData> GetAltimeterAsync()
		{
			// Within the cache window the last reading is returned without a device query; it may
			// still be null if no reading has been stored yet.
			if (IsCacheValid(StringTable.GetString889())) return altimeterReading;
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString890(), false, false, false, StringTable.CachedString4(), false);

			var query = await this.EnqueueMessageWithTimeoutAndRetry<AltimeterMessage>(new AltimeterRequest(), Messages.GetAltimeterResponse).ConfigureAwait(false);

			altimeterReading = query.ReadAltimeterData();
			// The cache timestamp is taken after the reply is stored, so a failed query leaves
			// both the old reading and its age unchanged.
			lastAltimeterTime = DateTime.Now;

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString891(), false, false, false, StringTable.CachedString4(), false);

			return altimeterReading;
		}

		/// <summary>
		/// Determines if the gyroscope calibration is currently in progress on the device.
		/// </summary>
		/// <returns>True if the gyroscope calibration is still in progress, false otherwise.</returns>
		public async Task<bool> GyroscopeInProgressAsync()
		{
			// These two entries are written even when API logging is off.
			DeviceAPI.WriteLog(StringTable.GetString894(), false, false, false, StringTable.CachedString4(), false);
			// Only a reply of exactly 1 means calibration is running; any other value reads as
			// finished.
			var inProgress = await this.EnqueueMessageWithTimeoutAndRetry<uint>(new FlagRequest(), Messages.ResetDeviceResponse).ConfigureAwait(false) == 1;
			DeviceAPI.WriteLog(StringTable.GetString895(), false, false, false, StringTable.CachedString4(), false);
			return inProgress;
		}


		/// <summary>
		/// Gets current system status from GC2's.
		/// </summary>
		/// <returns>The current status of the device.</returns>
		public async Task<StatusData> GetStatusAsync(bool Actual = true)
		{
			// With Actual false the stored status is returned as it stands, with no device query,
			// and may be null or stale.
			if (!Actual)
			{
				if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.CachedString329(), statusData), false, false, false, StringTable.CachedString4(), false);

				return statusData;
			}

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString896(), false, false, false, StringTable.CachedString4(), false);

			// The queried status is returned but not stored in statusData, so a later call with
			// Actual false still sees the earlier value.
			var status = await this.EnqueueMessageWithTimeoutAndRetry<StatusData>(new GetStatusRequest(), Messages.GetStatusResponse).ConfigureAwait(false);

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString897(), status), false, false, false, StringTable.CachedString4(), false);

			return status;
		}

		/// <summary>
		/// Gets the number of clock ticks since the device was powered on from GC2's.
		/// </summary>
		/// <returns>The number of clock ticks since device power on.</returns>
		public async Task<DeviceTimeData> GetDeviceTimeAsync()
		{
			// Devices without the DeviceTime feature get a default DeviceTimeData instead of a
			// query; this is logged even when API logging is off.
			if (!Info.HasFeature(DeviceInfo.DeviceFeature.DeviceTime))
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString898(), DeviceType), false, false, false, StringTable.CachedString4(), false);
				return new DeviceTimeData();
			}
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString899(), false, false, false, StringTable.CachedString4(), false);

			var query = await this.EnqueueMessageWithTimeoutAndRetry<DeviceTimeData>(new DeviceTimeMessage(), Messages.GetDeviceTimeResponse).ConfigureAwait(false);

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString900(), false, false, false, StringTable.CachedString4(), false);
			return query;
		}

		/// <summary>
		/// Gets the current power down time.
		/// </summary>
		/// <returns>The current power down time.</returns>
		public async Task<SleepMode> GetSleepModeAsync()
		{
			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(StringTable.GetString901(), false, false, false, StringTable.CachedString4(), false);

			var query = await this.EnqueueMessageWithTimeoutAndRetry<SleepModeReader>(new SleepModeMessage(), Messages.GetSleepModeResponse).ConfigureAwait(false);

			SleepMode mode = query.GetSleepMode();

			if (DeviceAPI.g_LogAPI) DeviceAPI.WriteLog(string.Format(StringTable.GetString902(), mode), false, false, false, StringTable.CachedString4(), false);

			return mode;
		}
	}
}
