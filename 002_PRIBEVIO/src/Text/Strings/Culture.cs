namespace Text.Strings
{
	internal class Culture
	{
		/// <summary>
		/// One slot per table index; the highest index read is 19. A slot stays null until its
		/// entry is first decoded.
		/// </summary>
		internal static readonly string[] Cache = new string[20];

		/// <summary>
		/// The encoded string data is not part of this repository, so an entry decodes to a
		/// placeholder made of its index only, e.g. "[11]".
		/// </summary>
		internal static string DecodeString(int index, int offset, int length)
		{
			string text = "[" + index + "]";
			Cache[index] = text;
			return text;
		}

		public static string GetString11()
		{
			return Culture.Cache[11] ?? Culture.DecodeString(11, 0, 0);
		}

		public static string GetString18()
		{
			return Culture.Cache[18] ?? Culture.DecodeString(18, 0, 0);
		}

		public static string GetString19()
		{
			return Culture.Cache[19] ?? Culture.DecodeString(19, 0, 0);
		}
	}
}
