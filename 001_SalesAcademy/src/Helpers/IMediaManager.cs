/*
 * Platform hook that returns the duration of the media file at a path.
 */
namespace SalesAcademy.Helpers
{
    public interface IMediaManager
    {
        int GetDuration(string path);
    }
}
