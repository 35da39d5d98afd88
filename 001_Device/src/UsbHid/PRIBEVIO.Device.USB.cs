using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using App.Text;
using HidSharp;

namespace UsbHid
{
    internal class UsbHidConnection : PRIBEVIO.Device
    {
        // @formatter:off
        private const int  VendorId   = 0x2C91; // 11385 ; USB vendor ID
        private const int  ProductId1 = 0x120 ; //   288 ; USB product ID
        private const int  ProductId2 = 0x130 ; //   304 ; USB product ID
        private const int  ProductId3 = 0x140 ; //   320 ; USB product ID
        private const int  ProductId4 = 0x150 ; //   336 ; USB product ID
        private const int  ProductId5 = 0x160 ; //   352 ; USB product ID
        private const int  ProductId6 = 0x170 ; //   368 ; USB product ID
        private const int  ProductId7 = 0x180 ; //   384 ; USB product ID
        private const int  ProductId8 = 0x190 ; //   400 ; USB product ID
        // @formatter:on
        static private Dictionary<int, string> productNames = new Dictionary<int, string>
        {
            {ProductId1, StringTable.GetString793()},
            {ProductId2, StringTable.GetString794()},
            {ProductId3, StringTable.GetString795()},
            {ProductId4, StringTable.GetString796()},
            {ProductId5, StringTable.GetString797()},
            {ProductId7, StringTable.GetString798()},
            {ProductId8, StringTable.GetString799()}
        }; // Dictionary:USB_Product_ID->Human_Readable_Name, For use when enumerating USB devices

        private volatile bool isValid; // Validity flag to allow racefree and thread-safe use of IsHardwareReady()
        // @formatter:off
        private const  byte  ReportId              = 0x3F;
        /// <summary>
        /// Every report is 64 bytes: one leading report byte plus a 63-byte payload. A fragment's
        /// payload is 6 header bytes plus 57 data bytes.
        /// </summary>
        private const  int   HidReportLength       = 64;     // Byte length of the underlying HID messages
        private const  int   ReportIdLength        = 1;
        private const  int   PayloadLength         = 63;
        private const  uint  FragmentPayloadLength = 57;
        private const  byte  PaddingByte           = 0xFE;
        private        BlockingCollection<byte[]> sendQueue = new BlockingCollection<byte[]>(); // Thread-safe queue, this is how we send data from this library to the device
        private        byte[]  multiPacketBuffer = new byte[0];  // Data buffer for reassembling multipacket messages from FW
        private        byte[]  readBuffer = new byte[HidReportLength]; // Data buffer for reading incoming messages from the device
        /// <summary>
        /// Int32.MaxValue makes sure the first fragment received never counts as a continuation of
        /// an earlier message.
        /// </summary>
        private        int     lastPacketIndex = Int32.MaxValue; // index of last received multipacket, validate by index+1 on subsequent arrivals, treat mismatch as error and reset
        // @formatter:on
        static int enumRetryDelay = 25; // Delay (in ms) after each attempt to find the device USB stack
        static int enumRetries = 40; // Number of retries when searching for the USB HID stack. 25ms * 40 = 1000ms = 1s

        internal UsbHidConnection(PRIBEVIO.DeviceInfo info) : base(info, 2000)
        {
            // instanceNumber comes from a shared counter that grows by one with each instance
            // constructed.
            instanceNumber = ++instanceCount;
            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString757() + ToString(false), false, false, false, StringTable.CachedString4(), false);
            return;
        }

        ~UsbHidConnection()
        {
            // Finalizing an instance that is still open is logged. After that, the instance is
            // always disconnected and its stream closed.
            if (state_ != State.Initial && state_ != State.Closed)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString758(), state_, ToString(false)), false, false, false, StringTable.CachedString4(), false);
            }

            StateTransition(Action.Disconnect, StringTable.GetString759());
            CloseProtocol();
            return;
        }

        /// <summary>
        /// Establish communications with an existing device
        /// </summary>
        /// <returns>True on success, False an error occured while connecting</returns>
        public override bool Connect()
        {
            bool syncLockHeld = false;
            int max = 20000; // in ms, the maximum amount of time to wait for synchronization, before attempting to connect

            try
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString760(), state_, ToString(false)), true, false, true, StringTable.CachedString4(), false);
                // requestLimiter serializes Connect, ConnectAsync and Refresh across devices. It
                // is released in finally only if the wait succeeded.
                syncLockHeld = PRIBEVIO.DeviceAPI.requestLimiter.Wait(max);
                if (syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString761() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    // we are in a critical section for device establishment, only we can be here
                    if (IsStateConnected()) // only connect if we are not already
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString762(), state_, ToString(false)), false, false, false, StringTable.CachedString4(), false);
                        return true; // Already connected, no reconnect required
                    }
                    else
                    {
                        StateTransition(Action.Connect, StringTable.GetString763());
                        // Always open the stream before starting the write thread, to make sure we don't try to send something over the closed stream
                        if (Info.UsbHidStream == null)
                        {
                            Info.UsbHidStream = Info.UsbHidDevice.Open();
                            if (Info.UsbHidStream == null)
                            {
                                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString764() + ToString(false) + StringTable.GetString765(), false, false, false, StringTable.CachedString4(), false);
                                StateTransition(Action.Error, StringTable.GetString763());
                                return false;
                            }
                        }
                        // isValid must be true before the writer and the first read start, because
                        // IsHardwareReady gates Send, the writer loop and the read callback, and
                        // base.Connect may need to exchange messages with the device.
                        isValid = true; // early declaration of being valid, so that we can for sure send messages on stream
                        Thread writer = new Thread(WriterThreadExecute) {Name = String.Format(StringTable.GetString766(), DeviceType, Serial, ConnectionType)};
                        writer.Start();

                        // The first read is started only after the stream is open. Every later
                        // read is chained from ReceiveCallback.
                        Info.UsbHidStream.BeginRead(readBuffer, 0, HidReportLength, ReceiveCallback, null);

                        PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString767() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                        // If base.Connect fails, isValid becomes false, and that stops the writer
                        // thread and the read loop.
                        isValid = base.Connect();
                        PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString768() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                        return isValid;
                    }
                }
                else
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString769() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    return false; // Wait() timed out, another connection is in progress
                }
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString770(), syncLockHeld, ToString(false), ex), false, false, false, StringTable.CachedString4(), false);
                StateTransition(Action.Error, StringTable.GetString771());
                return false;
            }
            finally
            {
                if (syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString772() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    PRIBEVIO.DeviceAPI.requestLimiter.Release();
                }
            }
        }

        public override async Task<bool> ConnectAsync()
        {
            if (IsStateConnected())
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1084(), state_, ToString(false)), false, false, false, StringTable.CachedString4(), false);
                return true;
            }

            // Unlike Connect, this moves to the Connect state before the limiter is acquired. A
            // timeout or a failed Open returns false without an Error transition.
            StateTransition(Action.Connect, StringTable.GetString1085());

            bool syncLockHeld = false;
            int max = 20000; // ms
            try
            {
                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1086() + ToString(false), true, false, false, StringTable.CachedString4(), false);

                syncLockHeld = await PRIBEVIO.DeviceAPI.requestLimiter.WaitAsync(max).ConfigureAwait(false);

                if (!syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1091() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    return false;
                }

                // KEY SECTION — serialized
                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1087() + ToString(false), false, false, false, StringTable.CachedString4(), false);

                // ensure stream open
                if (Info.UsbHidStream == null)
                {
                    Info.UsbHidStream = Info.UsbHidDevice.Open();
                    if (Info.UsbHidStream == null)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1088() + ToString(false) + StringTable.GetString765(), false, false, false, StringTable.CachedString4(), false);
                        return false;
                    }
                }

                // start worker thread + async read, valid first so that both keep running
                isValid = true;
                new Thread(WriterThreadExecute)
                    {
                        Name = String.Format(StringTable.GetString766(), DeviceType, Serial, ConnectionType)
                    }
                    .Start();

                Info.UsbHidStream.BeginRead(readBuffer, 0, HidReportLength, ReceiveCallback, null);

                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1089() + ToString(false), false, false, false, StringTable.CachedString4(), false);

                isValid = await base.ConnectAsync().ConfigureAwait(false);

                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1090() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                return isValid;
            }
            catch (Exception ex)
            {
                StateTransition(Action.Error, StringTable.GetString1092());
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1093(), syncLockHeld, ToString(false), ex), false, false, false, StringTable.CachedString4(), false);
                return false;
            }
            finally
            {
                if (syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1094() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    PRIBEVIO.DeviceAPI.requestLimiter.Release();
                }
            }
        }

        protected override void CloseProtocol()
        {
            // The stream reference is set to null after Close, so IsHardwareReady reports false
            // and a later Connect opens the device again.
            if (Info.UsbHidStream != null)
            {
                Info.UsbHidStream.Close();
                Info.UsbHidStream = null;
            }

            base.CloseProtocol();
            return;
        }

        /// <summary>
        /// Check if the driver still sees the device at the OS level and has an open connection to it
        /// </summary>
        /// <returns>Boolean indicating the driver state</returns>
        internal override bool IsHardwareReady()
        {
            return (Info.UsbHidDevice != null && Info.UsbHidStream != null && isValid == true);
        }

        /// <summary>
        /// Send a message to the device
        /// </summary>
        /// <param name="message"></param>
        protected internal override void Send(PRIBEVIO.Messaging.Message message)
        {
            PRIBEVIO.Messaging.Messages type = message.TypeFromHeader();
            // Messages sent while the connection is not ready are dropped after logging, not
            // queued.
            if (!this.IsHardwareReady() || !ValidStateForIO())
            {
                PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString773(), message, this.ToString(false)), false, false, false, StringTable.CachedString4(), false);
                return;
            }

            if (PRIBEVIO.DeviceAPI.g_LogUSB && (type != PRIBEVIO.Messaging.Messages.PingRequest || PRIBEVIO.DeviceAPI.g_LogPing))
                PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString774(), message, ToString(false)), false, false, false, StringTable.CachedString4(), false);

            // Only this writer thread writes to Info.UsbHidStream during a connection, so writes
            // never interleave with each other.
            sendQueue.Add(message.Data()); // Add a copy of the message on the queue to be written on the thread that owns the stream
            return;
        }

        /// <summary>
        /// Thread run method for sending data over the HID stream 
        /// </summary>
        private void WriterThreadExecute()
        {
            if (PRIBEVIO.DeviceAPI.g_LogUSB)
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString775(), this), false, false, false, StringTable.CachedString4(), false);
            try
            {
                // The loop ends once the hardware or state stops being valid. The 1000 ms TryTake
                // timeout makes sure that condition is checked again even while the queue is
                // empty.
                while (this.IsHardwareReady() && ValidStateForIO() && !sendQueue.IsCompleted)
                {
                    // Get the next message
                    byte[] rawSend = null;
                    if (sendQueue.TryTake(out rawSend,
                            1000)) // blocks until the next message can be returned. 1000ms timeout
                    {
                        // We need to send this data, filter out the packet types we don't want printed, log it, and then send it
                        PRIBEVIO.Messaging.Message message = new PRIBEVIO.Messaging.Message(rawSend, 0); // Construct a message for just getting the type out
                        bool logThis = message.TypeFromHeader() != PRIBEVIO.Messaging.Messages.PingRequest || PRIBEVIO.DeviceAPI.g_LogPing;
                        if (PRIBEVIO.DeviceAPI.g_LogUSB & logThis)
                            PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString776(), message, ToString(false)), false, false, false, StringTable.CachedString4(), false);
                        // Prepare the message for send (will fragment if it is longer than 63 bytes)
                        uint bodySize = message.SizeFromHeader();
                        // messageSize is the full message length on the wire, the 6-byte header plus bodySize
                        // bytes. Example: bodySize = 100 gives messageSize = 106, which is more than 63, so the
                        // message is split into 2 fragments of 57 and 49 bytes.
                        uint messageSize = PRIBEVIO.Messaging.Message.HeaderLength + bodySize; // Header + Packet Byte Length
                        // This estimate counts one fragment too many when messageSize is an exact multiple
                        // of 57 and always returns at least 1. Example: messageSize = 57 gives 2 here, while
                        // the fragmentCount rule gives 1.
                        uint estimatedFragments = (1 + (messageSize / FragmentPayloadLength)); // Simple estimate, massively inflates length for a single packet
                        uint fragmentCount;
                        if (messageSize <= PayloadLength)
                            fragmentCount = 1; // can send the data in a single packet
                        else
                            fragmentCount = (1 + ((messageSize - 1) / FragmentPayloadLength) ); // integer division, need messageSize-1 so that data that is an exact multiple of the fragment length is counted properly
                        // A mismatch between the two counts is only logged. The count used for
                        // sending is always fragmentCount.
                        if (fragmentCount != estimatedFragments)
                        {
                            PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString777(), estimatedFragments, fragmentCount), false, false, false, StringTable.CachedString4(), false);
                        }

                        if (fragmentCount == 1)
                            Info.UsbHidStream.Write(ToHidReport(message));
                        else // Data needs to be fragmented over the USB link
                        {
                            // Prepare the first packet
                            byte[] frag_buff = new byte[HidReportLength];
                            // Each fragment's report carries the 63-byte payload length in byte 0,
                            // then a 6-byte fragment header: the MultiPacket type at offset 1 and
                            // the fragment index at offset 3, so fragment data starts at offset 7.
                            frag_buff[0] = PayloadLength;
                            int bytes_read = 0;
                            // frag_buff is reused for every fragment. The header is rewritten each
                            // time, and any data bytes left over from a longer earlier fragment
                            // are covered either by the new data or by the padding.
                            for (int i = 0; i < fragmentCount; i++)
                            {
                                PRIBEVIO.Messaging.Message.SetField((UInt16) PRIBEVIO.Messaging.Messages.MultiPacket, frag_buff, 1); // Every fragment has a type of MultiPacket
                                PRIBEVIO.Messaging.Message.SetField(
                                    (uint) i,
                                    frag_buff,
                                    3); // Index of the fragment within the multi-packet stream
                                int bytes_ingested;
                                // The last fragment takes whatever remains of messageSize, so bytes_read
                                // never goes past messageSize. The copy reads rawSend up to index messageSize, so
                                // rawSend must hold at least 6 + bodySize bytes.
                                if (messageSize - bytes_read < FragmentPayloadLength)
                                    bytes_ingested = (int) (messageSize - bytes_read);
                                else
                                    bytes_ingested = (int) FragmentPayloadLength;
                                Buffer.BlockCopy(rawSend, bytes_read, frag_buff, 7, bytes_ingested);
                                // Padding is written only when the fragment is short. A final
                                // fragment of exactly 57 bytes fills the report through byte 63,
                                // so nothing is left to pad.
                                if (bytes_ingested < FragmentPayloadLength) // End of packet stream reached, pad the rest of the last packet
                                {
                                    for (int padding = 7 + bytes_ingested; padding < HidReportLength; padding++)
                                        frag_buff[padding] = PaddingByte;
                                }

                                bytes_read += bytes_ingested;

                                Info.UsbHidStream.Write(frag_buff);
                            }
                        }
                    }
                }
            }
            catch (ObjectDisposedException ode)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString778(), state_, ode), false, false, false, StringTable.CachedString4(), false);
                CloseProtocol();
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString779(), state_, ex), false, false, false, StringTable.CachedString4(), false);
                CloseProtocol(); // This could happen if the port is removed from the machine or the process is closed
            }

            if (PRIBEVIO.DeviceAPI.g_LogUSB)
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString780(), state_), false, false, false, StringTable.CachedString4(), false);
        }

        /// <summary>
        /// Attempt to locate the driver's USB stack on the operating system.
        /// </summary>
        /// <param name="timeoutms">ms, the time to keep looking for the device, Minimum of 2000ms</param>
        /// <returns>Boolean indicating the state of device availability</returns>
        protected override bool Refresh(int timeoutms = 5000)
        {
            // Timeouts below 2000 ms are raised to 2000. The value is not otherwise used in this
            // method.
            if (timeoutms < 2000)
                timeoutms = 2000;
            bool syncLockHeld = false;
            int max = 20000; // in ms, the maximum amount of time to wait for synchronization, before attempting to connect
            try
            {
                PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString781(), state_, ToString(false)), true, false, false, StringTable.CachedString4(), false);
                syncLockHeld = PRIBEVIO.DeviceAPI.requestLimiter.Wait(max);
                if (syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString782() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    // we are in a critical section for device establishment, only we can be here
                    if (IsStateConnected()) // only refresh the connection if we are not already connected
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString783(), state_, ToString(false)), false, false, false, StringTable.CachedString4(), false);
                        return true;
                    }
                    else
                    {
                        // Look for our device
                        var search = GetDevicesAsync();
                        // This blocks on the async enumeration while the limiter is held.
                        // GetDevicesAsync uses ConfigureAwait(false) throughout, so it does not
                        // need the caller's context to finish.
                        foreach (PRIBEVIO.DeviceInfo found in search.Result)
                        {
                            if (found.Equals(Info))
                            {
                                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString784() + ToString(false) + StringTable.GetString785() + found.ToString(false), false, false, false, StringTable.CachedString4(), false);
                                // Both the device and its already opened stream are taken from the
                                // enumerated entry.
                                Info.UsbHidDevice = found.UsbHidDevice; // We cannot reuse the object, so we'll put the new reference in the existing object
                                Info.UsbHidStream = found.UsbHidStream;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString769() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    return false; // Wait() timed out, another connection is in progress
                }
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString786(), syncLockHeld, ToString(false), ex), false, false, false, StringTable.CachedString4(), false);
                return false;
            }
            finally
            {
                if (syncLockHeld)
                {
                    PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString772() + ToString(false), false, false, false, StringTable.CachedString4(), false);
                    PRIBEVIO.DeviceAPI.requestLimiter.Release();
                }
            }

            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString787() + ToString(false), false, false, false, StringTable.CachedString4(), false);
            return false;
        }

        /// <summary>
        /// Method executed every time we get another USB interrupt.. Will process the incoming data from the device
        /// </summary>
        /// <param name="result"></param>
        private void ReceiveCallback(IAsyncResult result)
        {
            // Sanity check the state coming into the AsyncCallback, it may not actually be valid.
            if (!this.IsHardwareReady() || !ValidStateForIO())
            {
                return;
            }

            int loc = 0;
            try
            {
                loc++;
                int bytesRead = Info.UsbHidStream.EndRead(result);
                loc++;
                // A read of zero bytes also returns without issuing a new BeginRead, so reception
                // stops.
                if (bytesRead <= 0)
                {
                    return;
                }

                // Bytes were pulled off of the HID driver, see if they're valid and act on them.
                byte[] bytes = FromHidReport(readBuffer);
                loc++;
                PRIBEVIO.Messaging.Messages type = PRIBEVIO.Messaging.Message.TypeFromHeader(bytes, 0);
                loc++;
                int size = (int) PRIBEVIO.Messaging.Message.SizeFromHeader(bytes, 0);
                loc++;
                loc++;
                // A type value of 0 is logged and dropped. The next read is still issued below.
                if ((ushort) type == 0)
                {
                    loc++;
                    PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString788(), Serial, ConnectionType), false, false, false, StringTable.CachedString4(), false);
                }
                else if (type == PRIBEVIO.Messaging.Messages.MultiPacket) // This packet is too long, it arrives fragmented
                {
                    loc++;
                    // For a MultiPacket frame, the size field carries the fragment index, not a
                    // length. lastPacketIndex starts at Int32.MaxValue, so the first fragment
                    // (index 0) also passes this test, because MaxValue + 1 wraps to MinValue,
                    // which differs from 0, and the buffer is reset.
                    if (size != lastPacketIndex + 1) // Detect out of order, missing, or duplicate packets, and discard the whole message
                    {
                        loc++;
                        this.multiPacketBuffer = new byte[0]; // Reset the buffer, something isn't right about the stream
                        loc++;
                    }

                    lastPacketIndex = size; // preserve the received packet index for next iteration
                    loc++;
                    // Only the body after each fragment's own 6-byte header is kept, so the buffer
                    // holds the original message header followed by its body.
                    multiPacketBuffer = concat(this.multiPacketBuffer, bytes, PRIBEVIO.Messaging.Message.HeaderLength); // Append Message Body Portion (Excluding 6 byte header) into the buffer
                    loc++;
                    // Once fragment 0 has been appended, the buffer starts with the inner message
                    // header, so its size field gives the real body length.
                    size = (int) PRIBEVIO.Messaging.Message.SizeFromHeader(this.multiPacketBuffer, 0); // Update the remaining length
                    loc++;
                    // The whole message has arrived once the buffer reaches 6 + size bytes. The
                    // last fragment's padding beyond that length is cut off before dispatch.
                    if (this.multiPacketBuffer.Length >= PRIBEVIO.Messaging.Message.HeaderLength + size)
                    {
                        loc++;
                        // The buffer is not cleared after dispatch. The next message only starts
                        // fresh when a fragment index breaks the sequence, for example when it
                        // arrives with index 0.
                        this.multiPacketBuffer = PRIBEVIO.Device.substr(this.multiPacketBuffer, 0, PRIBEVIO.Messaging.Message.HeaderLength + size); // Clear the buffer of any excess data
                        loc++;
                        PRIBEVIO.Messaging.Message message = new PRIBEVIO.Messaging.Message(this.multiPacketBuffer, 0);
                        loc++;
                        DispatchMessage(this, new Discovery.MessageEventArgs(message)); //Buffered read of whole packet
                        loc++;
                    }
                }
                else
                {
                    loc++;
                    // Short single-packet messages are trimmed to the header plus body. A frame
                    // whose total reaches 63 bytes is passed on with all 63 payload bytes.
                    if (PRIBEVIO.Messaging.Message.HeaderLength + size < PayloadLength)
                    {
                        bytes = PRIBEVIO.Device.substr(bytes, 0, PRIBEVIO.Messaging.Message.HeaderLength + size); // Clear the buffer of any excess data
                    }

                    loc += 20;
                    PRIBEVIO.Messaging.Message message = new PRIBEVIO.Messaging.Message(bytes, 0);
                    loc++;
                    DispatchMessage(this, new Discovery.MessageEventArgs(message)); // Single packet whole read
                    loc++;
                }
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(string.Format("USB report not handled at step {0} {1}: {2}", loc, ToString(false), ex), false, false, false, StringTable.CachedString4(), false);
            }

            try
            {
                // Each callback starts the next read into the same readBuffer. Only one read may
                // be outstanding at a time, or incoming data would overwrite bytes that are still
                // being parsed.
                Info.UsbHidStream.BeginRead(readBuffer, 0, HidReportLength, ReceiveCallback,
                    null); // Just keep starting the next read over and over
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString789(), ex), false, false, false, StringTable.CachedString4(), false);
                // If the next read cannot be started, the stream is closed, so IsHardwareReady
                // becomes false and the writer loop ends.
                CloseProtocol();
            }
        }

        public static async Task<List<PRIBEVIO.DeviceInfo>> GetDevicesAsync()
        {
            if (PRIBEVIO.DeviceAPI.g_LogUSB)
                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1095(), false, false, false, StringTable.CachedString4(), false);
            var loader = new HidDeviceLoader();
            var enumDevices = new List<PRIBEVIO.DeviceInfo>();
            // ProductId6 has no entry in productNames, so devices with that product ID are never
            // enumerated.
            foreach (var vpPair in productNames)
            {
                var cProducts = vpPair.Key;
                var cName = vpPair.Value;
                IEnumerable<HidDevice> candidates = new List<HidDevice>();
                // A product ID is rescanned, up to 40 times at 25 ms apart (about 1 s), while any
                // candidate still lacks manufacturer, product or serial strings. The last set of
                // candidates is used even if the retries run out.
                for (var attempt = 1; attempt <= enumRetries; attempt++)
                {
                    candidates = loader.GetDevices(VendorId, cProducts);
                    var any = false;

                    foreach (var d in candidates)
                    {
                        var ok = IsSupportedDevice(d);
                        // any is set when a device is not yet supported. The loop stops retrying
                        // once every candidate reports all three strings, or when there are none.
                        any |= !ok;
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1096(),
                            attempt, cProducts, cName, ok ? StringTable.GetString1098() : StringTable.GetString1097(), d), false, false, false, StringTable.CachedString4(), false);
                    }

                    if (!any)
                        break;

                    await Task.Delay(enumRetryDelay).ConfigureAwait(false);
                }

                foreach (var device in candidates)
                {
                    try
                    {
                        if (!IsSupportedDevice(device))
                        {
                            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1099() + device.ToString(), false, false, false, StringTable.CachedString4(), false);
                            continue;
                        }
                        else
                            if (PRIBEVIO.DeviceAPI.g_LogUSB)
                            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1100() + device.ToString(), false, false, false, StringTable.CachedString4(), false);

                        // Open and query to make sure its for real
                        var stream = device.Open();
                        // This short delay after Open gives the device time before the first
                        // request is written.
                        await Task.Delay(10).ConfigureAwait(false);
                        // The buffer holds two 63-byte payloads, so ReadResponseAsync can put
                        // together a reply of up to two fragments.
                        Byte[] result = new Byte[126];
                        await WriteMessageAsync(stream, PRIBEVIO.Messaging.Messages.GetDeviceInfoMessage).ConfigureAwait(false);
                        var replyType = await ReadResponseAsync(stream, PRIBEVIO.Messaging.Messages.GetDeviceInfoResponse, 10, result).ConfigureAwait(false);
                        if (replyType == PRIBEVIO.Messaging.Messages.GetDeviceInfoResponse)
                        {
                            Payloads.DeviceInfoMessage deviceReport = new Payloads.DeviceInfoMessage(result);
                            var enum_device = deviceReport.ReadDeviceInfo();
                            enum_device.ConnectionType = PRIBEVIO.ConnectionType.USB;
                            enum_device.UsbHidDevice = device;
                            enum_device.UsbHidStream = stream;
                            // Devices that are still booting are left out of the results, and
                            // their opened stream is not kept.
                            if (enum_device.SystemState == PRIBEVIO.DeviceInfo.SystemStates.SystemBooting)
                            {
                                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1101() + enum_device.ToString(true), false, false, false, StringTable.CachedString4(), false);
                                continue;
                            }

                            // Get the firmware version
                            await WriteMessageAsync(stream, PRIBEVIO.Messaging.Messages.GetVersionMessage).ConfigureAwait(false);
                            replyType = await ReadResponseAsync(stream, PRIBEVIO.Messaging.Messages.GetVersionResponse, 10, result).ConfigureAwait(false);
                            if (replyType == PRIBEVIO.Messaging.Messages.GetVersionResponse)
                            {
                                PRIBEVIO.Messaging.VersionData version = new Payloads.VersionDataResponse(result, 0).ReadVersion();
                                enum_device.Firmware = version.ToString(false, false);
                                enum_device.FirmwareLong = version.ToString(true, false);
                                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1102(), enum_device.ToString(true),
                                    enum_device.SystemState), false, false, false, StringTable.CachedString4(), false);
                                enumDevices.Add(enum_device);
                            }
                            else
                                PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1103() + enum_device.ToString(true), false, false, false, StringTable.CachedString4(), false);
                        }
                        else
                            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1104() + PRIBEVIO.Messaging.Message.ToString(replyType), false, false, false, StringTable.CachedString4(), false);
                    }
                    catch (Exception ef)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1105(), ef), false, false, false, StringTable.CachedString4(), false);
                    }
                }
            }

            if (PRIBEVIO.DeviceAPI.g_LogUSB)
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1106(), enumDevices.Count), false, false, false, StringTable.CachedString4(), false);

            return enumDevices;
        }

        internal static bool IsSupportedDevice(HidDevice device)
        {
            // Confirms we have what looks like a supported device
            return !(String.IsNullOrEmpty(device.Manufacturer)
                     || String.IsNullOrEmpty(device.ProductName)
                     || String.IsNullOrEmpty(device.SerialNumber));
        }

        #region Async sends
        private static async Task WriteFrameAsync(HidStream stream, PRIBEVIO.Messaging.Message message)
        {
            byte[] buf = ToHidReport(message);
            await stream.WriteAsync(buf, 0, buf.Length).ConfigureAwait(false);
        }

        private static async Task WriteMessageAsync(HidStream stream, PRIBEVIO.Messaging.Messages query)
        {
            byte[] buf = ToHidReport(new PRIBEVIO.Messaging.Message(query, 0));
            await stream.WriteAsync(buf, 0, buf.Length).ConfigureAwait(false);
        }

        private static async Task<PRIBEVIO.Messaging.Messages> ReadResponseAsync(HidStream stream, PRIBEVIO.Messaging.Messages myResponse, uint maxTries, byte[] result)
        {
            // result must hold at least one 63-byte payload, because every accepted report copies
            // 63 bytes into it.
            if (result.Length < PayloadLength)
            {
                PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString1107(), result.Length), false, false, false, StringTable.CachedString4(), false);
                return PRIBEVIO.Messaging.Messages.InvalidMessage;
            }

            PRIBEVIO.Messaging.Messages replyType = PRIBEVIO.Messaging.Messages.InvalidMessage;
            uint len = 0; // every read packet has the total packet length in it, parse it out to know how long the packet is
            int br = 0; // bytes copied into the result buffer, track to check for sync errors
            PRIBEVIO.Messaging.Messages com = PRIBEVIO.Messaging.Messages.InvalidMessage;
            uint bytesrec = 0; // how many bytes expected total
            uint srp = 0; // sequence read packets
            // Maximum size of a read is 64 bytes, 6 byte message header, so 57 bytes xlated
            stream.WriteTimeout = 5000;
            stream.ReadTimeout = 5000;
            byte[] read = new byte[HidReportLength];

            try
            {
                for (int i = 0; i < maxTries; i++)
                {
                    replyType = PRIBEVIO.Messaging.Messages.InvalidMessage;
                    await Task.Delay(50).ConfigureAwait(false);
                    int count = 0;
                    try
                    {
                        if (!stream.CanRead)
                        {
                            PRIBEVIO.DeviceAPI.WriteLog(string.Format(StringTable.GetString1108(), br, stream.CanRead), false, false, false, StringTable.CachedString4(), false);
                            return PRIBEVIO.Messaging.Messages.InvalidMessage;
                        }

                        count = await stream.ReadAsync(read, 0, HidReportLength).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1109(), br, ex), false, false, false, StringTable.CachedString4(), false);
                        return PRIBEVIO.Messaging.Messages.InvalidMessage;
                    }

                    if (count == 0)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1110(), false, false, false, StringTable.CachedString4(), false);
                        return PRIBEVIO.Messaging.Messages.InvalidMessage;
                    }

                    // Only full 64-byte reports are accepted. A short read ends the lookup at once
                    // rather than trying again.
                    if (count != HidReportLength)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1111(), count, HidReportLength), false, false, false, StringTable.CachedString4(), false);
                        return PRIBEVIO.Messaging.Messages.InvalidMessage;
                    }

                    // Offset 1 skips the leading report byte of the raw 64-byte read.
                    replyType = PRIBEVIO.Messaging.Message.TypeFromHeader(read, 1);
                    len = PRIBEVIO.Messaging.Message.SizeFromHeader(read, 1);

                    // Every frame's size field, including a fragment index, must be at most 57.
                    // Any larger value aborts the read with InvalidMessage.
                    if (len > FragmentPayloadLength)
                    {
                        PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1112(), (int) (ushort) replyType, replyType, len, count), false, false, false, StringTable.CachedString4(), false);
                        return PRIBEVIO.Messaging.Messages.InvalidMessage;
                    }

                    // A single-frame match is copied whole, 63 bytes of header and payload, into
                    // result starting at 0.
                    if (replyType == myResponse) // Quick return here for system state polling, skip the rest of the format checks
                    {
                        Buffer.BlockCopy(read, 1, result, 0, PayloadLength);
                        return replyType;
                    }

                    // More rigorous filtering and evaluation for this response
                    string calc_response = String.Format(StringTable.GetString1113(), PRIBEVIO.Messaging.Message.ToString(replyType), len, count);
                    if (replyType == PRIBEVIO.Messaging.Messages.MultiPacket)
                    {
                        // In a MultiPacket frame the size field is the fragment index. Fragment 0
                        // also carries the inner message header at offset 7, and that header gives
                        // the type and total length.
                        if (len == 0) // First Packet
                        {
                            com = PRIBEVIO.Messaging.Message.TypeFromHeader(read, 7);
                            bytesrec = PRIBEVIO.Messaging.Message.SizeFromHeader(read, 7);
                        }
                        else // Intermediate packets
                            i--; // don't count this packet as a read attempt

                        calc_response += String.Format(StringTable.GetString1114(), PRIBEVIO.Messaging.Message.ToString(com), bytesrec, len, srp);

                        // A fragment is accepted only if it belongs to the wanted response and its
                        // index equals the count accepted so far. Any gap, repeat or foreign
                        // multi-packet resets the collected state below.
                        if ((com == myResponse) && (len == srp))
                        {
                            // Confirmed that we have a multi-packet matching the response we're looking for
                            if (result.Length < (br + PayloadLength))
                            {
                                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1115(), result.Length, br + PayloadLength, calc_response), false, false, false, StringTable.CachedString4(), false);
                                return PRIBEVIO.Messaging.Messages.InvalidMessage;
                            }
                            // Each accepted fragment is copied as a full 63-byte payload, fragment
                            // header included. So result holds the frames back to back, not the
                            // joined message body.
                            Buffer.BlockCopy(read, 1, result, br, PayloadLength);
                            br += PayloadLength;
                            srp++;
                            // Example: bytesrec = 100 needs br of at least 106. That takes 2
                            // fragments, br = 126, which exactly fills the 126-byte buffer.
                            if (br >= (PRIBEVIO.Messaging.Message.HeaderLength + bytesrec))
                            {
                                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1116(), calc_response, br, bytesrec), false, false, false, StringTable.CachedString4(), false);
                                return com;
                            }

                            PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1117(), calc_response, br, bytesrec), false, false, false, StringTable.CachedString4(), false);
                            continue;
                        }

                        // Throw out multipackets we don't care about
                        com = PRIBEVIO.Messaging.Messages.InvalidMessage;
                        bytesrec = 0;
                        br = 0;
                        srp = 0;
                    }

                    PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1118(), i, myResponse.ToString(), calc_response), false, false, false, StringTable.CachedString4(), false);

                    if (replyType == PRIBEVIO.Messaging.Messages.GetVersionResponse)
                    {
                        Payloads.VersionDataResponse parse = new Payloads.VersionDataResponse(read, 1);
                        PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1119() + parse.FormatVersion(true), false, false, false, StringTable.CachedString4(), false);
                    }
                }
            }
            catch (Exception ex)
            {
                PRIBEVIO.DeviceAPI.WriteLog(String.Format(StringTable.GetString1120(), replyType, ex), false, false, false, StringTable.CachedString4(), false);
                replyType = PRIBEVIO.Messaging.Messages.InvalidMessage;
            }

            PRIBEVIO.DeviceAPI.WriteLog(StringTable.GetString1121() + myResponse.ToString(), false, false, false, StringTable.CachedString4(), false);
            return replyType;
        }

        // Convert a message to a rawbyte[], device end is expecting a 64-byte array on the wire
        private static byte[] ToHidReport(PRIBEVIO.Messaging.Message message)
        {
            int length = message.Data().Length;
            // A message must carry at least its 6-byte header and fit in one 63-byte payload.
            // Longer messages have to go through the fragmenting path in the writer thread.
            if (length < PRIBEVIO.Messaging.Message.HeaderLength)
            {
                throw new Exception(StringTable.GetString790());
            }

            if (length > PayloadLength)
            {
                throw new Exception(StringTable.GetString791());
            }

            byte[] messageBytes = new byte[HidReportLength];
            // Byte 0 holds PayloadLength, not ReportId. The remaining 63 bytes hold the message,
            // and whatever it does not fill stays zero.
            messageBytes[0] = PayloadLength; // Offset +1 so we can send without a leading report ID, but still use the entire device.
            Buffer.BlockCopy(message.Data(), 0, messageBytes, 1, length);
            return messageBytes;
        }

        private static byte[] FromHidReport(byte[] rawMessage)
        {
            int size = rawMessage.Length;
            if (size != HidReportLength)
            {
                throw new Exception(StringTable.GetString792());
            }

            // The leading report byte is dropped, leaving the 63-byte payload, which begins with
            // the 6-byte message header.
            int newSize = size - (ReportIdLength);
            byte[] messageBytes = new byte[newSize];
            Buffer.BlockCopy(rawMessage, 1, messageBytes, 0, newSize);
            return messageBytes;
        }
#endregion
    }
}
