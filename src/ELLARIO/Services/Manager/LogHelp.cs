/*
 * Routes exceptions to Logs.WriteErrorLog.
 */
using System;

namespace ELLARIO.Services.Manager
{
    /// <summary>
    /// 异常日志
    /// </summary>
    public static class LogHelp
    {
        public static void WriteExceptionLog(Exception ex)
        {
            Logs.WriteErrorLog(ex);
        }

        /// <summary>
        /// 带来源与说明的异常日志
        /// </summary>
        public static void WriteExceptionLog(Exception ex, string source, string remark)
        {
            // The wrapper's message is the source and remark joined by a space, for example "Order
            // save", and the original exception is kept as InnerException.
            Logs.WriteErrorLog(new Exception(source + " " + remark, ex));
        }
    }
}
