namespace TorleLin.ViewModels
{
    /// <summary>
    /// A short message shown over the page; the toast closes itself, so a background tap does not.
    /// </summary>
    public class ToastMessageViewModel
    {
        public ToastMessageViewModel(string messageText)
        {
            MessageText = messageText;
        }

        public string MessageText { get; }
        public string PageBackGroundColor => "#00000000";
        public bool CloseWhenBackIsClicked => false;
    }
}
