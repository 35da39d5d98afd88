/*
 * Decodes and encodes a status payload. Bytes 6 to 8 hold ball status, handedness and mode, byte 9
 * holds a ball count, and up to five ball positions follow in 8-byte slots from byte 10. Optional
 * putting-mode and speed-training bytes sit at 50 and 51. ReadStatus fills the single cached
 * StatusData that GetStatus returns, so callers share it and see later re-reads. WriteStatus
 * writes the same layout and skips the optional bytes when PayloadSize is too small.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using System.Collections.Generic;

namespace Payloads
{
    internal class StatusMessage : Message
    {
        public const Messages MessageId = Messages.StatusChangedMessage;

        internal uint PayloadSize;

        public StatusMessage() : this(null)
        {
            Initialize(Messages.StatusChangedMessage, 46u);
            PayloadSize = SizeFromHeader();
        }

        /// <summary>
        /// The byte-array constructor initializes this before its body runs, so ReadStatus always
        /// has an instance to fill.
        /// </summary>
        private StatusData status = new StatusData();

        public StatusMessage(byte[] data) : base(data, 0)
        {
            ReadStatus();
        }

        internal void ReadStatus()
        {
            PayloadSize = SizeFromHeader();
            status.Status = (StatusData.BallStatus)_buffer[6];
            status.Handedness = (StatusData.ShotDirection)_buffer[7];
            byte mode = _buffer[8];
            // Mode 2 is a special value that means ball-only with speed training on.
            if (mode == 2)
            {
                DeviceAPI.WriteLog(StringTable.CachedString1060(), false, false, false, StringTable.CachedString4(), false);
                status.BallClubMode = StatusData.ClubMode.BallOnly;
                status.SpeedTrainingMode = true;
            }
            else
            {
                // Other modes use only the low bit, so 3 reads as mode 1.
                status.BallClubMode = (StatusData.ClubMode)(byte)(mode & 1);
                status.SpeedTrainingMode = false;
            }
            ReadBalls();
            status.PuttingMode = StatusData.PuttMode.Disabled;
            // Shorter buffers lack these bytes; putting mode then stays Disabled, and speed
            // training keeps the value set from the mode byte.
            if (_buffer.Length >= 51)
            {
                status.PuttingMode = (StatusData.PuttMode)_buffer[50];
            }
            // When present, byte 51 overrides the speed-training flag derived from mode 2.
            if (_buffer.Length >= 52)
            {
                status.SpeedTrainingMode = _buffer[51] != 0;
            }
        }

        public void ReadBalls()
        {
            // Clearing rather than replacing keeps the same list object, so a caller holding
            // status.Balls sees the new contents.
            if (status.Balls == null)
            {
                status.Balls = new List<HitZoneData.PixelPoint>();
            }
            else
            {
                status.Balls.Clear();
            }
            // Counts above five are logged and capped, so a count of 7 reads only five slots.
            uint count = _buffer[9];
            if (count > 5)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString1061(), count), false, false, false, StringTable.CachedString4(), false);
                count = 5u;
            }
            for (int i = 0; i < count; i++)
            {
                HitZoneData.PixelPoint item = new HitZoneData.PixelPoint
                {
                    X = (ushort)ToUInt32(10 + 8 * i),
                    Y = (ushort)ToUInt32(14 + 8 * i)
                };
                status.Balls.Add(item);
            }
        }

        public StatusData GetStatus()
        {
            return status;
        }

        public override string ToString()
        {
            return GetStatus().ToString();
        }

        internal void WriteStatus(StatusData data)
        {
            _buffer[6] = (byte)data.Status;
            _buffer[7] = (byte)data.Handedness;
            // The enum is written as it stands, so speed training is not folded into mode 2 here;
            // it only goes to byte 51.
            _buffer[8] = (byte)data.BallClubMode;
            uint count = (uint)data.Balls.Count;
            if (count > 5)
            {
                count = 5u;
            }
            _buffer[9] = (byte)count;
            for (int i = 0; i < count; i++)
            {
                SetField(data.Balls[i].X, 10 + 8 * i);
                SetField(data.Balls[i].Y, 14 + 8 * i);
            }
            // A PayloadSize of 45 reaches byte 50 and 46 reaches byte 51, since the payload starts
            // at 6.
            if (PayloadSize >= 45)
            {
                _buffer[50] = (byte)data.PuttingMode;
            }
            if (PayloadSize >= 46)
            {
                _buffer[51] = (byte)(data.SpeedTrainingMode ? 1 : 0);
            }
        }
    }
}
