/*
 * Picker bar styles; Black and BlackOpaque share the value 1, so they compare equal.
 */
namespace Plugin.Media.Abstractions
{
	public enum MultiPickerBarStyle
	{
		Default = 0,
		Black = 1,
		BlackOpaque = 1,
		BlackTranslucent = 2
	}
}
