/*
 * Writes timestamped messages to the System.Diagnostics trace listeners, with overloads that also
 * append an exception or a module and function label. Every overload returns at once, writing
 * nothing, while IsEnable is false; the constructor sets it to true.
 */
using System;

namespace IxriTo
{
    public class DALNONIXLog
    {
        public DALNONIXLog()
        {
            IsEnable = true;
        }
        public bool IsEnable { get; set; }
        public void WriteLog(string message)
        {
            if (!IsEnable) return;

            // The timestamp has minute precision only. Flush runs after each message, so listeners
            // write it out at once.
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm") + " " + message);
            System.Diagnostics.Trace.Flush();
        }
        public void WriteLog(string message, Exception ex)
        {
            if (!IsEnable) return;

            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm") + " " + message + " - " + ex);
            System.Diagnostics.Trace.Flush();
        }
        public void WriteLog(string module, string function, string message, Exception ex)
        {
            if (!IsEnable) return;

            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm") + " " + "(" + module + " - " + function + ")" + " " + message + ": " + ex);
            System.Diagnostics.Trace.Flush();
        }
    }
}
