// Stand-in for the maker's toolkit (Nfx.Wpf): its logger writes to the trace.
using System;
using System.Diagnostics;

namespace Ellemex.Framework.Toolkit
{
    public static class Logger
    {
        public static void Error(string message)
        {
            Trace.TraceError(message);
        }
    }

    public class FrameworkException : Exception
    {
        public FrameworkException(string message)
            : base(message)
        {
        }
    }
}
