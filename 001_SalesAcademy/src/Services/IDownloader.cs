/*
 * Starts a file download into a folder and offers an OnFileDownloaded event that carries
 * DownloadEventArgs.
 */
using System;

namespace SalesAcademy.Services
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder);
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
