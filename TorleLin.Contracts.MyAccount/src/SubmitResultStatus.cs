namespace TorleLin.Contracts.MyAccount
{
    /// <summary>
    /// The status of a Submit request.
    /// </summary>
    public enum SubmitResultStatus
    {
        /// <summary>
        /// An error occurred in the Submit.
        /// </summary>
        Error = 0,

        /// <summary>
        /// The Submit was invalid.
        /// </summary>
        InvalidSubmission = 1,

        /// <summary>
        /// The submission was successful.
        /// </summary>
        Success = 2
    }
}
