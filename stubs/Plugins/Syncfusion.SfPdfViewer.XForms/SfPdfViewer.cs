// Stand-in for Syncfusion.SfPdfViewer.XForms: the PDF viewer view. The real one draws the pages
// through a platform renderer; this view holds the loaded document and reports it loaded.
using System;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public event EventHandler DocumentLoaded;

        /// <summary>The loaded document, or null.</summary>
        public Stream DocumentStream { get; private set; }

        public void LoadDocument(Stream stream)
        {
            DocumentStream = stream ?? throw new ArgumentNullException(nameof(stream));
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Unload()
        {
            DocumentStream?.Dispose();
            DocumentStream = null;
        }
    }
}
