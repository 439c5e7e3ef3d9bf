/*
 * Static helpers that pass messages and exceptions to System.Diagnostics.Trace at info, warning
 * and error level, plus a marker attribute for methods.
 */
using System;
using System.Diagnostics;

namespace De.Lantavo.Common
{
    public static class LantavoTracer
    {
        public static void TraceInfo(string format, params object[] args)
        {
            // The format follows String.Format rules, so literal braces must be doubled.
            Trace.TraceInformation(format, args);
        }

        public static void TraceWarning(string format, params object[] args)
        {
            Trace.TraceWarning(format, args);
        }

        public static void TraceError(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void TraceException(Exception exception)
        {
            Trace.TraceError("{0}", exception);
        }

        public static void TraceException(Exception exception, string message)
        {
            // Writes the message first, then the exception's ToString text with its stack trace.
            Trace.TraceError("{0}: {1}", message, exception);
        }
    }

    /// <summary>
    /// Marks a method whose entry and exit belong in the trace
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LantavoTraceEntryExitAttribute : Attribute
    {
    }
}
