using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using App.Messaging;
using App.Text;
using PRIBEVIO.Messaging;
using Payloads;
using Signatures;

namespace PRIBEVIO
{
	public abstract partial class Device : IComparable
	{
		#region Contexts

		/// <summary>
		/// State of one Connect call.
		/// </summary>
		private struct ConnectContext
		{
			internal Device device;
			internal byte[] publicKey;

			/// <summary>
			/// Sends the host public key and returns the device's answer, which holds the device
			/// public key.
			/// </summary>
			internal Task<ByteArrayResponse> RequestSessionKeyAsync()
			{
				return device.SendByteArrayAsync(publicKey);
			}
		}

		/// <summary>
		/// State of one event dispatch.
		/// </summary>
		private struct EventContext
		{
			internal Device device;
			internal string name;
			internal Stopwatch stopwatch;
		}

		/// <summary>
		/// State of one received message.
		/// </summary>
		private struct MessageContext
		{
			internal Device device;
			internal bool flag;
			internal Message message;
		}

		/// <summary>
		/// A reply value and the waiter that should receive it.
		/// </summary>
		private struct PendingResponse
		{
			internal object result;
			internal TaskCompletionSource<object> completionSource;
		}

		/// <summary>
		/// Completes a waiter with its reply value.
		/// </summary>
		private struct CompletionContext
		{
			internal PendingResponse holder;
			internal bool completed;

			internal void Complete()
			{
				completed = holder.completionSource.TrySetResult(holder.result);
			}
		}

		#endregion

		#region Protocol

		/// <summary>
		/// Connects to the device; see ConnectProtocol.
		/// </summary>
		public virtual bool Connect()
		{
			return ConnectProtocol();
		}

		/// <summary>
		/// Runs the same connection as Connect on the thread pool. It does not take the request
		/// limiter, which a transport may already hold while it calls this.
		/// </summary>
		public virtual Task<bool> ConnectAsync()
		{
			return Task.Run(ConnectProtocol);
		}

		/// <summary>
		/// Sends a message over the transport.
		/// </summary>
		protected internal abstract void Send(Message message);

		/// <summary>
		/// True while the transport is open and usable.
		/// </summary>
		internal abstract bool IsHardwareReady();

		/// <summary>
		/// Stops the protocol worker and finishes the disconnect the state machine is in. When that
		/// ends the connection (Closed, or ReFindDevice for a reconnect), OnDisconnect is raised.
		/// </summary>
		protected virtual void CloseProtocol()
		{
			protocolWorker?.Stop();
			State before = state_;
			if (StateTransition(Action.OnDisconnect, "CloseProtocol") != before && (state_ == State.Closed || state_ == State.ReFindDevice))
			{
				QueueEvent(EventHandlerType.OnDisconnect, new DisconnectDataArgs(new DisconnectData { Reconnect = state_ == State.ReFindDevice }));
			}
		}

		/// <summary>
		/// Closes the connection: the worker and the ping loop stop and OnDisconnect is raised.
		/// </summary>
		public void Disconnect(string reason)
		{
			DeviceAPI.WriteLog(string.Format("Disconnect ({0}) {1}", reason, ToString(false)), false, false, false, StringTable.CachedString4(), false);
			StateTransition(Action.Disconnect, reason);
			CloseProtocol();
		}

		internal bool IsStateConnected()
		{
			return state_ == State.Connected;
		}

		internal bool IsOpen()
		{
			return IsHardwareReady() && ValidStateForIO();
		}

		/// <summary>
		/// Registers the waiter for the reply type, sends the message and waits for the reply for
		/// at most DeviceAPI.MessageTimeout milliseconds.
		/// </summary>
		private async Task<T> WaitForResponse<T>(Message message, Messages reply, TaskCompletionSource<object> completion)
		{
			lock (pendingResponses)
			{
				pendingResponses[reply] = completion;
			}
			Send(message);
			if (await Task.WhenAny(completion.Task, Task.Delay(DeviceAPI.MessageTimeout)).ConfigureAwait(false) != completion.Task)
			{
				lock (pendingResponses)
				{
					if (pendingResponses.TryGetValue(reply, out TaskCompletionSource<object> waiting) && waiting == completion)
					{
						pendingResponses.Remove(reply);
					}
				}
				throw new TimeoutException(string.Format("No {0} within {1} ms from {2}", Message.ToString(reply), DeviceAPI.MessageTimeout, ToString(false)));
			}
			return (T)await completion.Task.ConfigureAwait(false);
		}

		/// <summary>
		/// Takes the waiter registered for a reply type. False when none waits for it.
		/// </summary>
		private bool ValidDHMessageQueued(Messages type, out TaskCompletionSource<object> completionSource)
		{
			lock (pendingResponses)
			{
				if (pendingResponses.TryGetValue(type, out completionSource))
				{
					pendingResponses.Remove(type);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Handshake

		/// <summary>
		/// Asks the device for its key exchange; the request carries no payload.
		/// </summary>
		private Task<KeyExchangeReader> ExchangeKeysAsync(byte[] encryptedKey)
		{
			return EnqueueMessageWithTimeoutAndRetry<KeyExchangeReader>(new DeviceKeyExchangeMessage(), Messages.GetDeviceKeyExchangeResponse);
		}

		/// <summary>
		/// Sends the first 16 bytes of the encrypted app key as the challenge the device signs.
		/// </summary>
		private Task<ConnectResponse> SendAppKeyAsync(byte[] encryptedKey)
		{
			BytesPayloadReader request = new BytesPayloadReader();
			request.SetChallenge(encryptedKey);
			return EnqueueMessageWithTimeoutAndRetry<ConnectResponse>(request, Messages.GetDeviceSignatureResponse);
		}

		/// <summary>
		/// Hands the licence token to the device as its docket; the device answers with its
		/// signature.
		/// </summary>
		private Task<ConnectResponse> SendLicenseTokenAsync(byte[] encryptedKey, string licenseToken)
		{
			DeviceDocketMessage request = new DeviceDocketMessage();
			request.SetDocket(Encoding.UTF8.GetBytes(licenseToken));
			return EnqueueMessageWithTimeoutAndRetry<ConnectResponse>(request, Messages.GetDeviceSignatureResponse);
		}

		/// <summary>
		/// Ends the handshake with the session-signed key (its first 16 bytes).
		/// </summary>
		private async Task CompleteHandshakeAsync(byte[] encryptedKey)
		{
			DeviceSignatureDhMessage request = new DeviceSignatureDhMessage();
			request.SetSignature(encryptedKey);
			DeviceSignatureDHReader reply = await EnqueueMessageWithTimeoutAndRetry<DeviceSignatureDHReader>(request, Messages.GetDeviceSignatureDHResponse).ConfigureAwait(false);
			DeviceAPI.WriteLog(string.Format("Handshake complete {0}: {1}", reply != null, ToString(false)), false, false, false, StringTable.CachedString4(), false);
		}

		/// <summary>
		/// Unlocks the device with the validation from the licence service.
		/// </summary>
		private void ApplyValidation(byte[] validation)
		{
			UnlockDeviceAsync(validation).GetAwaiter().GetResult();
		}

		#endregion

		#region Helpers

		public string ToString(bool detail)
		{
			return Info.ToString(!detail);
		}

		private bool IsGC3Device()
		{
			return DeviceType.GetFirmwareType() == DeviceInfo.DeviceTypes.GC3;
		}

		/// <summary>
		/// True when the firmware read from the device is older than a dotted version such as
		/// "1.6.0.0". A version that does not parse, or no firmware read yet, gives false.
		/// </summary>
		internal bool IsFirmwareOlderThan(string version)
		{
			string[] parts = version.Split('.');
			uint[] numbers = new uint[4];
			for (int i = 0; i < parts.Length && i < 4; i++)
			{
				if (!uint.TryParse(parts[i], out numbers[i]))
				{
					return false;
				}
			}
			return Info.CurrentVersion != null && Info.CurrentVersion < new PRIBEVIO.Messaging.VersionData(numbers[0], numbers[1], numbers[2], numbers[3]);
		}

		/// <summary>
		/// True while the last altimeter reading is younger than DefaultTimeoutMs.
		/// </summary>
		private bool IsCacheValid(string name)
		{
			bool valid = (DateTime.Now - lastAltimeterTime).TotalMilliseconds < DefaultTimeoutMs;
			if (valid && DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(name + ToString(false), false, false, false, StringTable.CachedString4(), false);
			}
			return valid;
		}

		/// <summary>
		/// Mirrors both zones on X within their own widths.
		/// </summary>
		private void MirrorX(HitZoneData zone)
		{
			zone.BallOnlyZonePoints = ShiftPixels(zone.BallOnlyZonePoints, zone.BallOnlyZoneDimensions.X);
			zone.BallAndClubZonePoints = ShiftPixels(zone.BallAndClubZonePoints, zone.BallAndClubZoneDimensions.X);
		}

		#endregion
	}
}
