namespace TorleLin.Helpers
{
    /// <summary>
    /// Service that reports which company the app is running as.
    /// </summary>
    public interface ICompanyService
    {
        /// <summary>
        /// Returns true when the current company is Brameren.
        /// </summary>
        bool IsBrameren();
    }
}
