/*
 * Device registration sent to SetUserPushToken: user, device, push token, and brand and platform
 * flags.
 */
namespace TorleLin.Contracts.MyAccount
{ 
    public class PushTokenInfo
    {
        public string UserId { get; set; }
        public string DeviceId { get; set; }
        public string PushToken { get; set; }
        public bool IsBrameren { get; set; }
        public bool IsAndroid { get; set; }
    }
}
