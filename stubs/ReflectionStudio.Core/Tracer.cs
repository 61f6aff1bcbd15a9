// Stand-in for the INTEX report shell's Tracer: writes each call as one line with its level
// to System.Diagnostics.Trace; the host chooses where the lines go.
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string where, Exception err)
        {
            Write("Error", err.Message + " " + where);
        }

        public static void Verbose(string where, string message)
        {
            Write("Verbose", where + " " + message);
        }

        // The shell says the text aloud; here it is only written.
        public static void Speak(string text)
        {
            Write("Speak", text);
        }

        static void Write(string level, string text)
        {
            Trace.WriteLine(level + ": " + (text ?? "").Replace(Environment.NewLine, " "));
        }
    }
}
