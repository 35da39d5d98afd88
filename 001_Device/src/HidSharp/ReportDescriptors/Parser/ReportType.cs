/*
 * Lists the three report kinds, Input, Output and Feature, which take the default values 0, 1 and
 * 2.
 */
namespace HidSharp.ReportDescriptors.Parser
{
	public enum ReportType
	{
		Input,
		Output,
		Feature
	}
}
