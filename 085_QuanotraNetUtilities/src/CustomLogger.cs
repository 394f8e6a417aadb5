/*
 * Wraps a logger for one category inside a logger factory that the wrapper owns and that writes to
 * the console, forwarding every ILogger call to that logger. Disposing the wrapper disposes the
 * factory, so each instance should be disposed once logging through it is finished.
 */
using Microsoft.Extensions.Logging;
using MlLogLevel = Microsoft.Extensions.Logging.LogLevel;
using System;

namespace Quanotra.Net.Utilities
{
    public sealed class CustomLogger : IDisposable, ILogger
    {
        public CustomLogger(string categoryName)
        {
            if (categoryName == null)
            {
                throw new ArgumentNullException(nameof(categoryName));
            }

            // Each instance builds its own factory rather than sharing one, so two CustomLogger
            // objects keep separate console providers.
            loggerFactory = LoggerFactory.Create(
                builder =>
                {
                    // Framework categories are cut to Warning, while Quanotra categories log down
                    // to Trace.
                    builder
                        .AddFilter("Microsoft", MlLogLevel.Warning)
                        .AddFilter("System", MlLogLevel.Warning)
                        .AddFilter("Quanotra", MlLogLevel.Trace)
                        .AddConsole();
                });

            logger = loggerFactory.CreateLogger(categoryName);
        }

        public void Dispose()
        {
            // The factory is created in the constructor and owned only by this instance, so
            // disposing it here ends its providers as well.
            loggerFactory.Dispose();
        }

        public void Log<TState>(
            MlLogLevel logLevel,
            EventId eventId,
            TState state,
            Exception? exception,
            Func<TState, Exception?, string> formatter)
            => logger.Log(logLevel, eventId, state, exception, formatter);

        public bool IsEnabled(MlLogLevel logLevel)
            => logger.IsEnabled(logLevel);

        public IDisposable BeginScope<TState>(TState state)
            => logger.BeginScope(state);

        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger logger;
    }
}
