using System;

namespace HidSharp.ReportDescriptors
{
	/// <summary>
	/// Bits combine. A clear bit means the first option named in its comment, e.g. Variable |
	/// Relative = 0x006.
	/// </summary>
	[Flags]
	public enum DataMainItemFlags : uint
	{
		None = 0x000, // Data (array) or Constant (array or value) ; Absolute ; No Wrap ; Linear ; Preferred State ; No Null Position ; NonVolatile ; BitField
		Constant = 0x001, // Data or Constant ; Constant
		Variable = 0x002, // Array or Variable ; Variable
		Relative = 0x004, // Absolute or Relative ; Relative
		Wrap = 0x008, // No Wrap or Wrap ; Wrap
		Nonlinear = 0x010, // Linear or Nonlinear ; Nonlinear
		NoPreferred = 0x020, // Preferred State or No Preferred ; No Preferred
		NullState = 0x040, // No Null Position or Null State ; Null state
		Volatile = 0x080, // NonVolatile or Volatile ; Volatile
		BufferedBytes = 0x100, // Bit Field or Buffered Bytes ; BufferedBytes
	}
}
