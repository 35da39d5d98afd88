/*
 * Converts DeviceInfo.DeviceTypes values to and from strings taken from nx.rf, and groups device
 * types by the firmware they share. ToModelName and ParseDeviceType pair each of the same eight
 * types with the same nx.rf method. GetFirmwareType and GetFirmwareName both treat GC3, LaunchPro,
 * GC3S and LPi as one group.
 */
namespace PRIBEVIO
{
  public static class Extensions
  {
    /// <summary>
    /// Returns null for any type without a case, including Unknown, GC2 and GCQuadRE.
    /// </summary>
    internal static string ToModelName(this DeviceInfo.DeviceTypes type)
    {
      switch (type)
      {
        case DeviceInfo.DeviceTypes.GC3:
          return nx.rf.Dx();

        case DeviceInfo.DeviceTypes.LaunchPro:
          return nx.rf.DY();

        case DeviceInfo.DeviceTypes.GC3S:
          return nx.rf.Dy();

        case DeviceInfo.DeviceTypes.LPi:
          return nx.rf.DZ();

        case DeviceInfo.DeviceTypes.Falcon:
          return nx.rf.Dz();

        case DeviceInfo.DeviceTypes.GCQuad:
          return nx.rf.dA();

        case DeviceInfo.DeviceTypes.QuadMAX:
          return nx.rf.da();

        case DeviceInfo.DeviceTypes.GCHawk:
          return nx.rf.dB();

        default:
          return null;
      }
    }

    /// <summary>
    /// Hashes the string first and compares it with the nx.rf name only inside the matching hash
    /// case, so at most one full string comparison runs. Null input, a hash with no case, or a
    /// mismatch under a matching hash all fall through to Unknown.
    /// </summary>
    internal static DeviceInfo.DeviceTypes ParseDeviceType(this string str)
    {
      if (str != null)
      {
        switch (global::Discovery.FnvHasher.ComputeHash(str))
        {
          case 913892040:
            if (str == nx.rf.Dz())
            {
              return DeviceInfo.DeviceTypes.Falcon;
            }
            break;

          case 1228020493:
            if (str == nx.rf.DY())
            {
              return DeviceInfo.DeviceTypes.LaunchPro;
            }
            break;

          case 2336862933:
            if (str == nx.rf.Dy())
            {
              return DeviceInfo.DeviceTypes.GC3S;
            }
            break;

          case 2489675864:
            if (str == nx.rf.DZ())
            {
              return DeviceInfo.DeviceTypes.LPi;
            }
            break;

          case 4226538148:
            if (str == nx.rf.Dx())
            {
              return DeviceInfo.DeviceTypes.GC3;
            }
            break;

          case 37342944:
            if (str == nx.rf.dA())
            {
              return DeviceInfo.DeviceTypes.GCQuad;
            }
            break;

          case 118510574:
            if (str == nx.rf.dB())
            {
              return DeviceInfo.DeviceTypes.GCHawk;
            }
            break;

          case 1496605552:
            if (str == nx.rf.da())
            {
              return DeviceInfo.DeviceTypes.QuadMAX;
            }
            break;
        }
      }
      return DeviceInfo.DeviceTypes.Unknown;
    }

    /// <summary>
    /// The four GC3-family types map to GC3, and GC2 and GCQuadRE map to Unknown. Every other
    /// value, including Unknown, comes back unchanged, so LPi gives GC3 while Falcon gives Falcon.
    /// </summary>
    public static DeviceInfo.DeviceTypes GetFirmwareType(this DeviceInfo.DeviceTypes type)
    {
      switch (type)
      {
        case DeviceInfo.DeviceTypes.GC3:
        case DeviceInfo.DeviceTypes.LaunchPro:
        case DeviceInfo.DeviceTypes.GC3S:
        case DeviceInfo.DeviceTypes.LPi:
          return DeviceInfo.DeviceTypes.GC3;

        case DeviceInfo.DeviceTypes.GC2:
        case DeviceInfo.DeviceTypes.GCQuadRE:
          return DeviceInfo.DeviceTypes.Unknown;

        default:
          return type;
      }
    }

    /// <summary>
    /// The GC3-family types share the one name from nx.rf.dD, matching how GetFirmwareType groups
    /// them. Any type without a case yields null.
    /// </summary>
    internal static string GetFirmwareName(this DeviceInfo.DeviceTypes type)
    {
      switch (type)
      {
        case DeviceInfo.DeviceTypes.GCQuad:
          return nx.rf.db();

        case DeviceInfo.DeviceTypes.QuadMAX:
          return nx.rf.dC();

        case DeviceInfo.DeviceTypes.GCHawk:
          return nx.rf.dc();

        case DeviceInfo.DeviceTypes.GC3:
        case DeviceInfo.DeviceTypes.LaunchPro:
        case DeviceInfo.DeviceTypes.GC3S:
        case DeviceInfo.DeviceTypes.LPi:
          return nx.rf.dD();

        case DeviceInfo.DeviceTypes.Falcon:
          return nx.rf.dd();

        default:
          return null;
      }
    }
  }
}
