namespace TorleLin.Contracts.MyAccount
{
    public class ForgotPasswordInfo
    {
        //only email is required for Forgot Password
        public string Email { get; set; }
    }
}
