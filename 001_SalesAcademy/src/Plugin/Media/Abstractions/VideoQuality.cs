/*
 * Quality levels for recorded video: low, medium or high.
 */
namespace Plugin.Media.Abstractions
{
	public enum VideoQuality
	{
		Low,
		Medium,
		High
	}
}
