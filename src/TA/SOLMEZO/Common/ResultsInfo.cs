using System;
using TA.SOLMEZO.Common.ApplicationLog;

namespace TA.SOLMEZO.Common
{
    public enum Modules
    {
        CMSBusiness,
        RMSBusiness
    }

    public class ExceptionInfo
    {
        public ExceptionInfo(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public static class ResultsInfo
    {
        /// <summary>
        /// Logs the result of a call and hands it back unchanged.
        /// </summary>
        public static Result<T> SetandLogResult<T>(Result<T> result, Modules module, string method)
        {
            ApplicationLog.ApplicationLog.Write(result.IsSuccess ? LogTypes.INFO : LogTypes.ERROR, module, method, result.ResultMessage, null);
            return result;
        }

        /// <summary>
        /// Logs the exception and turns it into a failed result carrying its message.
        /// </summary>
        public static Result<T> HandleException<T>(ExceptionInfo exceptionInfo, T value, Modules module, string method)
        {
            ApplicationLog.ApplicationLog.Write(LogTypes.ERROR, module, method, exceptionInfo.Exception.Message, exceptionInfo.Exception);
            return new Result<T> { IsSuccess = false, ResultMessage = exceptionInfo.Exception.Message, Value = value };
        }
    }
}
