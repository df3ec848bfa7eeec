/*
 * Serializable exception snapshot. The Exception constructor copies the message, stack trace, Data
 * entries and inner chain into plain strings and nested Logging objects, and ToException rebuilds
 * a System.Exception chain from them. The round trip keeps the text and data but not the exception
 * types or a separate stack trace.
 */
using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class Logging
    {
        public string Message { get; set; }
        public List <LoggingData> LoggingDataList { get; set; }
        public Logging InnerLogging { get; set; }

        public Logging()
        {

        }

        public Logging(Exception ex)
        {
            // The stack trace is appended directly after the message with no separator, so after
            // ToException it becomes part of Message.
            Message = "* MOBILEAPP *" + ex.Message;
            if (ex.StackTrace != null) Message += ex.StackTrace;
            // An entry is kept only when both its key and value are non-null, and each is stored
            // as ToString text; when Data has no entries the list is empty rather than null.
            if (ex.Data != null)
            {
                LoggingDataList = new List<LoggingData>();
                foreach (System.Collections.DictionaryEntry d in ex.Data)
                {
                    if (d.Key != null && d.Value != null)
                    {
                        LoggingDataList.Add(new LoggingData()
                        {
                            Key = d.Key.ToString(),
                            Value = d.Value.ToString()
                        });
                    }
                }
            }
            if (ex.InnerException != null)
            {
                // The recursion follows the InnerException chain, so an exception with two nested
                // inners yields three linked Logging objects.
                InnerLogging = new Logging(ex.InnerException);
            }
        }

        public Exception ToException()
        {
            // Recursion builds the innermost exception first, and each outer level then wraps it.
            Exception ex = (InnerLogging == null) ? new Exception(Message) : new Exception(Message, InnerLogging.ToException());
            if (LoggingDataList != null)
            {
                foreach (LoggingData d in LoggingDataList)
                {
                    // Data.Add throws ArgumentException on a duplicate key, so LoggingDataList
                    // must not repeat a key, as it would if two distinct original keys had the
                    // same ToString text.
                    ex.Data.Add(d.Key, d.Value);
                }
            }
            return ex;
        }
    }
    public class LoggingData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
