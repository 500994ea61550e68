/*
 * Sends errors, events and a user id to Sentry, and attaches the tail of a local log file to error
 * reports. A subclass supplies the log path and its own SDK options, and `Initialize()` must be
 * called before anything else. Errors then pass through a before-send hook that reads the log
 * through `TailLog`, where a bounded queue keeps only the most recent lines. `AddLogsToHint` joins
 * those lines into one attachment. Named events become breadcrumbs plus a short transaction tagged
 * with their properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Geode.Core.Model;
using Sentry;

namespace Geode.Core.Services
{
    public abstract partial class SentryAnalyticsService : IAnalytics
    {
        private const int AttachmentLogLines = 2000;
        private const string EventTransactionName = "event";
        
        private readonly IUserIdProvider _userIdProvider;
        
        protected SentryAnalyticsService(IUserIdProvider userIdProvider)
        {
            _userIdProvider = userIdProvider;
        }
        
        protected abstract string GetLogFilePath();
        
        protected abstract void Initialize(SentryOptions options);

        private void AddLogsToHint(SentryHint hint)
        {
            try
            {
                string content = string.Join(Environment.NewLine, TailLog());

                if (string.IsNullOrWhiteSpace(content))
                {
                    return;
                }

                // Any failure while reading or attaching is swallowed, so a report is still sent
                // without logs rather than lost.
                hint.AddAttachment(Encoding.UTF8.GetBytes(content), GetSentryErrorLogFileName());
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Uses local time, so each attachment name carries the moment the report was built, for
        /// example FenvedorConnect_2024-01-31_14-05-09.log.
        /// </summary>
        private static string GetSentryErrorLogFileName() => $"FenvedorConnect_{DateTimeOffset.Now:yyyy-MM-dd_HH-mm-ss}.log";

        public void Initialize()
        {
            SentrySdk.Init(options =>
            {
                // The subclass configures options first, so the sample rate set next overrides any
                // value it chose; 1.0 sends every transaction.
                Initialize(options);
                options.TracesSampleRate = 1.0;
                options.SetBeforeSend((sentryEvent, hint) =>
                {
                    // Logs are added only when the event has no attachments yet, and the event is
                    // always returned, so nothing is dropped here.
                    if (!(hint?.Attachments?.Count > 0))
                    {
                        AddLogsToHint(hint);
                    }

                    return sentryEvent;
                });
            });
            
            SentrySdk.ConfigureScope(scope =>
            {
                // Scope is set after `Init` so every later event and transaction carries this user
                // id.
                scope.User = new SentryUser
                {
                    Id = _userIdProvider.GetUserId(),
                };
            });
        }

        private List<string> TailLog()
        {
            try
            {
                // Get log file path
                string logFilePath = GetLogFilePath();

                // A missing or empty path yields no lines, which `AddLogsToHint` treats as nothing
                // to attach.
                if (string.IsNullOrEmpty(logFilePath) || !File.Exists(logFilePath))
                {
                    return new List<string>();
                }

                // Read log file (allow reading while file is in use in other processes)
                using FileStream fileStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using StreamReader reader = new StreamReader(fileStream);

                // Keep total AttachmentLogLines in the log
                SizedQueue<string> logLines = new SizedQueue<string>(AttachmentLogLines);

                // Loop until end of file
                while (!reader.EndOfStream)
                {
                    logLines.Enqueue(reader.ReadLine());
                }

                // Return all lines in buffer
                return logLines.ToList();
            }
            catch
            {
                // Ignore
                return new List<string>();
            }
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // Add event as breadcrumb
            SentrySdk.AddBreadcrumb(name, data: properties);

            // The transaction is named with the constant and uses the event name as its operation.
            // It finishes right away, so it records the event rather than timing work.
            ITransactionTracer transaction = SentrySdk.StartTransaction(EventTransactionName, name);

            // If properties are defined, add them as tags
            if (properties is not null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in properties)
                {
                    if (keyValuePair.Key != null)
                    {
                        // Keys and values are lowercased. Null keys are skipped and null values
                        // become empty tags.
                        transaction.SetTag(keyValuePair.Key.ToLower(), keyValuePair.Value?.ToLower() ?? string.Empty);
                    }
                }
            }
            
            transaction.Finish();
        }

        public void CaptureException(Exception exception)
        {
            SentrySdk.CaptureException(exception);
        }
        
        private sealed partial class SizedQueue<T> : Queue<T>
        {
            private readonly int _maxSize;

            public void Enqueue(T item)
            {
                base.Enqueue(item);

                // Removing one item after each add holds the count at the limit and keeps the
                // newest items.
                if (Count > _maxSize)
                {
                    Dequeue();
                }
            }
        }
    }
}
