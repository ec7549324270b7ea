/*
 * A sink for log lines; LoggerHandlerManager calls Publish under its lock.
 */
namespace LauncherLog.Handlers
{
    public interface ILoggerHandler
    {
        void Publish(string line);
    }
}
