namespace nx
{
  /// <summary>
  /// Holds hidden strings by accessor name. The encoded data is not part of this repository, so
  /// each accessor returns a placeholder made of its own name, e.g. "[Dx]".
  /// </summary>
  internal static class rf
  {
    /// <summary>
    /// Each accessor passes its own name, so renaming an accessor also changes the text it returns.
    /// </summary>
    internal static string C()
    {
      return Decode("C");
    }

    internal static string DV()
    {
      return Decode("DV");
    }

    internal static string DW()
    {
      return Decode("DW");
    }

    /// <summary>
    /// DX and Dx are separate accessors because names are case-sensitive: this one returns "[DX]"
    /// and Dx returns "[Dx]".
    /// </summary>
    internal static string DX()
    {
      return Decode("DX");
    }

    internal static string DY()
    {
      return Decode("DY");
    }

    internal static string DZ()
    {
      return Decode("DZ");
    }

    internal static string Du()
    {
      return Decode("Du");
    }

    internal static string Dv()
    {
      return Decode("Dv");
    }

    internal static string Dw()
    {
      return Decode("Dw");
    }

    internal static string Dx()
    {
      return Decode("Dx");
    }

    internal static string Dy()
    {
      return Decode("Dy");
    }

    internal static string Dz()
    {
      return Decode("Dz");
    }

    internal static string Ex()
    {
      return Decode("Ex");
    }

    internal static string cV()
    {
      return Decode("cV");
    }

    internal static string cv()
    {
      return Decode("cv");
    }

    internal static string dA()
    {
      return Decode("dA");
    }

    internal static string dB()
    {
      return Decode("dB");
    }

    internal static string dC()
    {
      return Decode("dC");
    }

    internal static string dD()
    {
      return Decode("dD");
    }

    internal static string da()
    {
      return Decode("da");
    }

    internal static string db()
    {
      return Decode("db");
    }

    internal static string dc()
    {
      return Decode("dc");
    }

    internal static string dd()
    {
      return Decode("dd");
    }

    /// <summary>
    /// The result is always the name in brackets, two characters longer than the name: "Ex" gives
    /// "[Ex]".
    /// </summary>
    private static string Decode(string name)
    {
      return "[" + name + "]";
    }
  }
}
