/*
 * Names unit systems: None is 0, SI is 1 and 2, and English is 3 and 4, each pair linear then
 * rotation.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum UnitSystem
	{
		None = 0,
		SILinear = 1,
		SIRotation = 2,
		EnglishLinear = 3,
		EnglishRotation = 4,
	}
}
