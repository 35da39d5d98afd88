/*
 * Names length and angle units; values 1 to 4 line up with the UnitSystem members of the same
 * number.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum LengthUnit
	{
		None = 0,
		Centimeter = 1,
		Radians = 2,
		Inch = 3,
		Degrees = 4,
	}
}
