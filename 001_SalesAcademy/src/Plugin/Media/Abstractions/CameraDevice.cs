namespace Plugin.Media.Abstractions
{
	/// <summary>
	/// Camera Device used to take media on IOS and Android.
	/// </summary>
	public enum CameraDevice
	{
	    /// <summary>Rear facing camera on device</summary>
		Rear,
	    /// <summary>Front facing (generally known as the "selfie" camera) on device.</summary>
		Front
	}
}
