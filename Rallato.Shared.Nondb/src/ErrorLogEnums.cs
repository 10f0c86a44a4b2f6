namespace Rallato.Shared.Nondb
{
    /// <summary>
    /// Log levels; lower is more important. A line is written when its level is at or below the
    /// configured LogLevel, so HeaderFooter always passes and DoNotLog never does.
    /// </summary>
    public enum EGenericErrorLevel
    {
        HeaderFooter = -1,
        Instrumentation = 0,
        Critical = 1,
        Error = 2,
        Detail = 3,
        Warning = 4,
        Trace = 5,
        DoNotLog = int.MaxValue,
    }

    /// <summary>
    /// The EnableErrorLog setting; Undefined means not yet read.
    /// </summary>
    public enum EErrorLogEnableStates
    {
        Undefined = -1,
        NeverLog = 0,
        CreateLogIfAnyOperationFailsThenAutoFlush = 1,
        AlwaysCreateLogFileAutoFlush = 2,
        CreateLogFileOnce = 3,
    }

    public enum ELogFormat
    {
        Text,
    }
}
