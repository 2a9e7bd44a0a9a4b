/*
 * Lists the pages the app can identify, from Login through Web.
 */
namespace SalesAcademy
{
    public enum AppPage
    {
        Login,
        Home,
        Iniziaagiocare,
        CardTimelinePage,
        Profilo,
        Impostazioni,        
        Web
    }

}
