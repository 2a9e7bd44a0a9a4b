/*
 * Hosts a course web view for one menu entry and bridges it to native audio and video recording.
 * SetMenuEntry builds the page URL with course credentials and a tick-based value, or shows a
 * no-connection label when offline. While the page is visible, an "uploadfile" message opens a
 * recording popup. Once the view model reports an upload, the JavaScript callback named in the
 * stored request receives the result. Navigation events drive the wait cursor, and ParseUrl
 * diverts document links to the system opener or the PDF viewer page. OnDisappearing removes every
 * handler and subscription OnAppearing adds.
 */
using System;
using System.Text;
using System.IO;
using Acr.UserDialogs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms;
using SalesAcademy.Models;
using Plugin.AudioRecorder;
using Rg.Plugins.Popup.Extensions;
using SalesAcademy.Models.SalesAcademy;
using Plugin.Connectivity;

namespace SalesAcademy
{
    public partial class WebPage : ContentPage
    {
        private MenuEntryViewModel _menu;
        /// <summary>
        /// Last "uploadfile" message received. Its Callback names the JavaScript function that gets
        /// upload results.
        /// </summary>
        private Message _webViewMessage;
        /// <summary>
        /// URL of the last ordinary page seen by ParseUrl. Document links reload it, so the web
        /// view does not stay on the file link.
        /// </summary>
        private string _previousPage = null;

        public WebPage(MenuEntryViewModel menu)
        {
            InitializeComponent();

            SetMenuEntry(menu);
        }

        public MenuEntryViewModel SelectedMenu { get; set; }

        /// <summary>
        /// Can be called again to switch entries on the same page. It hides and cleans the web view
        /// and shows the wait cursor before loading; the navigation or error handlers hide the
        /// cursor again.
        /// </summary>
        public void SetMenuEntry(MenuEntryViewModel menu)
        {
            wv.IsVisible = false;
            wv.Cleanup();
            grdWaitCursor.IsVisible = true;

            _menu = menu;

            Title = menu.Text;

            if (CrossConnectivity.Current.IsConnected)
            {
                // A null Path yields just the query string. Example: signed in, the URL becomes
                // Path?CourseKey=K&token=T&rnd=<ticks>; without AuthResult it becomes
                // Path?rnd=<ticks>.
                StringBuilder sb = new StringBuilder(menu.Entry.Path ?? "");

                // Devo aggiungere ad ogni richiesta un numero randomico almeno per il Courselink
                long ticks = DateTime.Now.Ticks;

                if (Settings.AuthResult != null)
                {
                    sb.Append("?CourseKey=" + Settings.AuthResult.Coursekey);
                    sb.Append("&token=" + Settings.AuthResult.AccessToken);
                    sb.Append("&");
                }
                else
                {
                    sb.Append("?");
                }

                // The tick count changes between calls, so reloading the same entry gives a new
                // URL.
                sb.Append("rnd=" + ticks.ToString());

                wv.Uri = sb.ToString();
            }
            else
            {
                // Offline, no load is started. The cursor is hidden here, and
                // showControlsBasedOnConnectivity swaps the web view for the no-connection label.
                grdWaitCursor.IsVisible = false;
                showControlsBasedOnConnectivity();
            }
        }

        /// <summary>
        /// Reads connectivity at each call and sets the web view and the label to opposite states.
        /// </summary>
        private void showControlsBasedOnConnectivity()
        {
            wv.IsVisible = CrossConnectivity.Current.IsConnected;
            noConnectionLabel.IsVisible = !CrossConnectivity.Current.IsConnected;
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();

            ((App)Xamarin.Forms.Application.Current).CurrentPage = AppPage.Web;

            // Attached here and set to null in OnDisappearing, so these handlers are active only
            // while the page is shown.
            wv.LoadFinished = LoadFinished;
            wv.LoadError = LoadError;
            wv.IsLoading = IsLoading;

            // Both popups are created anew on each appearance and receive the page's WebViewModel.
            // That view model carries the file paths and CanUploadAnswer into them.
            var audioControlPopup = new SalesAcademy.Views.AudioControlPopup (this.BindingContext as WebViewModel);
            var videoControlPopup = new SalesAcademy.Views.VideoControlPopup (this.BindingContext as WebViewModel);

            // The close messages come from the view model's close commands and just pop the top
            // popup.
            MessagingCenter.Subscribe<MessageBroadcaster> (this, "closeAudioRecorderPopup", async (MessageBroadcaster a) => {
                await Navigation.PopPopupAsync(true);
            });

            MessagingCenter.Subscribe<MessageBroadcaster> (this, "closeVideoRecorderPopup", async (MessageBroadcaster a) => {
                await Navigation.PopPopupAsync(true);
            });

            // Message.Action selects the recorder. Any other action opens nothing, but the message
            // is still stored as _webViewMessage.
            MessagingCenter.Subscribe<MessageBroadcaster, Message> (this, "uploadfile", async (MessageBroadcaster sender, Message message) =>
                {
                    if (message == null)
                        return;

                    switch (message.Action)
                    {
                        case "audio":
                            {
                                var statusAudioRecorder = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Microphone);

                                if (statusAudioRecorder != PermissionStatus.Granted)
                                {
                                    // The requested status is used only if the result includes the
                                    // microphone key. Otherwise the earlier status stands and the
                                    // user sees the alert.
                                    var resultAudioRecorder = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Microphone);

                                    if (resultAudioRecorder.ContainsKey (Permission.Microphone))
                                        statusAudioRecorder = resultAudioRecorder[Permission.Microphone];
                                }

                                if (statusAudioRecorder == PermissionStatus.Granted)
                                {
                                    try
                                    {
                                        // Data describes an existing answer: its Src preloads the
                                        // popup and ReadOnly blocks a new upload. Without Data,
                                        // the popup opens for a fresh recording with uploading
                                        // allowed.
                                        if (message.Data != null)
                                        {
                                            // Se diverso da null parsifico il JSON di tipo SalesAudioFile > 
                                            var answerFile = JsonConvert.DeserializeObject<SalesAudioFile>(message.Data.ToString());
                                            
                                            (this.BindingContext as WebViewModel).AudioFilePath =answerFile.Src;
                                            (this.BindingContext as WebViewModel).CanUploadAnswer = !answerFile.ReadOnly;
                                        }
                                        else
                                        {
                                            (this.BindingContext as WebViewModel).CanUploadAnswer = true;
                                        }

                                        // Apro la popup
                                        await Navigation.PushPopupAsync(audioControlPopup, true);

                                    }
                                    catch(Exception ex)
                                    {
                                        // A JSON parse or popup failure is not rethrown. Its text
                                        // goes out as an "error" message for another subscriber to
                                        // show.
                                        MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
                                    }
                                }
                                else
                                {
                                    await DisplayAlert( "Attenzione", "Occorre concedere l'accesso al microfono per poter registrare l'audio", "OK");
                                }
                            }
                            break;

                        case "video":
                            {
                                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                                #region  Permission handling
                                // Both permissions are requested together when either is missing,
                                // and the result is indexed directly for both keys.
                                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                                {
                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                                    cameraStatus = results[Permission.Camera];
                                    storageStatus = results[Permission.Storage];
                                }
                                #endregion

                                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                                {
                                    try
                                    {
                                        if (message.Data != null)
                                        {
                                            // Se diverso da null parsifico il JSON di tipo SalesVideoFile > 
                                            var answerFile = JsonConvert.DeserializeObject<SalesVideoFile>(message.Data.ToString());

                                        
                                            (this.BindingContext as WebViewModel).VideoFilePath = answerFile.Src;
                                            (this.BindingContext as WebViewModel).CanUploadAnswer = !answerFile.ReadOnly;
                                        }
                                        else
                                        {
                                            (this.BindingContext as WebViewModel).CanUploadAnswer = true;
                                        }

                                        // Apro la popup
                                        await Navigation.PushPopupAsync(videoControlPopup, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
                                    }
                                }
                                else
                                {
                                    // Unlike the audio branch, a denial here also opens the app's
                                    // settings screen after the alert.
                                    await DisplayAlert("Attenzione", "Occorre concedere l'accesso alla camera per poter registrare video", "OK");
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                            }
                            break;
                    }

                    // Stored after the switch, even when permission was denied or an exception
                    // occurred. The upload handlers below therefore use the latest request's
                    // Callback.
                    _webViewMessage = message;
                });


            // Sent by WebViewModel after a successful upload. m.Data is the server's file object,
            // handed to the JavaScript callback before the popup closes.
            MessagingCenter.Subscribe<MessageBroadcaster, Message>(this, "audiofileuploaded", async (MessageBroadcaster s, Message m) =>
            {
                wv.CallJsFunction(_webViewMessage.Callback, m.Data);

                await Navigation.PopPopupAsync(true);
            });

            MessagingCenter.Subscribe<MessageBroadcaster, Message>(this, "videofileuploaded", async (MessageBroadcaster s, Message m) =>
            {
                wv.CallJsFunction(_webViewMessage.Callback, m.Data);
                await Navigation.PopPopupAsync(true);
            });
        }

        void LoadFinished (object sender, EventArgs eventArgs)
        {
        }

        void LoadError (object sender, EventArgs eventArgs)
        {
            grdWaitCursor.IsVisible = false;
        }

        void IsLoading (object sender, EventArgs eventArgs)
        {
            grdWaitCursor.IsVisible = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // While any popup is open the back press is consumed by returning true, so the page
            // does not navigate back beneath the popup.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// Messages sent while the page is hidden reach none of its handlers, and the next
        /// OnAppearing subscribes afresh.
        /// </summary>
        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();

            wv.LoadFinished = null;
            wv.LoadError = null;
            wv.IsLoading = null;

            MessagingCenter.Unsubscribe<MessageBroadcaster, Message> (this, "uploadfile");
            MessagingCenter.Unsubscribe<MessageBroadcaster, Message> (this, "audiofileuploaded");
            MessagingCenter.Unsubscribe<MessageBroadcaster, Message> (this, "videofileuploaded");
            MessagingCenter.Unsubscribe<MessageBroadcaster> (this, "closeAudioRecorderPopup");
            MessagingCenter.Unsubscribe<MessageBroadcaster> (this, "closeVideoRecorderPopup");
        }

        /// <summary>
        /// Any navigation start shows the cursor; Handle_Navigated hides it.
        /// </summary>
        private async void Handle_Navigating(object sender, string Url)
        {
            grdWaitCursor.IsVisible = true;
        }

        /// <summary>
        /// Checks run in order and the first match wins. A URL containing ".pdf" anywhere opens
        /// externally unchanged, and a trailing "/pdf" opens the in-app PDF viewer with the suffix
        /// removed.
        /// </summary>
        private void ParseUrl(string Url)
        {
            if (Url.IndexOf(".pdf") != -1)
            {
                openDocumentURI(Url);
                return;
            }
            else if (Url.EndsWith("/pdf"))
            {
                // Example: a URL ending "report/7/pdf" becomes "report/7", since the suffix is 4
                // characters.
                this.openPDFViewer(Url.Substring(0, Url.Length - 4));
                return;
            }
            else if (Url.EndsWith("/xls") || Url.EndsWith("/doc")
                || Url.EndsWith("/odt") || Url.EndsWith("/ods") || Url.EndsWith("/jpg"))
            {
                // Four-character suffixes such as "/xls" and five-character ones such as "/docx"
                // are trimmed by their own length before the URL goes to the system opener.
                this.openDocumentURI(Url.Substring(0, Url.Length - 4));
                return;
            }
            else if (Url.EndsWith("/xlsx") || Url.EndsWith("/docx") || Url.EndsWith("/jpeg"))
            {
                this.openDocumentURI(Url.Substring(0, Url.Length - 5));
                return;
            }

            // Only non-document URLs reach here, so _previousPage only ever holds a normal page.
            this._previousPage = Url;

            // Logs the URL without its query string, leaving out the token and other parameters.
            Console.WriteLine("Url: " + this._previousPage.Split('?')[0]);
        }


        /// <summary>
        /// ParseUrl runs first, so a document link can redirect before the cursor is hidden.
        /// </summary>
        private void Handle_Navigated(object sender, string Url)
        {
            ParseUrl(Url);
            grdWaitCursor.IsVisible = false;
            showControlsBasedOnConnectivity();
        }

        /// <summary>
        /// Both actions run on the main thread. The web view goes back to the last normal page,
        /// then the system opens the document URL.
        /// </summary>
        private void openDocumentURI(string url)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                this.wv.Uri = this._previousPage;
                Device.OpenUri(new System.Uri(url));
            });
        }

        /// <summary>
        /// Same as openDocumentURI, but pushes PdfViewerPage within the app instead of leaving it.
        /// </summary>
        private void openPDFViewer(string url)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                this.wv.Uri = this._previousPage;

                await Navigation.PushAsync(new PdfViewerPage(url));
            });
        }
    }
}
