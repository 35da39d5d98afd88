/*
 * Names temperature units: None is 0, Kelvin is 1 and Fahrenheit is 2.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum TemperatureUnit
	{
		None = 0,
		Kelvin = 1,
		Fahrenheit = 2,
	}
}
