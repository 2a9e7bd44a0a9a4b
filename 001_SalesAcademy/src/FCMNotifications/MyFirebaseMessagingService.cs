/*
 * Receives Firebase Cloud Messaging events on Android: a refreshed registration token is stored in
 * the Xamarin.Forms application properties under "FCM", and each incoming message is shown as a
 * local notification. For each message, the channel setup runs first, so the notification manager
 * is fetched and, on Android 8.0 and later, the channel exists before anything is posted to it.
 * Tapping the notification opens MainActivity with the message title and body passed as extras.
 */
using System;
using Android.App;
using Xamarin.Forms;
using Firebase.Messaging;
using Android.Media;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using FCMNotifications;
using SalesAcademy.Droid;

namespace FCMNotifications
{
    /// <summary>
    /// The intent filter binds this service to Firebase messaging events; Exported = false keeps
    /// other apps from starting it.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        const string defaultChannelId = "LocalNotification";
        const string defaultChannelName = "Ganeral notification";
        const string defaultChannelDescription = "This is the ganeral notification for application.";

        NotificationManager notificationManager;
        private bool channelInitialized = false;
        // Incremented before each post, so the first notification id is 1 and each message gets
        // its own slot instead of replacing the previous one.
        private int messageId = 0;
        // Post-incremented, so the first pending intent uses request code 0; distinct codes keep
        // each tap intent's extras separate.
        private int pendingIntentId = 0;

        public override void OnNewToken(string token)
        {
            Android.Util.Log.Debug(TAG, "Refreshed token: " + token);
            SendRegistrationToServer(token);
        }

        public void SendRegistrationToServer(string token)
        {
            // Overwrites any earlier token, so only the latest one is kept.
            Xamarin.Forms.Application.Current.Properties["FCM"] = token;
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Must run before Notify, because it assigns notificationManager.
            CreateNotificationChannel();

            Intent resultIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            resultIntent.PutExtra("title", message.GetNotification().Title);
            resultIntent.PutExtra("message", message.GetNotification().Body);

            messageId++;
            // OneShot lets this pending intent be sent only once.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, pendingIntentId++, resultIntent, PendingIntentFlags.OneShot);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(Android.App.Application.Context, defaultChannelId)
                .SetDefaults((int)NotificationDefaults.All)
                .SetLargeIcon(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.resized_Icon))
                .SetContentIntent(resultPendingIntent)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetContentTitle(message.GetNotification().Title)
                .SetContentText(message.GetNotification().Body)
                .SetAutoCancel(true);

            Android.App.Notification notification = builder.Build();
            notificationManager.Notify(messageId, notification);
        }

        void CreateNotificationChannel()
        {
            notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
            // Channels exist only from API 26; earlier versions post without one and ignore the
            // builder's channel id.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                var channelNameJava = new Java.Lang.String(defaultChannelName);
                var channel = new NotificationChannel(defaultChannelId, channelNameJava, NotificationImportance.High)
                {
                    Description = defaultChannelDescription
                };
                // Calling this again with the same id keeps the existing channel, so repeating it
                // per message is harmless.
                notificationManager.CreateNotificationChannel(channel);
            }

            channelInitialized = true;
        }
    }
}
