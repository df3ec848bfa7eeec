/*
 * Debug tracing helpers that all end in the one-argument Write, whose body is empty, so none of
 * these calls produces output.
 */
namespace TorleLin.Contracts.MyAccount
{
    public static class DebugUtil
    {
        public static void Write(string s)
        {
        }
        /// <summary>
        /// Two arguments select the params overload, which formats "{0} START" with s; e.g.
        /// Start("Load") passes "Load START" on.
        /// </summary>
        public static void Start(string s)
        {
            Write("{0} START", s);
        }

        public static void End(string s)
        {
            Write("{0} END", s);
        }

        /// <summary>
        /// s is used as a format string, so string.Format throws FormatException if it has stray
        /// braces or placeholders with no matching argument.
        /// </summary>
        public static void Write(string s, params object[] args)
        {
            Write(string.Format(s, args));
        }
    }
}
