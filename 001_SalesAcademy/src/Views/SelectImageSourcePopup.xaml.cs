/*
 * Popup that takes a new profile picture from the camera or the gallery and hands it to the
 * profile view model for upload. Both handlers close the popup once the media call returns. When a
 * file was produced, they set the view model's NewImage and await UploadProfilePicture. A
 * cancelled capture or pick yields a null file, so nothing is uploaded.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace SalesAcademy.Views
{
    public partial class SelectImageSourcePopup : PopupPage
    {
        private ProfileViewModel viewModel;

        public SelectImageSourcePopup(ProfileViewModel viewModel)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
        }

        private async void TakeAPicture_Clicked(object sender, EventArgs e)
        {
            // Initialize is awaited before camera availability is checked.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                // With no usable camera the popup stays open after the alert.
                await this.DisplayAlert("Attenzione", "Nessuna camera disponibile!", "OK");
                return;
            }

            // Medium size at quality 92, stored in "Profilo" as profilo.jpg, also saved to the
            // album, with metadata stripped.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "Profilo",
                Name = "profilo.jpg",
                SaveToAlbum = true,
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 92,
                SaveMetaData = false
            });

            // The popup is closed before the upload, so the upload goes on after it is gone.
            await this.Navigation.PopPopupAsync();

            if (file != null)
            {
                // The stream factory runs only when the image source is read, opening the photo
                // rotated for external storage.
                var source = ImageSource.FromStream(() => file.GetStreamWithImageRotatedForExternalStorage());

                if (source != null)
                {
                    this.viewModel.NewImage = source;
                    await this.viewModel.UploadProfilePicture();
                }
            }
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopPopupAsync();
        }

        private async void PickAPicture_Clicked(object sender, EventArgs e)
        {
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 92,
                SaveMetaData = false
            });

            // As with the camera, the popup closes before any upload starts.
            await this.Navigation.PopPopupAsync();

            if (file != null)
            {
                var source = ImageSource.FromStream(() => file.GetStreamWithImageRotatedForExternalStorage());

                if (source != null)
                {
                    this.viewModel.NewImage = source;
                    await this.viewModel.UploadProfilePicture();
                }
            }
        }
    }
}
