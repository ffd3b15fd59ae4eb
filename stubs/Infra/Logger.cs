// Stand-in for the platform logger (Welbetor.IA.iPCS.Platform.Infra.Common):
// each entry is written as one line to standard error.
using System;

namespace Welbetor.IA.iPCS.Platform.Infra.Common
{
    public enum LogType
    {
        Error,
        ERROR,
        Information,
        INFORMATION,
        NORMAL,
        FAILURE
    }

    public static class Logger
    {
        public static void SetLog(LogType logType, uint code, string source, string message)
        {
            Console.Error.WriteLine("{0:yyyy/MM/dd HH:mm:ss} {1} 0x{2:X} {3}: {4}", DateTime.Now, logType, code, source, message);
        }

        public static void SetExceptionLog(LogType logType, uint code, string source, Exception exception)
        {
            SetLog(logType, code, source, exception.GetType().FullName + ": " + exception.Message);
        }
    }
}
