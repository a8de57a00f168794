/*
 * Static wrapper over NLog. Init installs a configuration with one file target, sends every logger
 * and level to it, and writes a separate file per level per day under the given root. Each write
 * method first checks a flag on the shared LogConfig, which SetLogConfig can replace. It then
 * walks the call stack to get a logger named after the calling type. Error and Operation also
 * raise static events after writing, and any exception a subscriber throws is swallowed.
 */
using System;
using NLog;
using NLog.Targets;
using System.IO;
using System.Diagnostics;
using pelnoLio.Models;

namespace pelnoLio.Utils 
{
    public static class Log 
    {
        private static string LogPath;
        /// <summary>
        /// Default instance, used until SetLogConfig supplies another one; its flags decide which
        /// write methods do anything.
        /// </summary>
        private static LogConfig LogConfig=new LogConfig();
        public static void SetLogConfig(LogConfig logConfig)
        {
            LogConfig = logConfig;
        }
        /// <summary>
        /// 初始化日志
        /// </summary>
        /// <param name="logPath">日志存储根目录</param>
        public static void Init(string logPath) 
        {
            LogPath = logPath;

            var config = new NLog.Config.LoggingConfiguration();

            // Target where to log to: File
            var fileTarget = new FileTarget("filelog") { CreateDirs = true, FileName = Path.Combine(logPath, "${level}" + Path.DirectorySeparatorChar + "${date:format=yyyy-MM-dd}.log") };
            fileTarget.Layout = "[${date:format=HH\\:mm\\:ss}] [${level}] [${logger}] : ${message}${exception:format=toString}";
            // 5 * 1024 * 1024 = 5,242,880 bytes; a file past this size is archived.
            fileTarget.ArchiveAboveSize = 5 * 1024 * 1024;// 5M 切割日志，防止单个文件过大
            config.AddTarget("filelog", fileTarget);

            // 日志记录规则
            config.AddRuleForAllLevels("filelog", "*");

            // Assigning the property makes NLog apply this configuration to all loggers it hands
            // out from now on.
            LogManager.Configuration = config;
        }

        public static Logger Logger
        {
            get
            {
                // Fallback name if no frame outside this class is found.
                var type = typeof(Utils.Log);
                var stackTrace = new StackTrace(false);
                var meetLogType = false;
                // The scan skips frames until it meets one declared by Log, then skips further Log
                // frames, and stops at the first other type. For Foo.Bar -> Log.Debug ->
                // get_Logger, the logger is named after Foo.
                for (var i = 0; i < stackTrace.FrameCount; i++)
                {
                    var declaringType = stackTrace.GetFrame(i).GetMethod()?.DeclaringType;
                    if (declaringType == null) continue;
                    if (!meetLogType)
                    {
                        if (declaringType == typeof(Utils.Log))
                        {
                            meetLogType = true;
                        }
                        continue;
                    }
                    if (declaringType == typeof(Utils.Log)) continue;
                    type = declaringType;
                    break;
                }
                return LogManager.GetLogger(type.FullName);
            }
        }

        public static event EventHandler<ErrorLogEventArgs> ErrorLogged;
        public static event EventHandler<OperationLogEventArgs> OperationLogged;
        /// <summary>
        /// debug 日志
        /// </summary>
        public static void Debug(string message)
        {
            if (!LogConfig.IsWriteDebug)
            {
                return;
            }
            // A CRLF is appended, so each debug entry ends with an extra blank line.
            Logger.Debug(message+"\r\n");
        }
        /// <summary>
        /// debug 日志
        /// </summary>
        public static void Debug(Type t, string message)
        {
            if (!LogConfig.IsWriteDebug)
            {
                return;
            }
            Logger.Debug(message + "\r\n");
        }
        /// <summary>
        /// error 日志
        /// </summary>
        public static void Error(string message, Exception exception=null) 
        {
            if (!LogConfig.IsWriteError)
            {
                return;
            }
            if (exception == null)
            {
                Logger.Error(message);
            }
            else
            {
                // Passing an exception raises the entry to Fatal, so it goes to the Fatal folder
                // rather than Error.
                Logger.Fatal(exception, message);
            }

            try
            {
                // Sender is null because the event is static. The catch keeps a failing subscriber
                // from breaking the caller.
                ErrorLogged?.Invoke(null, new ErrorLogEventArgs { Message = message, Exception = exception });
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// 操作日志
        /// </summary>
        public static void Operation(string position, string type, string description="") 
        {
            if (!LogConfig.IsWriteInfo)
            {
                return;
            }
            // The message reads "在 {position} 执行 {type} ： {description}"; description defaults to
            // empty.
            Logger.Info(string.Format("在 {0} 执行 {1} ： {2}", position, type, description));

            try
            {
                OperationLogged?.Invoke(null, new OperationLogEventArgs { Position = position,Type=type,Description= description });
            }
            catch
            {
                // ignored
            }
        }

        public static void Trace(string message)
        {
            if (!LogConfig.IsWriteTrace)
            {
                return;
            }
            Logger.Trace(message);
        }

        /// <summary>
        /// Carries the same message and exception that were just written, for ErrorLogged
        /// subscribers.
        /// </summary>
        public class ErrorLogEventArgs : EventArgs
        {
            public string Message { get; set; }

            public Exception Exception { get; set; }
        }
        public class OperationLogEventArgs : EventArgs
        {
            public string Position { get; set; }
            public string Type { get; set; }
            public string Description { get; set; }
        }
    }
}
