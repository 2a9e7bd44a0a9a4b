/*
 * Starts the OneSignal SDK and sets the push subscription to match the login state, subscribing
 * when the user is logged in with a stored profile and unsubscribing otherwise.
 */
using SalesAcademy.Models.SalesAcademy;
using Com.OneSignal;

namespace SalesAcademy.Services
{
    public class OneSignalPushNotificationService : IPushNotificationService
    {
        readonly string DEV_APP_ID = "YOUR_ONESIGNAL_DEV_APP_ID";
        readonly string PROD_APP_ID = "YOUR_ONESIGNAL_PROD_APP_ID";

        public void Init()
        {
            // Init uses PROD_APP_ID.
            OneSignal.Current.StartInit(PROD_APP_ID).EndInit();

            // Both conditions are needed; a logged-in user without a stored profile is
            // unsubscribed.
            if (Settings.IsLoggedIn && Settings.UserProfile != null)
            {
                EnableUser();
            }
            else
            {
                DisableUser();
            }
        }

        public void EnableUser()
        {
            OneSignal.Current.SetSubscription(true);
        }

        public void DisableUser()
        {
            OneSignal.Current.SetSubscription(false);
        }
    }
}
