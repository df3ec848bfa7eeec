/*
 * Old and new token pair sent to UpdateToken.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class TokenInfo
    { 
        public string OldToken { get; set; }
        public string NewToken { get; set; }

        /// <summary>
        /// Argument order is the existing token first, then the new one.
        /// </summary>
        public TokenInfo(string existingToken, string token)
        {
            OldToken = existingToken;
            NewToken = token;
        }

        /// <summary>
        /// Lets the object be created empty and filled through the setters.
        /// </summary>
        public TokenInfo()
        {
              
        }
    }
}
