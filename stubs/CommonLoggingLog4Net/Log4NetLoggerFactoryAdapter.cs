// Stand-in for Common.Logging's log4net adapter (Common.Logging.Log4Net), which is not served for net48.
// Common.Logging makes the adapter that common/logging names in the program's configuration file, with the
// section's arguments; the adapter configures log4net from the same file's log4net section (the real adapter's
// configType INLINE, the one each App.config gives) and hands every logger call on to log4net.
using System;
using Common.Logging.Configuration;
using Common.Logging.Factory;
using log4net.Config;
using log4net.Core;

namespace Common.Logging.Log4Net
{
    public class Log4NetLoggerFactoryAdapter : AbstractCachingLoggerFactoryAdapter
    {
        public Log4NetLoggerFactoryAdapter(NameValueCollection properties)
        {
            XmlConfigurator.Configure();
        }

        protected override ILog CreateLogger(string name)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(name).Logger);
        }
    }

    public class Log4NetLogger : AbstractLogger
    {
        private readonly ILogger logger;

        public Log4NetLogger(ILogger logger)
        {
            this.logger = logger;
        }

        public override bool IsTraceEnabled { get { return logger.IsEnabledFor(Level.Trace); } }
        public override bool IsDebugEnabled { get { return logger.IsEnabledFor(Level.Debug); } }
        public override bool IsInfoEnabled { get { return logger.IsEnabledFor(Level.Info); } }
        public override bool IsWarnEnabled { get { return logger.IsEnabledFor(Level.Warn); } }
        public override bool IsErrorEnabled { get { return logger.IsEnabledFor(Level.Error); } }
        public override bool IsFatalEnabled { get { return logger.IsEnabledFor(Level.Fatal); } }

        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            logger.Log(typeof(AbstractLogger), ToLevel(level), message, exception);
        }

        private static Level ToLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.All: return Level.All;
                case LogLevel.Trace: return Level.Trace;
                case LogLevel.Debug: return Level.Debug;
                case LogLevel.Info: return Level.Info;
                case LogLevel.Warn: return Level.Warn;
                case LogLevel.Error: return Level.Error;
                case LogLevel.Fatal: return Level.Fatal;
                default: return Level.Off;
            }
        }
    }
}
