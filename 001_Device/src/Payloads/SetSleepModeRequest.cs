/*
 * Sleep-mode request with a one-byte payload at byte 6, where 1 maps to
 * SleepModeOffAndPeripheralsPoweredOn and 2 maps to SleepModeOnAndTrackerPoweredDown.
 */
using PRIBEVIO.Messaging;
using System;

namespace Payloads
{
    internal class SetSleepModeRequest : Message
    {
        public const Messages MessageId = Messages.SetSleepModeMessage;

        public SetSleepModeRequest() : this(null)
        {
            Initialize(Messages.SetSleepModeMessage, 1u);
        }

        public SetSleepModeRequest(byte[] data) : base(data, 0)
        {
        }

        public SleepMode SleepMode
        {
            get
            {
                if (_buffer[6] == 1)
                {
                    return SleepMode.SleepModeOffAndPeripheralsPoweredOn;
                }
                if (_buffer[6] == 2)
                {
                    return SleepMode.SleepModeOnAndTrackerPoweredDown;
                }
                // Any other byte, such as 0, throws instead of returning a default mode.
                throw new Exception();
            }
            set
            {
                // Every value other than the peripherals-on mode is written as 2.
                if (value == SleepMode.SleepModeOffAndPeripheralsPoweredOn)
                {
                    _buffer[6] = 1;
                }
                else
                {
                    _buffer[6] = 2;
                }
            }
        }
    }
}
