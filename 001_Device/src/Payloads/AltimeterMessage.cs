using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class AltimeterMessage : Message
  {
    public const Messages MessageKind = Messages.GetAltimeterResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public AltimeterMessage(byte[] data)
      : base(data, 0)
    {
    }

    public AltimeterMessage()
      : this(null)
    {
      // 17 = three floats (12) + BarometerEnabled uint32 (4) + raw-data flag byte (1).
      this.Initialize(Messages.GetAltimeterResponse, 17U);
    }

    /// <summary>
    /// Get all data from this message.
    /// </summary>
    public AltimeterData ReadAltimeterData()
    {
      AltimeterData altimeterData = new AltimeterData()
      {
        AltitudeFt = this.ToFloat(6),
        PressureMbar = this.ToFloat(10),
        TemperatureDegC = this.ToFloat(14)
      };
      // Shorter payloads carry only the three floats. The barometer then counts as enabled (1),
      // with raw data off.
      if (this.SizeFromHeader() >= 17U)
      {
        altimeterData.BarometerEnabled = this.ToUInt32(18);
        altimeterData.BarometerRawData = this.ToByte(22) != 0;
      }
      else
      {
        altimeterData.BarometerEnabled = 1U;
        altimeterData.BarometerRawData = false;
      }
      return altimeterData;
    }

    /// <summary>
    /// Set the altimeter data.
    /// </summary>
    public void WriteAltimeterData(AltimeterData altimeterData)
    {
      int index = 6;
      this.SetField(altimeterData.AltitudeFt, index);
      int num1 = index + 4;
      this.SetField(altimeterData.PressureMbar, num1);
      int num2 = num1 + 4;
      this.SetField(altimeterData.TemperatureDegC, num2);
      int num3 = num2 + 4;
      this.SetField(altimeterData.BarometerEnabled, num3);
      int num4 = num3 + 4;
      // The raw-data flag is one byte at offset 6 + 16 = 22; any nonzero value reads back as true.
      this.Data()[num4] = altimeterData.BarometerRawData ? (byte) 1 : (byte) 0;
    }

    /// <summary>
    /// Get all the data from this message as a string.
    /// </summary>
    public override string ToString()
    {
      return this.ReadAltimeterData().ToString();
    }
  }
}
