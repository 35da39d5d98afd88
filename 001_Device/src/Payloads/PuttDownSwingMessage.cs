/*
 * Maps a putt swing payload to and from PuttDownSwingData: eleven 4-byte fields starting at offset
 * 6, followed by a single algorithm byte. ReadSwingData and WriteSwingData walk the same offsets
 * in the same order, so any layout change has to be made in both.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class PuttDownSwingMessage : Message
  {
    public const Messages MessageKind = Messages.PuttDownSwingDataMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public PuttDownSwingMessage(byte[] data)
      : base(data, 0)
    {
    }

    public PuttDownSwingMessage()
      : this(null)
    {
      // 45 bytes: two uints and nine floats at 4 bytes each (44), plus the one-byte algorithm
      // code.
      this.Initialize(Messages.PuttDownSwingDataMessage, 45U);
    }

    /// <summary>
    /// Get all data from this message.
    /// </summary>
    public PuttDownSwingData ReadSwingData()
    {
      PuttDownSwingData puttDownSwingData = new PuttDownSwingData();
      int index = 6;
      puttDownSwingData.TimeSinceContactMS = this.ToUInt32(index);
      int num1 = index + 4;
      puttDownSwingData.ShotNumber = this.ToUInt32(num1);
      int num2 = num1 + 4;
      puttDownSwingData.ClubSpeedMPH = this.ToFloat(num2);
      int num3 = num2 + 4;
      // This layout has no at-impact speed, FAxis or effective-loft field. Offsets from here on
      // differ from ClubDataMessage2, for example VerticalPathDeg at 18 here against 22 there.
      puttDownSwingData.VerticalPathDeg = this.ToFloat(num3);
      int num4 = num3 + 4;
      puttDownSwingData.HorizontalPathDeg = this.ToFloat(num4);
      int num5 = num4 + 4;
      puttDownSwingData.FaceAngleDeg = this.ToFloat(num5);
      int num6 = num5 + 4;
      puttDownSwingData.LieDeg = this.ToFloat(num6);
      int num7 = num6 + 4;
      puttDownSwingData.LoftDeg = this.ToFloat(num7);
      int num8 = num7 + 4;
      puttDownSwingData.HorizontalImpact_mm = this.ToFloat(num8);
      int num9 = num8 + 4;
      puttDownSwingData.VerticalImpact_mm = this.ToFloat(num9);
      int num10 = num9 + 4;
      puttDownSwingData.ClosingRateDegSec = this.ToFloat(num10);
      int num11 = num10 + 4;
      // The byte lands at 6 + 11 × 4 = 50. The enum cast does not check that it names a defined
      // AlgorithmType, so unknown codes pass through as raw numbers.
      puttDownSwingData.Algorithm = (PuttDownSwingData.AlgorithmType) this.ToByte(num11);
      return puttDownSwingData;
    }

    /// <summary>
    /// Set all data from this message.
    /// </summary>
    public void WriteSwingData(PuttDownSwingData swingData)
    {
      int index = 6;
      this.SetField(swingData.TimeSinceContactMS, index);
      int num1 = index + 4;
      this.SetField(swingData.ShotNumber, num1);
      int num2 = num1 + 4;
      this.SetField(swingData.ClubSpeedMPH, num2);
      int num3 = num2 + 4;
      this.SetField(swingData.VerticalPathDeg, num3);
      int num4 = num3 + 4;
      this.SetField(swingData.HorizontalPathDeg, num4);
      int num5 = num4 + 4;
      this.SetField(swingData.FaceAngleDeg, num5);
      int num6 = num5 + 4;
      this.SetField(swingData.LieDeg, num6);
      int num7 = num6 + 4;
      this.SetField(swingData.LoftDeg, num7);
      int num8 = num7 + 4;
      this.SetField(swingData.HorizontalImpact_mm, num8);
      int num9 = num8 + 4;
      this.SetField(swingData.VerticalImpact_mm, num9);
      int num10 = num9 + 4;
      this.SetField(swingData.ClosingRateDegSec, num10);
      int num11 = num10 + 4;
      // The enum is narrowed to one byte, so only the low 8 bits of its numeric value are stored.
      this._buffer[num11] = (byte) swingData.Algorithm;
    }
  }
}
