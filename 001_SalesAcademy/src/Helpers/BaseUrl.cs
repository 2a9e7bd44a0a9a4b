/*
 * Two ways to reach the bundled HTML: Get copies every SalesAcademy.Html.* resource to storage and
 * returns the folder's file URL, while the Load methods read a single page straight from the
 * assembly.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using PCLStorage;
using Xamarin.Forms;

[assembly: Dependency(typeof(SalesAcademy.Helpers.BaseUrl))]
namespace SalesAcademy.Helpers
{
    /// <summary>
    /// Serves the HTML pages that ship with the app (embedded as SalesAcademy.Html.*): they are
    /// copied into the "html" folder of the app's storage, whose file URL is the base URL.
    /// </summary>
    public class BaseUrl : IBaseUrl
    {
        const string HtmlFolderName = "html";
        const string ResourcePrefix = "SalesAcademy.Html.";

        public string Get()
        {
            return new System.Uri(ExtractHtml().TrimEnd('/') + "/").AbsoluteUri;
        }

        public string LoadIntroHtml()
        {
            return LoadHtml("intro.html");
        }

        public string LoadHomeHtml()
        {
            return LoadHtml("home.html");
        }

        static string LoadHtml(string name)
        {
            // The resource name is the prefix plus the file name, for example
            // SalesAcademy.Html.intro.html.
            using (var stream = typeof(BaseUrl).GetTypeInfo().Assembly.GetManifestResourceStream(ResourcePrefix + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        static string ExtractHtml()
        {
            // Runs on the thread pool and blocks until done, so Get is synchronous and every call
            // copies the files again.
            return Task.Run(async () =>
            {
                var assembly = typeof(BaseUrl).GetTypeInfo().Assembly;
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(HtmlFolderName, CreationCollisionOption.OpenIfExists);
                foreach (var resource in assembly.GetManifestResourceNames())
                {
                    if (!resource.StartsWith(ResourcePrefix))
                        continue;

                    // Strips the prefix, so SalesAcademy.Html.home.html is saved as home.html,
                    // replacing any earlier copy.
                    IFile file = await folder.CreateFileAsync(resource.Substring(ResourcePrefix.Length), CreationCollisionOption.ReplaceExisting);
                    using (var source = assembly.GetManifestResourceStream(resource))
                    using (var target = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                    {
                        await source.CopyToAsync(target);
                    }
                }
                return folder.Path;
            }).GetAwaiter().GetResult();
        }
    }
}
