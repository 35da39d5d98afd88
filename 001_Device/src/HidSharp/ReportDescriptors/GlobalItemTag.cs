/*
 * Names the tag values of global report descriptor items, from UsagePage at 0x0 through Pop at
 * 0xB.
 */
namespace HidSharp.ReportDescriptors
{
	public enum GlobalItemTag : byte
	{
		UsagePage = 0x0,
		LogicalMinimum = 0x1,
		LogicalMaximum = 0x2,
		PhysicalMinimum = 0x3,
		PhysicalMaximum = 0x4,
		UnitExponent = 0x5,
		Unit = 0x6,
		ReportSize = 0x7,
		ReportID = 0x8,
		ReportCount = 0x9,
		Push = 0xA,
		Pop = 0xB,
	}
}
