namespace Plugin.Media.Abstractions
{
	/// <summary>
	/// Size options for captured photos, including custom and max width-height.
	/// </summary>
	public enum PhotoSize
	{
		Small,
		Medium,
		Large,
		Full,
		Custom,
		MaxWidthHeight
	}
}
