namespace HidSharp.ReportDescriptors
{
	/// <summary>
	/// Values follow the HID Collection item data byte, and values above 0x06 are not listed.
	/// </summary>
	public enum CollectionType : byte
	{
		Physical = 0x00, // (Group of axes)
		Application = 0x01, // (Mouse, Keyboard)
		Logical = 0x02, // (Interrelated data)
		Report = 0x03,
		NamedArray = 0x04,
		UsageSwitch = 0x05,
		UsageModifier = 0x06
	}
}
