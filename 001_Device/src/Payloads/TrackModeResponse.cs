/*
 * Decodes a track-mode reply whose 4-byte field at byte 6 holds a response code. Applied is true
 * when that code is Success or ModeAlreadySet.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class TrackModeResponse : Message
    {
        public const Messages MessageId = Messages.SetTrackModeResponse;

        private bool applied;

        public TrackModeResponse() : this(null)
        {
            Initialize(Messages.SetTrackModeResponse, 4u);
        }

        /// <summary>
        /// The code stays InvalidParam, with Applied false, when the object is built without data.
        /// </summary>
        private Response responseCode = Response.InvalidParam;

        public TrackModeResponse(byte[] data) : base(data, 0)
        {
            if (data == null)
            {
                return;
            }
            // The field is truncated to 16 bits before the enum cast.
            Response response = (Response)(ushort)ToUInt32(6);
            ResponseCode = response;
            // An already-set mode counts as applied, the same as a fresh success.
            if (ResponseCode == Response.Success || ResponseCode == Response.ModeAlreadySet)
            {
                Applied = true;
            }
            else
            {
                Applied = false;
            }
        }

        public Response ResponseCode
        {
            get
            {
                return responseCode;
            }
            private set
            {
                responseCode = value;
            }
        }

        public bool Applied
        {
            get
            {
                return applied;
            }
            private set
            {
                applied = value;
            }
        }
    }
}
