namespace LPRCommon.Utility.ErrorHandler
{
    /// <summary>
    /// Severity of a log entry, most severe first: an entry is written when its level is at or
    /// above GlobalErrorHandler.Level. The upper-case and prefixed names are the other spellings
    /// the callers use for the same levels.
    /// </summary>
    public enum LogLevelEnum
    {
        Fatal = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,
        VerboseDebug = 6,
        VeryVerboseDebug = 7,

        EMERG = Fatal,
        CRITICAL = Critical,
        ERROR = Error,
        LL_Exception = Error,
        LogLevelError = Error,
        ErrorLogLevelMax = Error,
        WARNING = Warning,
        NOTICE = Info,
        INFO = Info,
        Event = Info,
        DEBUG = Debug,
        LL_Debug = Debug,
        Verbose = VerboseDebug,
    }

    public delegate void NewErrorHandlerEventHandler(LogLevelEnum level, string message, string details, System.Exception excp);
}
