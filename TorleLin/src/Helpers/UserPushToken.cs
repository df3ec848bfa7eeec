/*
 * Groups a user name, a device push token and a device serial number, each of which can be
 * reassigned after construction.
 */
namespace TorleLin.Helpers
{
    public class UserPushToken
    {
        public UserPushToken(string userName, string pushToken, string deviceSerialNumber)
        {
            this.UserName = userName;
            this.PushToken = pushToken;
            this.DeviceSerialNumber = deviceSerialNumber;
        }

        public string UserName { get; set; }

        public string PushToken { get; set; }

        public string DeviceSerialNumber { get; set; }
    }
}
