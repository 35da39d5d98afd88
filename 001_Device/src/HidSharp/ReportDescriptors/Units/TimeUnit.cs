/*
 * Names time units: None is 0 and Seconds is 1.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum TimeUnit
	{
		None = 0,
		Seconds = 1,
	}
}
