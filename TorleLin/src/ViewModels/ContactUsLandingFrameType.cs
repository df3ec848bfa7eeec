/*
 * Names the phone, email and address frames on a contact landing view.
 */
namespace TorleLin.ViewModels
{
    public enum ContactUsLandingFrameType
    {
        PhoneFrame,
        EmailFrame,
        AddressFrame
    }
}
