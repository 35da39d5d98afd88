/*
 * Maps a fixed 56-byte club-data payload to and from a ClubData object. ReadClubData pulls
 * fourteen 4-byte fields from the buffer, starting at offset 6, and WriteClubData stores them back
 * in the same order. Both methods share one layout, so a field moved in one must be moved in the
 * other.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class ClubDataMessage2 : Message
  {
    public const Messages MessageKind = Messages.ClubDataMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public ClubDataMessage2(byte[] data)
      : base(data, 0)
    {
    }

    public ClubDataMessage2()
      : this(null)
    {
      // 56 is the payload size: two uint fields plus twelve floats, each 4 bytes wide, gives 14 ×
      // 4 = 56.
      this.Initialize(Messages.ClubDataMessage, 56U);
    }

    /// <summary>
    /// Get all data from this message.
    /// </summary>
    public ClubData ReadClubData()
    {
      ClubData clubData = new ClubData();
      // Offsets advance by 4 from 6. The last field, ClosingRateDegSec, sits at 6 + 13 × 4 = 58
      // and ends at byte 61.
      int index = 6;
      clubData.TimeSinceContactMS = this.ToUInt32(index);
      int num1 = index + 4;
      clubData.ShotNumber = this.ToUInt32(num1);
      int num2 = num1 + 4;
      // From here on every field is read as a float; only the first two are unsigned integers.
      clubData.ClubSpeedMPH = this.ToFloat(num2);
      int num3 = num2 + 4;
      clubData.ClubSpeedAtImpactMPH = this.ToFloat(num3);
      int num4 = num3 + 4;
      clubData.VerticalPathDeg = this.ToFloat(num4);
      int num5 = num4 + 4;
      clubData.HorizontalPathDeg = this.ToFloat(num5);
      int num6 = num5 + 4;
      clubData.FaceAngleDeg = this.ToFloat(num6);
      int num7 = num6 + 4;
      clubData.LieDeg = this.ToFloat(num7);
      int num8 = num7 + 4;
      clubData.LoftDeg = this.ToFloat(num8);
      int num9 = num8 + 4;
      clubData.HorizontalImpact_mm = this.ToFloat(num9);
      int num10 = num9 + 4;
      clubData.VerticalImpact_mm = this.ToFloat(num10);
      int num11 = num10 + 4;
      clubData.FAxisDeg = this.ToFloat(num11);
      int num12 = num11 + 4;
      clubData.EffectiveLoftDeg = this.ToFloat(num12);
      int num13 = num12 + 4;
      clubData.ClosingRateDegSec = this.ToFloat(num13);
      return clubData;
    }

    /// <summary>
    /// Set all data from this message.
    /// </summary>
    public void WriteClubData(ClubData clubData)
    {
      // The order and offsets must match ReadClubData exactly, or values read back land in the
      // wrong properties. The buffer must reach byte 61 for the last field.
      int index = 6;
      this.SetField(clubData.TimeSinceContactMS, index);
      int num1 = index + 4;
      this.SetField(clubData.ShotNumber, num1);
      int num2 = num1 + 4;
      this.SetField(clubData.ClubSpeedMPH, num2);
      int num3 = num2 + 4;
      this.SetField(clubData.ClubSpeedAtImpactMPH, num3);
      int num4 = num3 + 4;
      this.SetField(clubData.VerticalPathDeg, num4);
      int num5 = num4 + 4;
      this.SetField(clubData.HorizontalPathDeg, num5);
      int num6 = num5 + 4;
      this.SetField(clubData.FaceAngleDeg, num6);
      int num7 = num6 + 4;
      this.SetField(clubData.LieDeg, num7);
      int num8 = num7 + 4;
      this.SetField(clubData.LoftDeg, num8);
      int num9 = num8 + 4;
      this.SetField(clubData.HorizontalImpact_mm, num9);
      int num10 = num9 + 4;
      this.SetField(clubData.VerticalImpact_mm, num10);
      int num11 = num10 + 4;
      this.SetField(clubData.FAxisDeg, num11);
      int num12 = num11 + 4;
      this.SetField(clubData.EffectiveLoftDeg, num12);
      int num13 = num12 + 4;
      this.SetField(clubData.ClosingRateDegSec, num13);
    }
  }
}
