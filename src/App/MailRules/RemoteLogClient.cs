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
                remote = (IMailboxSession) Activator.GetObject(typeof (IMailboxSession), IpcEndpoint.GetChannelAddress() + LookupTables.dw());
                remote.GetTotalSize();
            }
            catch
            {
                remote = null;
            }

            return remote != null;
        }

        public static uint GetRemoteCount()
        {
            try
            {
                uint result = remote.GetTotalSize();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(nameof(GetRemoteCount), ex);
                return 0;
            }
        }

        public static bool SubmitEntry(ConnectionSettings settings)
        {
            try
            {
                WaitForIdle();
                remote.SetSessionState(settings);
                ClearError();

                return true;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dX(), ex);
            }

            return false;
        }

        public static ConnectionSettings? ReceiveEntry()
        {
            try
            {
                ConnectionSettings result = remote.GetSessionState();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dx(), ex);
            }

            return null;
        }

        public static void Configure(MailAccount account = null)
        {
            try
            {
                remote.SetMessage(account);
                ClearError();
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dY(), ex);
            }
        }

        public static bool? IsActive()
        {
            try
            {
                bool result = remote.IsOpen();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dy(), ex);
            }

            return null;
        }

        public static uint? TryGetCount()
        {
            try
            {
                uint result = remote.GetMessageCount();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dZ(), ex);
            }

            return null;
        }

        public static List<MailAccount> GetSettings()
        {
            try
            {
                List<MailAccount> result = remote.GetMessages();
                ClearError();

                return result;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.dz(), ex);
            }

            return null;
        }

        public static bool SaveSettings(List<MailAccount> accounts)
        {
            try
            {
                WaitForIdle();
                remote.SetMessages(accounts);
                ClearError();

                return true;
            }
            catch (Exception ex)
            {
                ReportError(LookupTables.EA(), ex);
            }

            return false;
        }

        private static void ClearError()
        {
            lock (sync)
            {
                if (lastErrorTime != null)
                    pendingEntries.Add(new LogEntry(LookupTables.Ea()));

                lastErrorTime = null;
            }
        }

        private static void ReportError(string operation, Exception ex)
        {
            lock (sync)
            {
                if (SettingsStore2.C() > 0 || lastErrorTime == null || (DateTime.Now - lastErrorTime.Value).TotalSeconds > 30)
                {
                    lastErrorTime = DateTime.Now;
                    pendingEntries.Add(SettingsStore2.C() > 0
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

        public static List<LogEntry> DrainLog()
        {
            List<LogEntry> result = new List<LogEntry>();

            try
            {
                result = remote.GetFolders();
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

        internal static void WaitForIdle()
        {
            ThreadPool.QueueUserWorkItem(WaitIdleWorker);
            idleEvent.WaitOne();
        }

        private static void WaitIdleWorker(object state)
        {
            // An unreachable service (null) ends the wait; the call that follows then fails.
            while (IsActive() ?? false)
                Thread.Sleep(500);

            idleEvent.Set();
        }
    }
}
