/*
 * Names the stages of a recording, from waiting through upload done.
 */
namespace SalesAcademy.Controls
{
    public enum RecorderStatus
    {
        Waiting,
        Recording,
        Playing,
        Uploading,
        Uploaded
    }
}
