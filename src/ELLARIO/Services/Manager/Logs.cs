/*
 * Writes through two log4net loggers that the static constructor sets up once, on first use of the
 * class.
 */
using System;
using log4net;
using log4net.Config;

namespace ELLARIO.Services.Manager
{
    /// <summary>
    /// 日志（log4net，配置在 log4net 节）
    /// </summary>
    public static class Logs
    {
        private static readonly ILog errorLog;
        private static readonly ILog udpLog;

        static Logs()
        {
            // Reads the log4net section of the application config; a logger named ErrorLog or
            // UDPLog that has no entry there inherits the root logger's setup.
            XmlConfigurator.Configure();
            errorLog = LogManager.GetLogger("ErrorLog");
            udpLog = LogManager.GetLogger("UDPLog");
        }

        public static void WriteErrorLog(Exception ex)
        {
            // The exception's Message becomes the log message, so a null ex throws here.
            errorLog.Error(ex.Message, ex);
        }

        public static void WriteTimingUDPLog(string message)
        {
            udpLog.Info(message);
        }

        public static void WriteErrorTimingUDPLog(string message, Exception ex)
        {
            udpLog.Error(message, ex);
        }
    }
}
