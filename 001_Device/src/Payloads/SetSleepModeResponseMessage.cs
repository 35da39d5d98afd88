using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SetSleepModeResponseMessage : Message
  {
    public const Messages MessageKind = Messages.SetSleepModeResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SetSleepModeResponseMessage(byte[] data)
      : base(data, 0)
    {
    }

    public SetSleepModeResponseMessage()
      : this(null)
    {
      this.Initialize(Messages.SetSleepModeResponse, 1U);
    }

    public SetSleepModeResponseResult GetResult()
    {
      // A single byte read as a Response code. Success and ModeAlreadySet both report OK; every
      // other value, including unknown ones, reports ERROR.
      switch ((Response) this._buffer[6])
      {
        case Response.Success:
        case Response.ModeAlreadySet:
          return SetSleepModeResponseResult.OK;
        default:
          return SetSleepModeResponseResult.ERROR;
      }
    }
  }
}
