/*
 * Declares a logger that takes a LogMessage, and three severity levels numbered 0 to 2.
 */
namespace ni.utils.log
{
    public interface ILogger
    {
        void log(LogMessage logInfo);
    }

    public enum LogSeverity
    {
        Message = 0,
        Warning = 1,
        Error = 2,
    }
}
