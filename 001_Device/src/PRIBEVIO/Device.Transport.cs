using App.Text;
using Discovery;
using PRIBEVIO.Messaging;
using Payloads;
using System;
using System.Threading;

namespace PRIBEVIO
{
	public abstract partial class Device : IComparable
	{
		/// <summary>
		/// send message and return whether a reply was flagged
		/// </summary>
		private bool SendWithAck(Message message)
		{
			// The type is read here but not used further in this method.
			var msgtype = message.TypeFromHeader();
			if (DeviceAPI.g_LogSend)
			{
				DeviceAPI.WriteLog(string.Format("{0} ({1})", message, ToString(false)), false, false, false, StringTable.CachedString4(), false);
			}
			// Cleared before Send so that the result reports only a flag set while this send was
			// in progress.
			replyReceived = false;
			Send(message);
			if (DeviceAPI.g_LogSend)
			{
				DeviceAPI.WriteLog("end", false, false, false, StringTable.CachedString4(), false);
			}
			// Returns true only if something set replyReceived during Send; otherwise it returns
			// the false written above.
			return replyReceived;
		}

		/*
		 * A regular ping thread
		 */
		private void RunPingLoop()
		{
			var namestr = ToString(false);
			// Only one loop may run per device. The flag is cleared on every exit path after the
			// loop, including exceptions, which break out of the loop.
			if (PingThreadExists_)		// every device has a unique ping thread, which must exist the entire time the device is open
			{
				DeviceAPI.WriteLog("Ping thread already exists " + namestr, false, false, false, StringTable.CachedString4(), false);
				return;
			}
			PingThreadExists_ = true;
			DeviceAPI.WriteLog(string.Format("Ping thread start {0}: {1}", state_, namestr), false, false, false, StringTable.CachedString4(), false);
			// The first ping waits 10000 ms, polled in 200 ms steps, which is 50 passes. Because
			// the state is re-checked on each pass, a close is noticed within about 200 ms.
			int initial_ping_delay_ms = 10000;
			int fail_ct = 0;
			int refind_ct = 0;
			while(state_ == State.Connected || state_ == State.ReFindDevice)
			{
				try
				{
					if (IsStateConnected() && IsOpen())     // in try so as not to exit loop
					{
						if (initial_ping_delay_ms > 0)      // ping at regular interval
						{
							Thread.Sleep(PollIntervalMs);
							initial_ping_delay_ms -= PollIntervalMs;
							continue;
						}
						var ping_timeout = 2000;
						// messageReceived is cleared before the ping is sent, so a message handled
						// after this point counts as the reply.
						messageReceived = false;
						Send(new PingRequest2());
						// Waits up to 2000 ms in 200 ms steps (10 polls) and stops early when a
						// message arrives or the link is no longer connected and open.
						while (ping_timeout > 0 && IsStateConnected() && IsOpen() && !messageReceived)
						{
							var waitedMs = 2000 - ping_timeout;
							if (waitedMs >= PollIntervalMs)
							{
								DeviceAPI.WriteLog(string.Format("ping log ms {0}, got ping {1}", waitedMs, messageReceived), false, false, false, StringTable.CachedString4(), false);
							}
							Thread.Sleep(PollIntervalMs);
							ping_timeout -= PollIntervalMs;
						}
						if (!IsStateConnected() || !IsOpen())
						{
							DeviceAPI.WriteLog("ping error, weird invalid state, try to close properly" + string.Format("\nstate({0}), IsOpen({1}), got ping({2}) {3}", state_, IsOpen(), messageReceived, ToString(false)), false, false, false, StringTable.CachedString4(), false);
							StateTransition(Action.Error, "Error: Ping state invalid");
							CloseProtocol();
							if (state_ == State.Closed)
							{
								break;
							}
							continue;
						}
						if (messageReceived)		// got a ping reply, reset any error count
						{
							if (DeviceAPI.g_LogPing || fail_ct > 0)
							{
								DeviceAPI.WriteLog(string.Format("ping ok, reset fail counters {0}", fail_ct), false, false, false, StringTable.CachedString4(), false);
							}
							// A reply restores the full 10000 ms gap before the next ping and
							// clears both failure counters.
							initial_ping_delay_ms = 10000;
							fail_ct = 0;
							refind_ct = 0;		// set to 0 after we find a device connection only
							continue;
						}
						// The 30th consecutive missed ping ends the retries. Each miss costs about
						// 2000 ms of waiting plus 200 ms, so 30 misses is roughly 66 s.
						if (++fail_ct < MaxAttempts)		// no ping reply, inc fail count, retry.  if fail count expires then close
						{
							DeviceAPI.WriteLog(string.Format("ping error, try again, ping fail count {0}", fail_ct), false, false, false, StringTable.CachedString4(), false);
							Thread.Sleep(PollIntervalMs);
							continue;
						}
						// close, allow attempt to refind can be done by stateopen
						DeviceAPI.WriteLog(string.Format("ping error state({0}), IsOpen({1}), got ping({2}), too many errors, close {3}", state_, IsOpen(), messageReceived, ToString(false)), false, true, true, StringTable.CachedString4(), false);
						StateTransition(Action.Error, "Error: Too many failed ping attempts");
						CloseProtocol();
						// CloseProtocol may leave the state at ReFindDevice, in which case the
						// next pass runs the refind code below instead of pinging.
						if (state_ != State.Closed)		// could be in state ReFindDevice, now the thread will be preceuted to the find code below
						{
							continue;
						}
						// else exit the while loop, thread quit
						break;	
					}
					if (state_ == State.Connected)		// we are in connected state, but we are not IsOpen(), error close and fall to refind loop
					{
						DeviceAPI.WriteLog("ping error log we weren't closed, close device ourselves" + string.Format("\nstate({0}), IsOpen({1}), got ping({2}) {3}", state_, IsOpen(), messageReceived, ToString(false)), false, false, false, StringTable.CachedString4(), false);
						StateTransition(Action.Error, "Error: Constructor closed the device");
						CloseProtocol();
						if (state_ == State.Closed)
						{
							break;
						}
					}
					// Any state other than ReFindDevice at this point ends the thread without
					// trying to reconnect.
					if (state_ != State.ReFindDevice)
					{
						DeviceAPI.WriteLog("ping error.  We never close devices, close device ourselves" + string.Format("\nstate({0}), IsOpen({1}), got ping({2}) {3}", state_, IsOpen(), messageReceived, ToString(false)), false, false, false, StringTable.CachedString4(), false);
						StateTransition(Action.Error, "Error: User closed the device");
						break;
					}
					// and finally we get to looking for a closed device
					if (refind_ct >= MaxAttempts)        // quit pinging after more than 30 tried to find device, 5 min
					{
						StateTransition(Action.Error, "Error: Failed to find device to reconnect after more than 5 minutes");
						break;
					}
					DeviceAPI.WriteLog(string.Format("looking for device state({0}), IsOpen({1}), got ping({2}) {3}", state_, IsOpen(), messageReceived, ToString(false)), false, false, false, StringTable.CachedString4(), false);
					if (Refresh(refreshTimeoutMs))
					{
						StateTransition(Action.FoundDevice, "Found a matching device");
						// try to replicate previous state
						DeviceAPI.WriteLog("Open() " + ToString(false) + " after finding required device - close USB port", false, false, false, StringTable.CachedString4(), false);
						Thread.Sleep(20);
						if (Connect())
						{
							StateTransition(Action.Connected, "Successfully connected");
							DeviceAPI.WriteLog(string.Format("Restored open state, retries {0}, {1}", refind_ct, ToString(false)), false, false, false, StringTable.CachedString4(), false);
							initial_ping_delay_ms = 10000;
							fail_ct = 0;
							// After reconnecting, pinging starts again with a fresh initial delay
							// and cleared counters.
							refind_ct = 0;
							continue;		// proceed to ping
						}
						StateTransition(Action.Error, "Error: Failed to connect");
						DeviceAPI.WriteLog(string.Format("Failed to restore open state, retries {0}, {1}", refind_ct, ToString(false)), false, false, false, StringTable.CachedString4(), false);
					}
					else
					{
						DeviceAPI.WriteLog(string.Format("Failed to find device to restore open state, retries {0}, {1}", refind_ct, ToString(false)), false, false, false, StringTable.CachedString4(), false);
						Thread.Sleep(100);
					}
					++refind_ct;
					continue;   // sleep before trying to find/open device most of the time
				}
				catch (Exception e)
				{
					DeviceAPI.WriteLog("Failed with exception while attempting to stop device " + ToString(false) + ": " + e.ToString(), false, false, false, StringTable.CachedString4(), false);
					break;
				}
			}
			DeviceAPI.WriteLog(string.Format("Ping thread stop {0}: {1}", state_, namestr), false, false, false, StringTable.CachedString4(), false);
			PingThreadExists_ = false;
		}

		internal void DispatchMessage(object sender, MessageEventArgs args)
		{
			var msg = args.GetMessage();
			var rbsize = pendingBytes.Length;
			var data = msg.Data();
			var datasize = data.Length;
			// Received chunks need not line up with message boundaries. Bytes are kept in
			// pendingBytes until a whole message is present.
			pendingBytes = concat(pendingBytes, data, 0);
			var sz = pendingBytes.Length;
			// Every message starts with a 6-byte header holding the type and the payload size.
			if (sz < Message.HeaderLength)		// less than enough bytes for a message header, let's see what happens on next read
			{
				DeviceAPI.WriteLog(string.Format("not enough bytes for a header, append to previous bytes rb={0}, rs={1} new size: {2}", rbsize, datasize, sz), false, false, false, StringTable.CachedString4(), false);
				return;
			}
			// sz >= 6, we might have 1 or more whole messages, loop here with all available
			while (sz >= Message.HeaderLength)
			{
				var msgType = Message.TypeFromHeader(pendingBytes, 0);
				var payloadSize = Message.SizeFromHeader(pendingBytes, 0);
				// 6L makes the sum a long, so a huge payloadSize cannot wrap around. For example, with
				// payloadSize = 10 a message needs 16 bytes, and if only 12 are buffered they wait for
				// the next read.
				if (sz < 6L + payloadSize)
				{
					DeviceAPI.WriteLog(string.Format("not enough bytes to read all message data - next read might fix it, msgtype {0}, expect size {1} rb {2}, rs {3} new size {4}", Message.ToString(msgType), payloadSize, rbsize, datasize, sz), false, false, false, StringTable.CachedString4(), false);
					return;
				}
				var isPing = msgType == Messages.PingResponse;
				var isStatus = msgType == Messages.StatusChangedMessage || msgType == Messages.StatusChangedMessageEnc;
				var logReceive = DeviceAPI.g_LogReceive && (!isPing || DeviceAPI.g_LogPing) && (!isStatus || DeviceAPI.g_LogStatus);
				if (logReceive)
				{
					DeviceAPI.WriteLog(string.Format(StringTable.StringAt365(), Message.ToString(pendingBytes, 0), Message.HeaderLength + payloadSize, sz), false, false, false, StringTable.CachedString4(), false);
				}
				// On a QuadMAX, a ClubModeChangedMessage whose size is neither 1 nor 2 is
				// rewritten to size 2, but only when at least 2 bytes follow the claimed payload.
				// The new size is written back into the header at offset 2.
				if (Info.DeviceType == DeviceInfo.DeviceTypes.QuadMAX && msgType == Messages.ClubModeChangedMessage && payloadSize != 1u && payloadSize != 2u && sz >= (int)(Message.HeaderLength + payloadSize + 2u))
				{
					DeviceAPI.WriteLog(string.Format(StringTable.StringAt366(), payloadSize), false, false, false, StringTable.CachedString4(), false);
					payloadSize = 2u;
					Message.SetField(payloadSize, pendingBytes, 2);
				}
				// at this point there are enough bytes for at least one full message, probably more than one, we'll loop to parse more if we get them
				var message_rcv = new Message(substr(pendingBytes, 0, Message.HeaderLength + (int)payloadSize), 0);
				// The bytes are consumed before the open check and before decryption, so a dropped
				// or undecryptable message never blocks the messages behind it.
				sz -= Message.HeaderLength + (int)payloadSize;
				pendingBytes = substr(pendingBytes, Message.HeaderLength + (int)payloadSize, sz);     // consume those bytes
				// if we aren't open, we shouldn't be receiving any messages
				if (!IsOpen())
				{
					DeviceAPI.WriteLog("input message but this device is closed: " + message_rcv.ToString() + ", dropping message unprocessed!", false, false, false, StringTable.CachedString4(), false);
					continue;
				}
				// if message type is encrypted, we decrypt it here
				// and process it as the decrypted type
				var msgenc = Message.IsEncrypted(msgType);
				if (msgenc)
				{
					var decrypted = DecryptMessage(message_rcv);
					if (decrypted == null)
					{
						// can't process this message, error logged above, try the next one
						DeviceAPI.WriteLog(string.Format("Unable to decrypt encrypted message {0}", message_rcv), false, false, false, StringTable.CachedString4(), false);
						continue;
					}
					message_rcv = decrypted;
				}
				try
				{
					// msgenc tells the handler whether the message arrived encrypted, even though
					// message_rcv now has the plain type.
					HandleMessage(message_rcv, msgenc);
				}
				catch (Exception e)
				{
					DeviceAPI.WriteLog(string.Format("FE callback exception {0}", e), false, false, false, StringTable.CachedString4(), false);
				}
			}
		}


		/// <summary>
		/// encrypt message before sending it, encrypted messages differ in amount of data in them
		/// also the type flags are different - we won't accept an encrypted packet as if it were not encrypted or vice versa
		/// </summary>
		public Message EncryptMessage(Message msg)
		{
			// Returns null on every failure, and each failure is logged. Callers must check the
			// result.
			if (sessionKey == null || sessionKey.Length == 0)
			{
				DeviceAPI.WriteLog(string.Format("Trying to encrypt message when we have no session code {0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			if (msg.IsEncrypted())
			{
				DeviceAPI.WriteLog(string.Format("Trying to encrypt message type already encrypted {0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			var msgsize = msg.SizeFromHeader();
			if (msgsize == 0)
			{
				DeviceAPI.WriteLog(string.Format("Trying to encrypt message with no data{0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			var adata = msg.Data();
			// The payload starts after the 6-byte header, so encryption begins at offset 6.
			var encdata = KeyExchange.EncryptGCQ(sessionKey, adata, Message.HeaderLength, -1);
			var encsize = encdata.Length;
			if (encsize < msgsize)
			{
				DeviceAPI.WriteLog(string.Format("Encrypted message is shorter than plaintext: {0} / {1}", msgsize, encsize), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			// When the ciphertext is longer, a new zero-filled message of that size replaces msg
			// so the copy below fits. Note that msg then no longer refers to the caller's message.
			if (encsize > msgsize)
			{
				msg = new Message(msg.TypeFromHeader(), (uint)encsize);		// it's all zeroes, but will be the right size for the header and contripad field
				adata = msg.Data();
			}
			msg.SetEncrypted();
			// this won't change the length field in the message header, we assume this will only happen for a few fields and preserve length
			Buffer.BlockCopy(encdata, 0, adata, Message.HeaderLength, encsize);
			return msg;
		}


		/// <summary>
		/// Compares a1 from start1 to its end with a2 from start2 to its end. The two tails must
		/// have equal length, and two empty tails compare as equal.
		/// </summary>
		public static bool CompareArrays(byte[] a1, int start1, byte[] a2, int start2=0)
		{
			var size1 = a1.Length - start1;
			var size2 = a2.Length - start2;
			if (size1 != size2)
			{
				return false;
			}
			var v1 = start1;
			var v2 = start2;
			while (v1 < a1.Length && v2 < a2.Length)
			{
				if (a1[v1++] != a2[v2++])
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// The input message must be encrypted message typed.  We decrypt the message from the message data and return a new message, a copy whose type is not encrypted.
		/// </summary>
		public Message DecryptMessage(Message msg)
		{
			// Mirrors EncryptMessage: it returns null on any failure and only accepts a message
			// whose type is encrypted.
			if (sessionKey == null || sessionKey.Length == 0)
			{
				DeviceAPI.WriteLog(string.Format("Trying to decrypt message when we have no session code {0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			if (!msg.IsEncrypted())
			{
				DeviceAPI.WriteLog(string.Format("Trying to decrypt message type already NOT encrypted {0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			var msgsize = msg.SizeFromHeader();
			if (msgsize == 0)
			{
				DeviceAPI.WriteLog(string.Format("Trying to decrypt message with no data{0}", msg), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			var adata = msg.Data();
			// Only the msgsize bytes after the header are decrypted.
			var decdata = KeyExchange.DecryptGCQ(sessionKey, adata, Message.HeaderLength, (int)msgsize);
			var decsize = decdata.Length;
			if (decsize > msgsize)
			{
				DeviceAPI.WriteLog(string.Format("Decrypted message is longer than ciphertext: {0} / {1} / {2}", msg, msgsize, decsize), false, false, false, StringTable.CachedString4(), false);
				return null;
			}
			// A shorter plaintext gets a new zero-filled message of that size, so the returned
			// header carries the smaller length.
			if (decsize < msgsize)
			{
				msg = new Message(msg.TypeFromHeader(), (uint)decsize);        // it's all zeroes, but will be the right size for the header and contripad field
				adata = msg.Data();
			}
			msg.ClearEncrypted();
			// this won't change the length field in the message header, we assume this will only happen for a few fields and preserve length
			Buffer.BlockCopy(decdata, 0, adata, Message.HeaderLength, decsize);
			return msg;
		}
	}
}
