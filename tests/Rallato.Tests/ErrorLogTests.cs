/*
 * Checks GenericErrorLog, which captures console output while alive, filters each line by its
 * level tag and writes it between a header and a footer. The file is per host and per module, in
 * the exports folder. Settings are written to the app settings store first and read once by the
 * log, so each case runs through Isolated.Run. Cases cover level filtering, time stamps, trimming
 * an oversized old log, the four enable states and the performance line written from a finalizer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    /// <summary>
    /// The log reads its settings once per process, so each case runs in an AppDomain of its own
    /// with all of them set first.
    /// </summary>
    public class ErrorLogTests
    {
        /// <summary>
        /// MaxLogSize of 5120 is the limit the trimming case depends on. The flags switch time
        /// stamps, [N] instrumentation lines and [T] trace lines on.
        /// </summary>
        private static void Settings(EErrorLogEnableStates enable, EGenericErrorLevel level, bool timeStamps, bool instrumentation = false, bool trace = false)
        {
            RegFuncs.WriteAppSettings("General", "EnableErrorLog", (int)enable);
            RegFuncs.WriteAppSettings("General", "LogLevel", (int)level);
            RegFuncs.WriteAppSettings("General", "LogTimeStampEntry", timeStamps ? 1 : 0);
            RegFuncs.WriteAppSettings("General", "LogInstrumentation", instrumentation ? 1 : 0);
            RegFuncs.WriteAppSettings("General", "LogTrace", trace ? 1 : 0);
            RegFuncs.WriteAppSettings("General", "MaxLogSize", 5120);
        }

        private static string LogFile(string module)
        {
            // The file each log is expected to write: exports path, host name, module name, then
            // .log.
            return RegFuncs.GetExportsPath() + Dns.GetHostName() + "." + module + ".log";
        }

        private static string ReadShared(string file)
        {
            // FileShare.ReadWrite lets the test read a log that the still-open GenericErrorLog
            // holds for writing; a plain File.ReadAllText would fail while that writer is open.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader r = new StreamReader(fs))
                return r.ReadToEnd();
        }

        [Fact]
        public void LogWritesFilteredLinesBetweenHeaderAndFooter()
        {
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush, EGenericErrorLevel.Warning, false);
                // Console output is redirected before the log starts, so the test can show that
                // Dispose restores it: only "after" reaches this writer.
                StringWriter before = new StringWriter();
                Console.SetOut(before);
                using (new GenericErrorLog("FilterLog"))
                {
                    Console.WriteLine("[E] disk full");
                    Console.WriteLine("[w] low space");
                    Console.WriteLine("plain detail");
                    Console.WriteLine("[batch 7] nightly recall run");
                    Console.WriteLine("[T] trace");
                    Console.WriteLine("[N] perf");
                    Console.Write("[C] partial");
                }
                Console.WriteLine("after");
                string[] lines = File.ReadAllLines(LogFile("FilterLog"));
                Assert.Equal(" ----------------------------------------", lines[0]);
                Assert.Equal(" -- Log File for Dentrix FilterLog", lines[1]);
                Assert.Equal(new[] { " disk full", " low space", "plain detail", "[batch 7] nightly recall run" }, new[] { lines[5], lines[6], lines[7], lines[8] });
                // The [C] text ended without a newline, so the footer rule starts on the same
                // line.
                Assert.Equal(" partial ----------------------------------------", lines[9]);
                Assert.Equal(" -- End of Log File for Dentrix FilterLog", lines[10]);
                // Thirteen lines in all: five header lines, four entries, the joined line, the end
                // line and two more footer lines.
                Assert.Equal(13, lines.Length);
                Assert.Equal("after" + Environment.NewLine, before.ToString());
            });
        }

        [Fact]
        public void LevelAndTimeStampSettings()
        {
            Isolated.Run(() =>
            {
                // Level Error with time stamps, instrumentation and trace all switched on.
                Settings(EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush, EGenericErrorLevel.Error, true, true, true);
                using (new GenericErrorLog("LevelLog"))
                {
                    Console.WriteLine("[C] critical");
                    Console.WriteLine("[E] error");
                    Console.WriteLine("[W] warning");
                    Console.WriteLine("plain detail");
                    Console.WriteLine("[N] perf");
                    Console.WriteLine("[T] traced");
                    GenericErrorLog.LogStackTrace();
                }
                string text = File.ReadAllText(LogFile("LevelLog"));
                // Each entry begins with a round-trip ISO time that has seven fractional digits,
                // then " : " and the stripped text.
                Assert.Matches(@"\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{7}.* :  critical \r?\n", text);
                Assert.Contains(" :  error ", text);
                Assert.Contains(" :  perf ", text);
                Assert.Contains(" :  traced ", text);
                // At Error level both the Warning line and the untagged Detail line are dropped,
                // while [N] and [T] lines pass because their own switches are on.
                Assert.DoesNotContain("warning", text);
                Assert.DoesNotContain("plain detail", text);
                // LogStackTrace writes a Trace----- marker followed by the stack, which includes
                // this test method's name.
                Assert.Contains("Trace-----", text);
                Assert.Contains("LevelAndTimeStampSettings", text);
            });
        }

        [Fact]
        public void LargeLogKeepsItsLastHalfOfMaxLogSize()
        {
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush, EGenericErrorLevel.Warning, false);
                string file = LogFile("BigLog");
                StringBuilder old = new StringBuilder();
                // 600 lines of nine letters plus a newline make 6000 characters, above the 5120
                // MaxLogSize.
                for (int i = 0; i < 600; i++) old.Append((char)('a' + i % 26), 9).Append('\n');
                File.WriteAllText(file, old.ToString());
                new GenericErrorLog("BigLog").Dispose();
                // On opening, the oversized file keeps only its last 5120 / 2 = 2560 characters,
                // starting at offset 6000 - 2560 = 3440, and the new header is appended after
                // them.
                Assert.StartsWith(old.ToString().Substring(6000 - 2560), File.ReadAllText(file));

                File.WriteAllText(file, "small\n");
                new GenericErrorLog("BigLog").Dispose();
                // A file under the limit is kept whole, and the header follows it.
                Assert.StartsWith("small\n -----", File.ReadAllText(file));
            });
        }

        [Fact]
        public void EnableStates()
        {
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.NeverLog, EGenericErrorLevel.Warning, false);
                // NeverLog writes nothing, but the true constructor argument forces a file anyway.
                new GenericErrorLog("NeverLog").Dispose();
                Assert.False(File.Exists(LogFile("NeverLog")));
                new GenericErrorLog("ForcedLog", true).Dispose();
                Assert.True(File.Exists(LogFile("ForcedLog")));
            });
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.AlwaysCreateLogFileAutoFlush, EGenericErrorLevel.Warning, false);
                using (new GenericErrorLog("FlushLog"))
                {
                    Console.WriteLine("[E] flushed now");
                    // AlwaysCreateLogFileAutoFlush puts each entry on disk at once, so it is
                    // visible while the log is still open.
                    Assert.Contains("flushed now", ReadShared(LogFile("FlushLog")));
                }
            });
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush, EGenericErrorLevel.Warning, false);
                using (new GenericErrorLog("BufferedLog"))
                {
                    Console.WriteLine("[E] buffered");
                    // Under CreateLogIfAnyOperationFailsThenAutoFlush the entry is held back until
                    // Dispose.
                    Assert.DoesNotContain("buffered", ReadShared(LogFile("BufferedLog")));
                }
                Assert.Contains("buffered", File.ReadAllText(LogFile("BufferedLog")));
            });
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.CreateLogFileOnce, EGenericErrorLevel.Warning, false);
                new GenericErrorLog("OnceLog").Dispose();
                Assert.True(File.Exists(LogFile("OnceLog")));
                // CreateLogFileOnce writes the setting back to NeverLog after one log; the default
                // of 9 would come back only if the value were missing.
                Assert.Equal((uint)EErrorLogEnableStates.NeverLog, RegFuncs.GetAppSettingsInt("General", "EnableErrorLog", 9));
            });
        }

        [Fact]
        public void InstrumentationLoggerWritesWhenFinalized()
        {
            Isolated.Run(() =>
            {
                Settings(EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush, EGenericErrorLevel.Warning, false, true);
                using (new GenericErrorLog("PerfLog"))
                {
                    // Timing starts in its own method so no reference to the logger stays in this
                    // frame. The forced collection and the wait for finalizers make its PERF line
                    // appear before the log closes.
                    StartTiming();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                // The PERF line is tab-separated: the name, the elapsed time, then the tick count.
                Assert.Matches(@"PERF-\tLoadChart\tElapsed Time:[0-9:.,]+\tTicks:\d+", File.ReadAllText(LogFile("PerfLog")));
            });
        }

        private static void StartTiming()
        {
            new InstrumentationLogger("LoadChart").Dispose();
        }
    }
}
