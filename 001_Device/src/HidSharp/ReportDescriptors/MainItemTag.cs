/*
 * Names the main item tags, numbered 0x8 to 0xC; no member has a value below 0x8.
 */
namespace HidSharp.ReportDescriptors
{
	public enum MainItemTag : byte
	{
		Input = 0x8,
		Output = 0x9,
		Collection = 0xA,
		Feature = 0xB,
		EndCollection = 0xC,
	}
}
