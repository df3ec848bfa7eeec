/*
 * Text and value pair with a selected flag, for pick lists.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class SelectOption
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }

        /// <summary>
        /// Returns Text, so controls that show items through ToString display the label. A null
        /// Text gives null.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
