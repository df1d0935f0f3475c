/*
 * Each public method writes one line to standard output through Write, tagged with a fixed level
 * word such as ENTER, ERROR or PULSE. The class keeps no state, so any instance writes the same
 * way.
 */
using System;
using System.Globalization;

namespace SQPulseBrokerCommon
{
    /// <summary>
    /// Writes each entry as one line to standard output: time, level, text.
    /// </summary>
    public class SQPulseBrokerLogger
    {
        public void LogEnter(string name)
        {
            Write("ENTER", name);
        }

        public void LogExit(string name)
        {
            Write("EXIT", name);
        }

        public void LogInfo(string text)
        {
            Write("INFO", text);
        }

        public void LogError(string text, Exception exception = null)
        {
            // The exception's ToString text, stack trace included, is appended after a space only
            // when an exception is given.
            Write("ERROR", exception == null ? text : text + " " + exception);
        }

        public void LogServiceAPIEnter(string name)
        {
            Write("API ENTER", name);
        }

        public void LogServiceAPIExit(string name)
        {
            Write("API EXIT", name);
        }

        public void LogPulseInfo(string text)
        {
            Write("PULSE", text);
        }

        public void LogPulseEventInfo(string text)
        {
            Write("EVENT", text);
        }

        public void LogMMSWebInfo(string text)
        {
            Write("WEB", text);
        }

        private static void Write(string level, string text)
        {
            // Line breaks become spaces so each entry stays on one output line, and a null text
            // prints as empty.
            Console.WriteLine("{0} {1} {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), level,
                (text ?? string.Empty).Replace('\r', ' ').Replace('\n', ' '));
        }
    }
}
