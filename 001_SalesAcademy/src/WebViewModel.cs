/*
 * Supplies the web page's recorder popups with file paths, an upload flag, and commands to upload
 * a recorded stream or close a popup. An upload reads the whole stream into memory and sends it
 * through the sales academy service. On success it broadcasts "audiofileuploaded" or
 * "videofileuploaded" with the server's result before updating the paths, and server errors go out
 * as an "error" message. The close commands only broadcast messages that WebPage answers by
 * popping the popup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SalesAcademy.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.IO;
using SalesAcademy.Models.SalesAcademy;
using Newtonsoft.Json;
using SalesAcademy.Helpers;

namespace SalesAcademy
{
    public class WebViewModel
        : BaseViewModel
    {
        /// <summary>
        /// Resolved once per instance from the DependencyService registration of the concrete
        /// SalesAcademyService type.
        /// </summary>
        private ISalesAcademyService salesAcademyService = DependencyService.Get<SalesAcademyService>();

        public Command<Stream> UploadFileCommand { get; }
        public Command<Stream> UploadVideoFileCommand { get; }
        public Command CloseAudioRecorderPopupCommand { get; }
        public Command CloseVideoRecorderPopupCommand { get; }

        private string _noConnectionAvailableHtmlString;

        private string _audioFilePath;
        private string _videoFilePath;
        private bool _canUploadAnswer;

        public string AudioFilePath
        {
            get { return _audioFilePath; }
            set { SetProperty(ref _audioFilePath, value); }
        }

        public string VideoFilePath
        {
            get { return _videoFilePath; }
            set { SetProperty(ref _videoFilePath, value); }
        }

        public bool CanUploadAnswer
        {
            get { return _canUploadAnswer; }
            set { SetProperty(ref _canUploadAnswer, value); }
        }

        /// <summary>
        /// Defaults are empty paths and uploads allowed, until WebPage fills them from an
        /// "uploadfile" request.
        /// </summary>
        public WebViewModel()
        {
            this.AudioFilePath = string.Empty;
            this.VideoFilePath = string.Empty;
            this.CanUploadAnswer = true;

            this._noConnectionAvailableHtmlString = "<p>Per visualizzare questo elemento &egrave; necessaria una connessione dati.</p><br>" +
                "<p>Verifica la copertura e riprova pi&ugrave; tardi.</p><br>";

            UploadFileCommand = new Command<Stream>(async (Stream f) =>
            {
                await UploadAudioFile(f);
            });

            UploadVideoFileCommand = new Command<Stream>(async (Stream f) =>
            {
                await UploadVideoFile(f);
            });

            CloseAudioRecorderPopupCommand = new Command(() =>
            {
                MessagingCenter.Send<MessageBroadcaster>(MessageBroadcaster.Instance, "closeAudioRecorderPopup");
            });

            CloseVideoRecorderPopupCommand = new Command(() =>
            {
                MessagingCenter.Send<MessageBroadcaster>(MessageBroadcaster.Instance, "closeVideoRecorderPopup");
            });
        }

        /// <summary>
        /// Copies from the stream's current position to its end. The file is held in memory twice,
        /// in the buffer and in the returned array.
        /// </summary>
        public byte[] readFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);

                return ms.ToArray();
            }
        }

        private async Task UploadAudioFile(Stream file)
        {
            // Carico il file sul server
            byte[] data = readFully(file);

            var audioFile = await this.salesAcademyService.UploadAudioAnswer (data);

            // A null result sends nothing and changes no state, so the popup stays open with no
            // message.
            if (audioFile != null)
            {
                if (!audioFile.Errore)
                {
                    // The message goes out before the properties change. WebPage passes the result
                    // to the page's JavaScript callback and pops the popup.
                    MessagingCenter.Send<MessageBroadcaster, Message>(MessageBroadcaster.Instance, "audiofileuploaded", new Message
                    {
                        Data = audioFile
                    });

                    this.AudioFilePath = audioFile.Src;
                    this.CanUploadAnswer = !audioFile.ReadOnly;
                }
                else
                {
                    // When Errore is set, the paths are left as they were and only the server's
                    // MessaggioErrore text is broadcast.
                    MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", audioFile.MessaggioErrore);
                }
            }
        }

        /// <summary>
        /// Same flow as UploadAudioFile, with the video service call and the "videofileuploaded"
        /// message.
        /// </summary>
        private async Task UploadVideoFile(Stream file)
        {
            // Carico il file sul server
            byte[] data = readFully(file);

            var videoFile = await this.salesAcademyService.UploadVideoAnswer(data);

            if (videoFile != null)
            {
                if (!videoFile.Errore)
                {
                    MessagingCenter.Send<MessageBroadcaster, Message>(MessageBroadcaster.Instance, "videofileuploaded", new Message
                    {
                        Data = videoFile
                    });

                    this.VideoFilePath = videoFile.Src;
                    this.CanUploadAnswer = !videoFile.ReadOnly;
                }
                else
                {
                    MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", videoFile.MessaggioErrore.ToString());
                }
            }
        }

        /// <summary>
        /// Holds the offline HTML notice set in the constructor.
        /// </summary>
        public string NoConnectionAvailableHtmlString
        {
            get => _noConnectionAvailableHtmlString;
            set => SetProperty(ref _noConnectionAvailableHtmlString, value);
        }

    }
}
