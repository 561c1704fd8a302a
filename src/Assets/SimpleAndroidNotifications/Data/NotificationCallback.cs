/*
 * Holds a notification id paired with a string of attached data.
 */
namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}
