/*
 * Names mass units: None is 0, Gram is 1 and Slug is 2.
 */
namespace HidSharp.ReportDescriptors.Units
{
	public enum MassUnit
	{
		None = 0,
		Gram = 1,
		Slug = 2,
	}
}
