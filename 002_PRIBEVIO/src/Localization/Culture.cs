namespace Localization
{
	internal class Culture
	{
		/// <summary>
		/// One slot per accessor. A slot stays null until its entry is first decoded.
		/// </summary>
		internal static readonly string[] Cache = new string[5];

		/// <summary>
		/// The encoded string data is not part of this repository, so an entry decodes to a
		/// placeholder made of its accessor's name, e.g. "[aB]".
		/// </summary>
		internal static string DecodeString(int index, string name)
		{
			string text = "[" + name + "]";
			Cache[index] = text;
			return text;
		}

		public static string aA()
		{
			return Culture.Cache[0] ?? Culture.DecodeString(0, "aA");
		}

		public static string aa()
		{
			return Culture.Cache[1] ?? Culture.DecodeString(1, "aa");
		}

		public static string aB()
		{
			return Culture.Cache[2] ?? Culture.DecodeString(2, "aB");
		}

		public static string ab()
		{
			return Culture.Cache[3] ?? Culture.DecodeString(3, "ab");
		}

		public static string ad()
		{
			return Culture.Cache[4] ?? Culture.DecodeString(4, "ad");
		}
	}
}
