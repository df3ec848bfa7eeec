/*
 * Declares sending a local notification with title, body, icon id and isBrameren flag.
 */
namespace TorleLin.UI
{
    public interface INotificationService
    {
        void SendLocalNotification(string notificationTitle, string notificationBody, int iconId, bool isBrameren);
    }
}
