/*
 * Sends everything the process writes through Console to a per-module log file for as long as an
 * instance lives. The constructor reads the logging settings, cuts down an oversized old file,
 * opens a ConsoleTextWriter in append mode, swaps it in as Console.Out and writes a header.
 * Dispose writes a footer, puts the previous Console.Out back and closes the file. Each setting is
 * read lazily through RegFuncs and cached in a static field for the rest of the process. The
 * nested writer drops lines whose tag level does not pass the configured level, strips the tag and
 * can prefix a timestamp.
 */
using System;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Text;


namespace Rallato.Shared.Nondb
{
    public class GenericErrorLog : IDisposable
    {


        /// <summary>
        /// Null when logging is off or when the constructor failed before creating the writer;
        /// Dispose uses this to decide whether there is anything to undo.
        /// </summary>
        private ConsoleTextWriter _stream;
        /// <summary>
        /// The Console.Out that was in place before this log took over, kept so that Dispose can
        /// hand Console back to it.
        /// </summary>
        private readonly TextWriter _restore;
        /// <summary>
        /// Fallback size threshold in bytes, used by MaxLogSize when no MaxLogSize setting exists.
        /// </summary>
        private const int MAX_LOG_SIZE = 5120; //5k

        /// <summary>
        /// Undefined marks "not read yet"; after the first read the value stays fixed for the
        /// process, even if Dispose later rewrites the setting.
        /// </summary>
        private static EErrorLogEnableStates _errorLogEnableState = EErrorLogEnableStates.Undefined;

        public static EErrorLogEnableStates ErrorLoggingEnabled
        {
            get
            {
                if (_errorLogEnableState == EErrorLogEnableStates.Undefined)
                {  //Err log enabled can be set only once...per app execution     
                    // The stored integer is cast straight to the enum; when nothing is stored, the
                    // default is CreateLogIfAnyOperationFailsThenAutoFlush.
                    _errorLogEnableState = (EErrorLogEnableStates)RegFuncs.GetAppSettingsInt("General", "EnableErrorLog", (uint)EErrorLogEnableStates.CreateLogIfAnyOperationFailsThenAutoFlush);
                }
                return _errorLogEnableState;
            }            
        }
       
        public GenericErrorLog(string moduleName, bool ForceAutoLog = false)
        {
            // ForceAutoLog only overrides the NeverLog state; every other state creates the log
            // anyway.
            if (ErrorLoggingEnabled != EErrorLogEnableStates.NeverLog || ForceAutoLog)
            {
                try
                {
                    // The exports path is also the prefix of the log file name, so the directory
                    // must exist before the writer opens its file.
                    string sExports = RegFuncs.GetExportsPath();

                    if (!Directory.Exists(sExports))
                    {
                        Directory.CreateDirectory(sExports);
                    }

                    //Truncate the existing file if necessary
                    TruncateFileIfNeeded(ConsoleTextWriter.GenerateFileName(moduleName));

                    //Set new error loggging level
                    EGenericErrorLevel eLevel = (EGenericErrorLevel)RegFuncs.GetAppSettingsInt("General", "LogLevel", (uint)EGenericErrorLevel.Warning);

                    // The writer opens the file in append mode, so truncation has to run first and
                    // leaves only the kept tail for new lines to follow.
                    _stream = new ConsoleTextWriter(moduleName, ELogFormat.Text, eLevel);
                    // In all other enabled states the writer is not set to auto-flush, and output
                    // may stay buffered until Close in Dispose.
                    if (ErrorLoggingEnabled == EErrorLogEnableStates.AlwaysCreateLogFileAutoFlush)
                    {
                        _stream.AutoFlush = true;
                    }
                    //Save this off we we can restore it
                    _restore = Console.Out;

                    // From here on, Console.Write calls from any code in the process land in the
                    // file, subject to the writer's level filter.
                    Console.SetOut(_stream);
                    // The header is written only after SetOut because LogEntry writes through
                    // Console, not to _stream directly.
                    _stream.WriteHeader();
                }
                catch
                {
                    //HIDE the exception because there is no place to log the error (no console)
                }
            }
        }

        private static bool? _logInstrumentation = null;
        /// <summary>
        /// Reads the LogInstrumentation setting once (false when absent) and caches it;
        /// ParseStringForErrorLevel asks for it on every "[N]" line.
        /// </summary>
        internal static bool LogInstrumentation()
        {
            if (!_logInstrumentation.HasValue)
            {
                _logInstrumentation = RegFuncs.GetAppSettingsBool("General", "LogInstrumentation", false);
            }

            return _logInstrumentation.Value;
        }

        private static bool? _logTimeStamp = null;
        /// <summary>
        /// Defaults to true, so lines get timestamps unless the setting turns them off.
        /// </summary>
        internal static bool LogTimeStampEntry
        {
            get
            {
                if (!_logTimeStamp.HasValue)
                {
                    _logTimeStamp = RegFuncs.GetAppSettingsBool("General", "LogTimeStampEntry", true);
                }

                return _logTimeStamp.Value;
            }
        }

        private static bool? _logTrace = null;
        /// <summary>
        /// Defaults to false; it gates both LogStackTrace and whether "[T]" lines are written.
        /// </summary>
        internal static bool LogTrace
        {
            get
            {
                if (!_logTrace.HasValue)
                {
                    _logTrace = RegFuncs.GetAppSettingsBool("General", "LogTrace", false);
                }

                return _logTrace.Value;
            }
        }        

        private static int _maxFileSize = 0;
        public static int MaxLogSize
        {
            get
            {
                // Zero means "not read yet"; the setting falls back to MAX_LOG_SIZE.
                if (_maxFileSize == 0)
                {
                    _maxFileSize = (int)RegFuncs.GetAppSettingsInt("General", "MaxLogSize", MAX_LOG_SIZE);
                }
                return _maxFileSize;
            }
        }

        /// <summary>
        /// Writes the caller's stack as one "[T]"-tagged entry, and only when LogTrace is on.
        /// </summary>
        public static void LogStackTrace()
        {
            if (LogTrace)
            {
                StackTrace st = new StackTrace(true);
                StringBuilder sb = new StringBuilder();

                // Starts at frame 1 so that LogStackTrace's own frame is left out.
                for (int i = 1; i < st.FrameCount; i++)
                {
                    // The extra "\n" before each name, plus AppendLine's own newline, puts a blank
                    // line between the method names.
                    sb.AppendLine("\n" + st.GetFrame(i).GetMethod().Name);
                }

                Console.WriteLine("[T]Trace-----\n" + sb.ToString());
            }
        }


        /// <summary>
        /// When the file is larger than MaxLogSize, rewrites it so that only its last MaxLogSize/2
        /// bytes remain. For example, with MaxLogSize 5120 and an 8000-byte file, 2560 bytes are
        /// kept, starting at offset 8000 - 2560 = 5440.
        /// </summary>
        private void TruncateFileIfNeeded(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate))
                    {
                        if (fs.Length > MaxLogSize)
                        {
                            //Read the error log to an array
                            byte[] buf = new Byte[fs.Length];
                            // Reads the whole file into memory first, because FileMode.Create
                            // below empties the file before the tail is written back.
                            fs.Read(buf, 0, (int)fs.Length);
                            //Close the file
                            fs.Close();
                            //Create or overwrite the log file with only the last part of itself
                            using (FileStream fs2 = new FileStream(fileName, FileMode.Create))
                            {
                                fs2.Write(buf, buf.Length - (MaxLogSize / 2), (MaxLogSize / 2));
                                fs2.Flush();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This runs before Console.SetOut, so the message goes to whatever Console.Out was
                // before this log.
                Console.WriteLine("Unable to truncate the log file : " + e.Message);
            }

        }



        /// <summary>
        /// Order matters: the footer is written through Console, then Console is restored, and only
        /// then is the writer closed, so Console never points at a closed writer. Any exception is
        /// swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_stream != null)
                {              
                    // The footer goes through Console while it still points at this log's writer.
                    _stream.WriteFooter();
                    //if contructor called Console.SetOut(_stream) then restore it to what it was before                  
                    Console.SetOut(_restore);

                    // In CreateLogFileOnce mode, the setting is written as NeverLog after one
                    // logged run, so later runs of the app do not log.
                    if (ErrorLoggingEnabled == EErrorLogEnableStates.CreateLogFileOnce)
                    {
                        RegFuncs.WriteAppSettings("General", "EnableErrorLog", (uint)EErrorLogEnableStates.NeverLog);
                    }   

                    _stream.Close();
                    _stream.Dispose();
                    _stream = null;
                }              
            }
            catch {}
        }


        /// <summary>
        /// A StreamWriter on the module's log file that filters and formats only the string
        /// overloads of Write and WriteLine; other overloads go straight to StreamWriter.
        /// </summary>
        internal class ConsoleTextWriter : StreamWriter
        {
            private ELogFormat Format { get; set; }
            private EGenericErrorLevel Level { get; set; }

            private readonly string _module = string.Empty;
            /// <summary>
            /// Construction time, used by WriteFooter to report the elapsed time.
            /// </summary>
            private readonly DateTime _start = DateTime.Now;             

            public ConsoleTextWriter(string moduleName, ELogFormat eFormat, EGenericErrorLevel eLevel) : base(GenerateFileName(moduleName), append: true)
            {
             
                Format = eFormat;
                Level = eLevel;
                _module = moduleName;               
            }

            /// <summary>
            /// Builds the name as exports path + host name + "." + module + ".log". For example,
            /// host "PC1" and module "Ledger" give exportsPath + "PC1.Ledger.log". The path is
            /// joined by plain concatenation, so it needs a trailing separator.
            /// </summary>
            public static string GenerateFileName(string module)
            {
                return RegFuncs.GetExportsPath() + Dns.GetHostName() + "." + module + ".log";
            }


            public override System.Text.Encoding Encoding
            {
                get { return Encoding.Default; }
            }

            public override void WriteLine(string value)
            {
                if (ShouldThisLineLog(value))
                {
                    // base.WriteLine would call the Write override below and filter and format
                    // the line a second time.
                    base.Write(FormatLine(value) + NewLine);
                }  
            }

            public override void Write(string value)
            {
                if (ShouldThisLineLog(value))
                {
                    base.Write(FormatLine(value));
                }  
            }

            private bool ShouldThisLineLog(string value)
            {
                // Untagged, null or blank text parses as Detail, so such text is written only when
                // Detail passes the configured level.
                return value.ParseStringForErrorLevel() <= Level;
            }

            /// <summary>
            /// Strips a leading one-letter tag and optionally adds a timestamp. For example, "  [E]
            /// Failed" is trimmed to "[E] Failed" and becomes " Failed", keeping the space after
            /// the tag. With timestamps on, the result is the "o" round-trip time, then " : ", the
            /// text and a trailing space. Every separate Write call gets its own timestamp.
            /// </summary>
            private string FormatLine(string value)
            {
                // Untagged text is kept exactly as given, leading whitespace included; trimming is
                // only used for the tag test.
                string sNormalizedValue = value;

                if (!string.IsNullOrWhiteSpace(value))
                {                                        
                    string sTrimmedValue = value.TrimStart();

                    if (sTrimmedValue.Length > 2)
                    {
                        // Only a '[' letter ']' tag is stripped; other text starting with '[' stays.
                        if (sTrimmedValue[0] == '[' && char.IsLetter(sTrimmedValue[1]) && sTrimmedValue[2] == ']')
                        {
                            sNormalizedValue = sTrimmedValue.Substring(3);
                        }
                    }
                }

                if (LogTimeStampEntry)
                {
                    sNormalizedValue = DateTime.Now.ToString("o") + " : " + sNormalizedValue + " ";
                }
                       
                return sNormalizedValue;
            }

            internal void WriteHeader()
            {
                // Each line goes out through LogEntry with the "[H]" tag, so it reaches this
                // writer through Console and is then stripped of the tag.
                EGenericErrorLevel.HeaderFooter.LogEntry("----------------------------------------");
                EGenericErrorLevel.HeaderFooter.LogEntry("-- Log File for Dentrix " + _module);
                EGenericErrorLevel.HeaderFooter.LogEntry("-- " + DateTime.Now.ToLongDateString());
                EGenericErrorLevel.HeaderFooter.LogEntry("-- " + DateTime.Now.ToShortTimeString());
                EGenericErrorLevel.HeaderFooter.LogEntry("----------------------------------------");
            }

            internal void WriteFooter()
            {
                // Measured from this writer's construction, which is when the owning
                // GenericErrorLog was built.
                TimeSpan ts = DateTime.Now.Subtract(_start);
                EGenericErrorLevel.HeaderFooter.LogEntry("----------------------------------------");
                EGenericErrorLevel.HeaderFooter.LogEntry("-- End of Log File for Dentrix " + _module);
                EGenericErrorLevel.HeaderFooter.LogEntry("-- Elapsed Time:  " + ts.ToString());
                EGenericErrorLevel.HeaderFooter.LogEntry("----------------------------------------");
            }
        }
    }
}
