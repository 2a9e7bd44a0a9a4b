/*
 * Both buttons initialize the media plugin, get a video by recording or picking, and pass its
 * stream to the view model's upload command.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;

namespace SalesAcademy.Views
{
    /// <summary>
    /// Takes or picks a video and uploads it as the web page's answer, through the page's WebViewModel.
    /// </summary>
    public partial class VideoControlPopup : PopupPage
    {
        private readonly WebViewModel _viewModel;

        public VideoControlPopup(WebViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = _viewModel = viewModel;
        }

        private async void TakeVideo_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            // The recording is saved as video.mp4 in the Risposte directory at medium quality.
            await Upload(await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions { Directory = "Risposte", Name = "video.mp4", Quality = VideoQuality.Medium }));
        }

        private async void PickVideo_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            await Upload(await CrossMedia.Current.PickVideoAsync());
        }

        private async Task Upload(MediaFile file)
        {
            // A cancelled capture or pick gives null and uploads nothing.
            if (file == null)
                return;

            waitCursor.IsVisible = true;
            // The stream is disposed as soon as Execute returns; the wait cursor shows only during
            // that call.
            using (var stream = file.GetStream())
                _viewModel.UploadVideoFileCommand.Execute(stream);
            waitCursor.IsVisible = false;
        }
    }
}
