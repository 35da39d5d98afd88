/*
 * Delegate for a method that is given a byte buffer, a bit offset into it, and a ReportSegment.
 */
using HidSharp.ReportDescriptors;

namespace HidSharp.ReportDescriptors.Parser
{
	public delegate void ReportScanCallback(byte[] buffer, int bitOffset, ReportSegment segment);
}
