/*
 * Converts between log levels and three-character bracket tags such as "[E]". It writes tagged
 * lines to Console and reads a line's leading tag back into a level for the log writer's filter.
 * Tag matching ignores case. Instrumentation and trace tags resolve, through cached settings,
 * either to HeaderFooter or to DoNotLog, and any untagged or unknown text counts as Detail.
 */
namespace Rallato.Shared.Nondb
{
    public static class GenericErrorLogExtensionMethods
    {
        public const string INSTRUMENTATION_DELIMITER = "[N]";
        public const string CRITICAL_DELIMITER = "[C]";
        public const string ERROR_DELIMITER = "[E]";
        public const string DETAIL_DELIMITER = "[D]";
        public const string WARNING_DELIMITER = "[W]";
        public const string TRACE_DELIMITER = "[T]";
        /// <summary>
        /// Internal, so only this assembly can produce header-tagged lines that are always treated
        /// as HeaderFooter.
        /// </summary>
        internal const string HEADER_DELIMITER = "[H]"; 
        
        /// <summary>
        /// Levels that have no tag of their own, such as DoNotLog, get an empty string.
        /// </summary>
        public static string GetDelimiterString(this EGenericErrorLevel eErrorLevel)
        {
            switch (eErrorLevel)
            {
                case (EGenericErrorLevel.Instrumentation):
                    return INSTRUMENTATION_DELIMITER;
                case (EGenericErrorLevel.Critical):
                    return CRITICAL_DELIMITER;
                case (EGenericErrorLevel.Error):
                    return ERROR_DELIMITER;
                case (EGenericErrorLevel.Detail):
                    return DETAIL_DELIMITER;
                case (EGenericErrorLevel.Trace):
                    return TRACE_DELIMITER;
                case (EGenericErrorLevel.Warning):
                    return WARNING_DELIMITER;
                case EGenericErrorLevel.HeaderFooter:
                    return HEADER_DELIMITER;
                default:
                    return string.Empty;
            }
        }

        public static void LogEntry(this EGenericErrorLevel elogLevel, string testMe)
        {
            // For example, Error with "disk full" becomes "[E] disk full". The line goes wherever
            // Console.Out points at the time, which may be a GenericErrorLog file.
            System.Console.WriteLine(GetDelimiterString(elogLevel) + " " + testMe);
        }

        public static EGenericErrorLevel ParseStringForErrorLevel(this string testMe)
        {
            EGenericErrorLevel eRetVal = EGenericErrorLevel.Detail;

            if (!string.IsNullOrWhiteSpace(testMe))
            {
                string sTrimTestMe = testMe.TrimStart();
                // Only the brackets at positions 0 and 2 are checked here; the letter itself is
                // matched by the case-insensitive three-character compares below. For example, "
                // [w] low" gives Warning, and "[X] foo" falls through to Detail.
                if ((sTrimTestMe.Length >= 3) && (sTrimTestMe[0] == '[') && (sTrimTestMe[2] == ']'))
                {
                    if (string.Compare(INSTRUMENTATION_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        // When instrumentation logging is on, instrumentation lines are reported
                        // as HeaderFooter rather than by a level of their own; otherwise they are
                        // marked DoNotLog.
                        if (GenericErrorLog.LogInstrumentation())
                        {
                            return EGenericErrorLevel.HeaderFooter;
                        }
                        return EGenericErrorLevel.DoNotLog;
                    }
                    if (string.Compare(CRITICAL_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        return EGenericErrorLevel.Critical;
                    }
                    if (string.Compare(ERROR_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        return EGenericErrorLevel.Error;
                    }
                    if (string.Compare(DETAIL_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        return EGenericErrorLevel.Detail;
                    }
                    if (string.Compare(WARNING_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        return EGenericErrorLevel.Warning;
                    }
                    if (string.Compare(TRACE_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        // Trace lines follow the same on/off pattern as instrumentation lines,
                        // gated by the LogTrace setting.
                        if (GenericErrorLog.LogTrace)
                        {
                            return EGenericErrorLevel.HeaderFooter;
                        }
                        return EGenericErrorLevel.DoNotLog;
                    }
                    if (string.Compare(HEADER_DELIMITER, 0, sTrimTestMe, 0, 3, true) == 0)
                    {
                        return EGenericErrorLevel.HeaderFooter;
                    }

                }
                
            }               

            return eRetVal;
        }
    }   
}
