using System;

namespace Utility.Debug
{
    static class Log
    {
        const string timeformat = "HH:mm:ss.ffff";

        public static void DebugLogWrite(string txt)
        {
            System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + txt);
            System.Diagnostics.Trace.Flush();
        }

        public static void DebugLog(string txt)
        {
#if DBG
            System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + txt);
            System.Diagnostics.Trace.Flush();
#endif
        }

        public static void DebugLog(string format, params object[] args)
        {
#if DBG
            if (format.Contains("{") && format.Contains("}"))
                System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + string.Format(format, args));
            else
                System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]{string.Join(", ", args)}: " + format);
            System.Diagnostics.Trace.Flush();
#endif
        }

        public static void TraceLog(string txt)
        {
            System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + txt);
            System.Diagnostics.Trace.Flush();
        }

        public static void TraceLog(object value)
        {
            System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + value);
            System.Diagnostics.Trace.Flush();

        }

        public static void TraceLog(string format, params object[] args)
        {
            if (format.Contains("{") && format.Contains("}"))

                System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]" + string.Format(format, args));
            else
                System.Diagnostics.Trace.WriteLine($"[{DateTime.Now.ToString(timeformat)}]{string.Join(", ", args)}: " + format);
            System.Diagnostics.Trace.Flush();
        }
    }
}
