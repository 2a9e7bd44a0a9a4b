/*
 * Single sender object for MessagingCenter, used here as the sender type for every send and
 * subscription. The private constructor makes Instance, created on first access, the only
 * instance.
 */
namespace SalesAcademy
{
    public class MessageBroadcaster
    {
        private static MessageBroadcaster _broadcaster;
        public static MessageBroadcaster Instance
        {
            get
            {
                if (_broadcaster == null)
                {
                    _broadcaster = new MessageBroadcaster();
                }
                return _broadcaster;
            }
        }

        private MessageBroadcaster() { }
    }
}
