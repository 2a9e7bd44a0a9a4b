/*
 * Reports the outcome of a file download: whether the file was saved and the path it was saved to.
 */
using System;
using SalesAcademy.Models.SalesAcademy;

namespace SalesAcademy.Services
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;
        public string FilePath { get; set; }

        public DownloadEventArgs(bool fileSaved, string filePath)
        {
            FileSaved = fileSaved;
            FilePath = filePath;
        }
    }
}
