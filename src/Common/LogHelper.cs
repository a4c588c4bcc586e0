/*
 * Sends application messages to one log4net logger named "LogHelper" through the single shared
 * instance returned by GetLogHelper. Error messages are written at error level and every other
 * LogType at info level.
 */
using log4net;

namespace Beldevo.Year_2020_Rep.Common
{
    public enum LogType
    {
        Error,
        Oplog
    }

    /// <summary>
    /// 日志，写入 log4net
    /// </summary>
    public class LogHelper
    {
        private static readonly LogHelper _logHelper = new LogHelper();
        private readonly ILog _log = LogManager.GetLogger("LogHelper");

        public static LogHelper GetLogHelper()
        {
            return _logHelper;
        }

        public void Writelog(LogType type, string text)
        {
            if (type == LogType.Error)
            {
                _log.Error(text);
            }
            else
            {
                _log.Info(text);
            }
        }
    }
}
