namespace Plugin.Media.Abstractions
{
	/// <summary>
	/// Mode used to display the camera on device on IOS.
	/// </summary>
	public enum MediaPickerModalPresentationStyle
	{
	    /// <summary>Cover's the whole screen</summary>
		FullScreen,
	    /// <summary>Covers the whole screen and allows for a translucent effect.</summary>
		OverFullScreen
	}
}
