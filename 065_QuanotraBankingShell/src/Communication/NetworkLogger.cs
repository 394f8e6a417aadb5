/*
 * Keeps an in-memory, newest-first list of timestamped network log lines, capped at MaxLogs.
 * WriteLine formats a line and feeds it to a dispatch queue. The queue's subscriber is the only
 * code that changes Logs and LogsCount: it adds at the front and drops from the back once the cap
 * is reached. GetLogs joins the current lines, newest first. The single instance is created on
 * first access to Instance.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Quanotra.Banking.Shell.Communication
{
    using System;
    using System.Globalization;

    class NetworkLogger
    {
        ~NetworkLogger()
        {
            LogsQueue.Dispose();
            Logs.Clear();
        }

        private NetworkLogger()
        {
            LogsQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<string>();
            Logs = new LinkedList<string>();
            LogsCount = 0;

            // Field initializers run before this body, so MaxLogs starts at 5000 and is replaced
            // only when NetworkLoggerMaxLogs is configured.
            int? maxLogs = InterfaceProvider.Provide<IConfiguration>().GetInt("NetworkLoggerMaxLogs");
            if(maxLogs != null)
            {
                MaxLogs = (int)maxLogs;
            }

            LogsQueue.Get()
            .Subscribe(line =>
            {
                try
                {
                    // Once LogsCount has reached MaxLogs, each new line goes in at the front and
                    // the oldest comes off the back. With MaxLogs 3, after lines a, b, c, d the
                    // list holds d, c, b.
                    Logs.AddFirst(line);

                    if (LogsCount < MaxLogs)
                    {
                        LogsCount++;
                    }
                    else
                    {
                        Logs.RemoveLast();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged together with the offending line, so the handler itself
                    // never throws.
                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteCrash(ex, "Error logging over network message \"{0}\"", line);
                }
            }, ex =>
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Error retrieving network message logs");
            });
        }


        public static NetworkLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NetworkLogger();
                }

                return NetworkLogger.instance;
            }
        }


        public void WriteLine(string format, params object[] args)
        {
            try
            {
                // Formatting errors land in the catch and are logged with the raw format string.
                // One example is a placeholder with no matching argument.
                var logMessage = string.Format(CultureInfo.InvariantCulture, format, args);
                // The timestamp is local time with hundredths of a second, giving lines shaped
                // like "[14:03:07.25] message".
                var formatted = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", DateTime.Now.ToString("HH:mm:ss.ff", CultureInfo.InvariantCulture), logMessage);

                // Wait blocks the caller until the feed operation has finished.
                LogsQueue
                    .Feed(formatted).Wait();
            }
            catch (Exception e)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(e, "Error logging over network message \"{0}\"", format);
            }
        }


        public string GetLogs()
        {
            // Lines come out newest first, separated by Environment.NewLine. An empty log gives an
            // empty string.
            return String.Join(Environment.NewLine, Logs);
        }


        private int MaxLogs = 5000;


        #region Instance fields


        private static NetworkLogger instance;
        private readonly LinkedList<string> Logs;
        private readonly IDispatchQueue<string> LogsQueue;
        private int LogsCount;


        #endregion
    }
}
