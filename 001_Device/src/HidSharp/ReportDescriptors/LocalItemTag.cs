/*
 * Names the tag values of local report descriptor items; no member has the value 0x6, so the
 * numbering jumps from 0x5 to 0x7.
 */
namespace HidSharp.ReportDescriptors
{
	public enum LocalItemTag : byte
	{
		Usage = 0x0,
		UsageMinimum = 0x1,
		UsageMaximum = 0x2,
		DesignatorIndex = 0x3,
		DesignatorMinimum = 0x4,
		DesignatorMaximum = 0x5,
		StringIndex = 0x7,
		StringMinimum = 0x8,
		StringMaximum = 0x9,
		Delimiter = 0xA,
	}
}
