/*
 * Stores a name and its construction time, and when instrumentation logging is on, the finalizer
 * writes a "[N]"-tagged PERF line with the elapsed time and ticks. Because the line is written at
 * finalization, the measured time runs from construction to whenever the garbage collector
 * finalizes the object; Dispose does nothing.
 */
using System;

namespace Rallato.Shared.Nondb
{
    public class InstrumentationLogger : IDisposable
    {
        private readonly string _name;
        private readonly DateTime _startTime;

        public InstrumentationLogger(string name)
        {
            _name = name;
            _startTime = DateTime.Now;
        }

        ~InstrumentationLogger()
        {
            if (GenericErrorLog.LogInstrumentation())
            {
                var t = DateTime.Now.Subtract(_startTime);
                // The line carries tab-separated fields: the name, the elapsed time in "G" format
                // and the raw tick count.
                EGenericErrorLevel.Instrumentation.LogEntry(string.Format("PERF-\t{0}\tElapsed Time:{1}\tTicks:{2}", _name, t.ToString("G"), t.Ticks));
            }
        }

        public void Dispose()
        {
        }
    }
}
