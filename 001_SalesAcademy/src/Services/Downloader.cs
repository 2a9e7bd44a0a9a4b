using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PCLStorage;
using Xamarin.Forms;

[assembly: Dependency(typeof(SalesAcademy.Services.Downloader))]
namespace SalesAcademy.Services
{
    /// <summary>
    /// Downloads a file with HttpClient into the named folder of the app's storage, keeping the
    /// file name of the URL, and reports the saved path (or the failure) through OnFileDownloaded.
    /// </summary>
    public class Downloader : IDownloader
    {
        static readonly HttpClient client = new HttpClient();

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public void DownloadFile(string url, string folder)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    var fileName = Uri.UnescapeDataString(uri.Segments.Last());
                    var data = await client.GetByteArrayAsync(uri);

                    IFolder targetFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(folder, CreationCollisionOption.OpenIfExists);
                    IFile file = await targetFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                    using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                    {
                        await stream.WriteAsync(data, 0, data.Length);
                    }

                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true, file.Path));
                }
                catch (Exception)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, null));
                }
            });
        }
    }
}
