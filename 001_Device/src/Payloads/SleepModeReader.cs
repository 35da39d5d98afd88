using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SleepModeReader : Message
  {
    public const Messages MessageKind = Messages.GetSleepModeResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SleepModeReader(byte[] data)
      : base(data, 0)
    {
    }

    public SleepModeReader()
      : this(null)
    {
      this.Initialize(Messages.GetSleepModeResponse, 1U);
    }

    public SleepMode GetSleepMode()
    {
      // Only byte value 1 means sleep off. 0 and any other value read as sleep on, tracker powered
      // down.
      return this._buffer[6] == 1 ? SleepMode.SleepModeOffAndPeripheralsPoweredOn : SleepMode.SleepModeOnAndTrackerPoweredDown;
    }
  }
}
