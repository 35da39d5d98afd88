/*
 * Names the four item types Main, Global, Local and Reserved, numbered 0 to 3.
 */
namespace HidSharp.ReportDescriptors
{
	public enum ItemType : byte
	{
		Main = 0x0,
		Global = 0x1,
		Local = 0x2,
		Reserved = 0x3,
	}
}
