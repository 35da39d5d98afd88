/*
 * Holds a snapshot of device status (ball detection state, handedness, club and putt modes, a
 * speed-training flag and detected ball pixel positions) and renders it as text through
 * string-table format strings. Two small classes each hold a single string value, a session ID and
 * a device docket.
 */
using System.Collections.Generic;
using App.Text;

namespace PRIBEVIO
{
    public class StatusData
    {
        /// <summary>
        /// Byte-backed with explicit values 0 to 3, so each status fits in one byte and keeps its
        /// number even if members are reordered.
        /// </summary>
        public enum BallStatus : byte
        {
            NoBalls         = 0,
            OneOrMoreBalls  = 1,
            LockedOnBall    = 2,
            BallLaunched    = 3
        }
        public enum ShotDirection : byte
        {
            RightHanded,
            LeftHanded
        };
        public enum ClubMode : byte
        {
            BallOnly,
            BallAndClub,
        }
        public enum PuttMode : byte
        {
            Disabled,
            Enabled
        }
        private BallStatus _status;
        public BallStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
        private ShotDirection _handedness;
        public ShotDirection Handedness
        {
            get { return _handedness; }
            set { _handedness = value; }
        }
        private ClubMode _ballClubMode;
        public ClubMode BallClubMode
        {
            get { return _ballClubMode; }
            set { _ballClubMode = value; }
        }
        /// <summary>
        /// ToString reads Count directly, so this must be set to a list, possibly empty, before
        /// formatting.
        /// </summary>
        private List<HitZoneData.PixelPoint> _balls;
        public List<HitZoneData.PixelPoint> Balls
        {
            get { return _balls; }
            set { _balls = value; }
        }

        private PuttMode _puttingMode;
        public PuttMode PuttingMode
        {
            get { return _puttingMode; }
            set { _puttingMode = value; }
        }

        private bool _speedTrainingMode;
        public bool SpeedTrainingMode
        {
            get { return _speedTrainingMode; }
            set { _speedTrainingMode = value; }
        }

        public override string ToString()
        {
            // The table format string receives five arguments in this order, and the boolean flag
            // is shown as one of two table strings rather than True or False.
            string result =
                string.Format( StringTable.StringAt699(),

                    Status,
                    Handedness,
                    BallClubMode,
                    PuttingMode,
                    SpeedTrainingMode ? StringTable.StringAt700() : StringTable.CachedString4()
                    );
            // With an empty list, neither the header nor any coordinates are appended. Otherwise
            // each ball adds one X,Y entry, so two balls add two entries after the header.
            if (Balls.Count > 0)
            {
                result += StringTable.StringAt701();
                for (int i = 0; i < Balls.Count; i++)
                {
                    result += string.Format(StringTable.StringAt702(), Balls[i].X, Balls[i].Y);
                }
            }

            return result;
        }
    }
    public class ExchangeDeviceKeyResponse
    {
        private string _sessionid;

        public string SessionID { get => this._sessionid; set => this._sessionid = value; }
    }
    public class DeviceDocketResponse
    {
        private string _deviceDocket;

        public string DeviceDocket { get => this._deviceDocket; set => this._deviceDocket = value; }
    }
}
