// Stand-in for the OneSignal push SDK: keeps the app id it was initialised with and whether the
// device is subscribed to push notifications.
namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public string AppId { get; private set; }
        public bool IsInitialized { get; private set; }
        public bool Subscribed { get; private set; }

        public Builder StartInit(string appId)
        {
            return new Builder(this, appId);
        }

        public void SetSubscription(bool enable)
        {
            Subscribed = enable;
        }

        public class Builder
        {
            readonly OneSignal owner;
            readonly string appId;

            internal Builder(OneSignal owner, string appId)
            {
                this.owner = owner;
                this.appId = appId;
            }

            public void EndInit()
            {
                owner.AppId = appId;
                owner.IsInitialized = true;
            }
        }
    }
}
