/*
 * Platform hook for a base URL and for the intro and home HTML.
 */
namespace SalesAcademy.Helpers
{
    public interface IBaseUrl
    {
        string Get();
        string LoadIntroHtml();
        string LoadHomeHtml();
    }
}
