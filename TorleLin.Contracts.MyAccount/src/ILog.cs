/*
 * Logging sink with three overloads: an exception, an exception with string key-value context, or
 * a plain message.
 */
using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public interface ILog
    {
        void Log(Exception ex);
        void Log(Exception ex, IDictionary<string, string> additionalInformation);
        void Log(string message);
    }
}
