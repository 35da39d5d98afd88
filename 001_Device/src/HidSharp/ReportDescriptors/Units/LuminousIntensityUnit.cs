/*
 * Names luminous intensity units: None is 0 and Candela is 1.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum LuminousIntensityUnit
	{
		None = 0,
		Candela = 1,
	}
}
