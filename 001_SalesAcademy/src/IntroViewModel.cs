/*
 * Backs the intro page: EnterButtonVisible and IsLoaderVisible drive the UI, and
 * AccessToApplicationCommand starts the move into the app. Running the command shows the loader
 * and waits half a second off the UI thread. It then sends "setmainpage" on the main thread for a
 * subscriber elsewhere to act on.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAcademy
{
    public class IntroViewModel
        : BaseViewModel
    {
        public Command AccessToApplicationCommand { get; }
        public IntroViewModel()
        {
            _enterButtonVisible = false;
            _isLoaderVisible = false;

            AccessToApplicationCommand = new Command(() =>
            {
                AccessToApplication();
            });
        }

        bool _enterButtonVisible;

        public bool EnterButtonVisible
        {
            get => _enterButtonVisible;
            set => SetProperty(ref _enterButtonVisible, value);
        }

        bool _isLoaderVisible;

        public bool IsLoaderVisible
        {
            get => _isLoaderVisible;
            set => SetProperty(ref _isLoaderVisible, value);
        }

        void AccessToApplication()
        {
            IsLoaderVisible = true;

            Task.Run(async () =>
            {
                await Task.Delay(500);
                // Task.Run continues on a pool thread, so the send is marshalled back to the main
                // thread before any page change happens.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(MessageBroadcaster.Instance, "setmainpage");
                });
            });
        }
    }
}
