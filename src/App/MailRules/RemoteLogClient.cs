/*
 * Client side of the IPC link: it holds a proxy to the remote IMailboxSession and wraps each call
 * so that failures become log entries instead of exceptions. Every wrapper clears the error state
 * on success; on failure it reports the error, reconnects and returns a fallback of 0, false or
 * null. Local messages and error notes queue in pendingEntries under sync until DrainLog merges
 * them with the remote log. Calls that write settings first wait until no check is running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using App.Dialogs;
using Lookup;
using Pop3Connector;

namespace App.MailRules
{
    internal static class RemoteLogClient
    {
        internal static IMailboxSession remote;
        private static readonly object sync = new object();
        private static readonly List<LogEntry> pendingEntries = new List<LogEntry>();
        private static readonly AutoResetEvent idleEvent = new AutoResetEvent(false);
        private static DateTime? lastErrorTime;

        public static bool Connect()
        {
            try
            {
                // Activator.GetObject only builds a proxy without contacting the server, so the
                // GetProgress call is the real probe; any failure leaves remote null.
                remote = (IMailboxSession) Activator.GetObject(typeof (IMailboxSession), IpcEndpoint.GetChannelAddress() + LookupTables.dw());
                remote.GetProgress();
            }
            catch
            {
                remote = null;
            }

            return remote != null;
        }

        public static uint GetProgress()
        {
            try
            {
                // While remote is null this call throws, which goes through ReportError and so
                // retries Connect.
                uint result = remote.GetProgress();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(nameof(GetProgress), ex);
                return 0;
            }
        }

        public static bool SaveSmtpSettings(ConnectionSettings settings)
        {
            try
            {
                WaitForIdle();
                remote.SetSmtpSettings(settings);
                ClearError();

                return true;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dX(), ex);
            }

            return false;
        }

        public static ConnectionSettings? GetSmtpSettings()
        {
            try
            {
                ConnectionSettings result = remote.GetSmtpSettings();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dx(), ex);
            }

            return null;
        }

        public static void RequestCheck(MailAccount account = null)
        {
            try
            {
                remote.RequestCheck(account);
                ClearError();
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dY(), ex);
            }
        }

        public static bool? IsCheckRunning()
        {
            try
            {
                bool result = remote.IsCheckRunning();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dy(), ex);
            }

            return null;
        }

        public static uint? GetProcessedCount()
        {
            try
            {
                uint result = remote.GetProcessedCount();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dZ(), ex);
            }

            return null;
        }

        public static List<MailAccount> GetAccounts()
        {
            try
            {
                List<MailAccount> result = remote.GetAccounts();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dz(), ex);
            }

            return null;
        }

        public static bool SaveAccounts(List<MailAccount> accounts)
        {
            try
            {
                WaitForIdle();
                remote.SetAccounts(accounts);
                ClearError();

                return true;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.EA(), ex);
            }

            return false;
        }

        /// <summary>
        /// Adds the LookupTables.Ea() entry only on the first success after an error, so a restored
        /// link is logged once.
        /// </summary>
        private static void ClearError()
        {
            lock (sync)
            {
                if (lastErrorTime != null)
                    pendingEntries.Add(new LogEntry(LookupTables.Ea()));

                lastErrorTime = null;
            }
        }

        /// <summary>
        /// Without debug logging, a run of failures is logged at most once per 30 seconds. Example:
        /// failures at 0, 10 and 31 seconds are logged at 0 and 31. With debug logging, each
        /// failure is logged with its operation and message. Connect runs inside the lock, so Log
        /// and DrainLog wait while it retries.
        /// </summary>
        private static void ReportError(string operation, Exception ex)
        {
            lock (sync)
            {
                if (SettingsStore2.GetDebugLevel() > 0 || lastErrorTime == null || (DateTime.Now - lastErrorTime.Value).TotalSeconds > 30)
                {
                    lastErrorTime = DateTime.Now;
                    pendingEntries.Add(SettingsStore2.GetDebugLevel() > 0
                               ? new LogEntry(LookupTables.Eb() + operation + LookupTables.EC() + ex.Message, LogLevel.Error)
                               : new LogEntry(LookupTables.EB(), LogLevel.Error));
                }

                Connect();
            }
        }

        public static void Log(string message)
        {
            lock (sync)
            {
                pendingEntries.Add(new LogEntry(message));
            }
        }

        /// <summary>
        /// Remote entries come first, then local pending ones, and the sort interleaves them by
        /// timestamp and sequence. A failing sort is ignored and the list is returned in whatever
        /// order it has; pending entries are cleared either way.
        /// </summary>
        public static List<LogEntry> DrainLog()
        {
            List<LogEntry> result = new List<LogEntry>();

            try
            {
                result = remote.TakeLogEntries();
                ClearError();
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.Ec(), ex);
            }

            lock (sync)
            {
                result.AddRange(pendingEntries);

                try
                {
                    result.Sort();
                }
                catch {}

                pendingEntries.Clear();
            }

            return result;
        }

        /// <summary>
        /// Blocks the caller until a thread-pool worker finds no check running; SaveSmtpSettings
        /// and SaveAccounts use it so that settings are sent only between checks.
        /// </summary>
        internal static void WaitForIdle()
        {
            ThreadPool.QueueUserWorkItem(WaitIdleWorker);
            idleEvent.WaitOne();
        }

        /// <summary>
        /// Polls every 500 ms. The AutoResetEvent releases one waiter per Set, and each WaitForIdle
        /// call queues its own worker, so concurrent waits are each signalled once.
        /// </summary>
        private static void WaitIdleWorker(object state)
        {
            // An unreachable service (null) ends the wait; the call that follows then fails.
            while (IsCheckRunning() ?? false)
                Thread.Sleep(500);

            idleEvent.Set();
        }
    }
}
