/*
 * Names current units: None is 0 and Ampere is 1.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum CurrentUnit
	{
		None = 0,
		Ampere = 1,
	}
}
