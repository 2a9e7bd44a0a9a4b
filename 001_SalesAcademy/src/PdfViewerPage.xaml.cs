/*
 * Shows a PDF from a URL, downloading it into the MonkeyCache file barrel on first use and loading
 * it from that cache afterwards. When the page appears with a non-empty URL, it requests the
 * document with the user's access token appended as a query parameter, requests the Location
 * address when the answer is 302 Found, and stores the bytes for a year under a key derived from
 * the URL. The bytes are then read back into a memory stream and given to the Syncfusion viewer.
 * When the page disappears, it detaches the load handler and unloads the viewer if a document was
 * loaded.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : ContentPage
    {
        string _documentUrl;
        bool _isDocumentLoaded;

        public PdfViewerPage(string documentUrl)
        {
            InitializeComponent();
            _documentUrl = documentUrl;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!String.IsNullOrEmpty(_documentUrl))
            {
                Stream stream = null;
                pdfViewerControl.DocumentLoaded += Handle_DocumentLoaded;
                // The barrel key is the URL's hash code formatted as hexadecimal, so a hash of 255
                // becomes "FF".
                var hashCode = _documentUrl.GetHashCode().ToString("X");
                IsBusy = true;
                try
                {
                    if (!Barrel.Current.Exists(hashCode))
                    {
                        var url = string.Concat(_documentUrl, "?token=", Settings.AuthResult.AccessToken);
                        using var client = new HttpClient();
                        using var response = await client.GetAsync(url);

                        if (response.StatusCode == System.Net.HttpStatusCode.Found) //nel caso siamo su Sharepoint
                        {
                            var newResponse = await client.GetAsync(response.Headers.Location.AbsoluteUri);
                            stream = await newResponse.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();
                        }
                        else
                            stream = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();

                        if (stream == null)
                        {
                            IsBusy = false;
                            return;
                        }

                        // The response is copied into a byte array on a background thread, because
                        // the barrel stores byte arrays and not streams.
                        await Task.Run(() =>
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                stream.CopyTo(memoryStream);
                                byte[] byteArray = memoryStream.ToArray();
                                Barrel.Current.Add(key: hashCode, data: byteArray, expireIn: TimeSpan.FromDays(365));
                            }
                        });
                        stream.Dispose();
                    }
                    // Whether it was just downloaded or already cached, the document is read back
                    // from the barrel, so both paths load the viewer the same way.
                    await Task.Run(() =>
                    {
                        var document = Barrel.Current.Get<byte[]>(hashCode);
                        stream = new MemoryStream(document);
                    });
                    pdfViewerControl.LoadDocument(stream);
                    _isDocumentLoaded = true;
                }
                catch (Exception e)
                {
                    // Errors from the request, a non-success status or the cache are shown in an
                    // alert, and IsBusy is still cleared after the alert closes.
                    await DisplayAlert("Errore", e.Message, "OK");
                }
                IsBusy = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            pdfViewerControl.DocumentLoaded -= Handle_DocumentLoaded;

            if (_isDocumentLoaded)
            {
                pdfViewerControl.Unload();
            }
        }

        void Handle_DocumentLoaded(object sender, EventArgs args)
        {
            _isDocumentLoaded = true;
        }
    }
}
