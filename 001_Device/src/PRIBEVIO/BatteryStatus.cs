/*
 * Holds one battery reading: charge percentage, charging state, voltage, current, temperature,
 * estimated life in hours, power use, a status text and five flags. Every setter is internal, so
 * only code in this assembly fills it in, while outside code reads it through the public getters
 * and ToString.
 */
namespace PRIBEVIO
{
  public class BatteryStatus
  {
    private byte chargePct;
    private bool isCharging;
    private float voltage;
    private float tempC;
    private float estimatedLifeH;
    private float consumptionW;
    private string statusText;
    /// <summary>
    /// Current has no property wrapper, and ToString reads this field directly, placing it between
    /// Voltage and ConsumptionW.
    /// </summary>
    internal float Current;
    internal bool Flag1;
    internal bool Flag2;
    internal bool Flag3;
    internal bool Flag4;
    internal bool Flag5;

    public BatteryStatus() { }

    public byte ChargePct
    {
      get { return chargePct; }
      internal set { chargePct = value; }
    }

    public bool IsCharging
    {
      get { return isCharging; }
      internal set { isCharging = value; }
    }

    public float Voltage
    {
      get { return voltage; }
      internal set { voltage = value; }
    }

    public float TempC
    {
      get { return tempC; }
      internal set { tempC = value; }
    }

    public float EstimatedLifeH
    {
      get { return this.estimatedLifeH; }
      internal set { this.estimatedLifeH = value; }
    }

    public float ConsumptionW
    {
      get { return this.consumptionW; }
      internal set { this.consumptionW = value; }
    }

    internal string GetStatusText()
    {
      return this.statusText;
    }

    internal void SetStatusText(string d)
    {
      this.statusText = d;
    }

    /// <summary>
    /// Appends one piece per flag in order Flag1 to Flag5, taking nx.rf.cv when the flag is set and
    /// nx.rf.cV when clear. If the joined text differs from nx.rf.Du, nx.rf.DV is added at the end.
    /// </summary>
    internal string GetFlagString()
    {
      string d = string.Empty;
      d += (this.Flag1 ? nx.rf.cv() : nx.rf.cV());
      d += (this.Flag2 ? nx.rf.cv() : nx.rf.cV());
      d += (this.Flag3 ? nx.rf.cv() : nx.rf.cV());
      d += (this.Flag4 ? nx.rf.cv() : nx.rf.cV());
      d += (this.Flag5 ? nx.rf.cv() : nx.rf.cV());
      if (d != nx.rf.Du())
      {
        d += nx.rf.DV();
      }
      return d;
    }

    public override string ToString()
    {
      // Joins three formatted segments; the third one also gets TempC converted as 1.8 × TempC +
      // 32 in double precision, so 25 gives 77.
      return string.Format(nx.rf.Dv(), (object)this.ChargePct, (object)(this.IsCharging ? nx.rf.DW() : nx.rf.C())) + string.Format(nx.rf.Dw(), (object)this.Voltage, (object)this.Current, (object)this.ConsumptionW) + string.Format(nx.rf.DX(), new object[4] { this.TempC, (object)(1.8 * (double) this.TempC + 32.0), (object)this.EstimatedLifeH, (object)this.GetStatusText() });
    }
  }
}
