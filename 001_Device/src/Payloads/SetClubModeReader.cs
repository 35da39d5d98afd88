/*
 * Decodes the 4-byte response code of a set-club-mode reply at offset 6 into a success flag. The
 * constructor and SetResponseCode keep that flag in step with the code.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SetClubModeReader : Message
  {
    public const Messages MessageKind = Messages.SetClubModeResponse;
    private uint responseCode;
    private bool succeeded;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SetClubModeReader(byte[] data)
      : base(data, 0)
    {
      this.responseCode = this.ToUInt32(6);
      this.EvaluateResponse();
    }

    /// <summary>
    /// This constructor skips decoding, so responseCode stays 0 and succeeded stays false until
    /// SetResponseCode is called.
    /// </summary>
    public SetClubModeReader()
      : base(Messages.SetClubModeResponse, 4U)
    {
    }

    public void EvaluateResponse()
    {
      // Only the low 16 bits pick the Response value; for example, 0x00010001 is treated like 1.
      Response response = (Response) (ushort) this.responseCode;
      if (response == Response.Success || response == Response.ModeAlreadySet)
        this.succeeded = true;
      else
        this.succeeded = false;
      // Code 1 returns without logging; every other code is logged.
      if (this.responseCode == 1U)
        return;
      string str = this.succeeded ? StringTable.StringAt398() : StringTable.StringAt403();
      DeviceAPI.WriteLog(string.Format(StringTable.GetString1054(), (int) (ushort) response, this.responseCode, str), false, false, false, StringTable.CachedString4(), false);
    }

    public uint GetResponseCode()
    {
      return this.responseCode;
    }

    public void SetResponseCode(uint code)
    {
      // Updates the field and the buffer together, then re-evaluates, so IsSuccess matches the
      // stored bytes.
      this.responseCode = code;
      this.SetField(code, 6);
      this.EvaluateResponse();
    }

    public bool IsSuccess()
    {
      return this.succeeded;
    }
  }
}
