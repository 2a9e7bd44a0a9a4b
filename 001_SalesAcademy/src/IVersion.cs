/*
 * Exposes the app's version and build number as strings.
 */
namespace SalesAcademy
{
    public interface IVersion
    {
        string Version { get; }
        string Build { get; }
    }
}
