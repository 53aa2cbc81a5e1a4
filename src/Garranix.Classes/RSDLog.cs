/*
 * Sends report lines to the console and, once InitLog has run, to a log file beside the entry
 * assembly. The static Writer is shared: RSDLog opens and disposes it, and TheLog writes to it.
 */
using System;
using System.IO;
using System.Reflection;

namespace Garranix.Classes
{
    public enum LogType { Info, Error }

    public class RSDLog : IDisposable
    {
        internal static StreamWriter Writer;

        public static RSDLog InitLog()
        {
            Writer = new StreamWriter(Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".log"));
            return new RSDLog();
        }

        public void Dispose()
        {
            Writer.Dispose();
        }
    }

    public static class TheLog
    {
        public static void WriteLine(string text = "")
        {
            Console.WriteLine(text);
            // Before InitLog, Writer is null and only the console gets the line.
            RSDLog.Writer?.WriteLine(text);
        }

        public static void WriteLine(LogType type, string format, params object[] args)
        {
            WriteLine((type == LogType.Error ? "ERROR: " : "") + string.Format(format, args));
        }
    }
}
