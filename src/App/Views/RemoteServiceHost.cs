/*
 * Server object that Logger.StartServer publishes over IPC in SingleCall mode, so each remote call
 * runs on a fresh instance. It keeps no state of its own and forwards every call to Logger's
 * engine, progress and entry list or to SettingsStore2.
 */
using System;
using System.Collections.Generic;
using App.Dialogs;
using App.MailRules;

namespace App.Views
{
    public class RemoteServiceHost : MarshalByRefObject, IMailboxSession
    {
        /// <summary>
        /// Logger.Engine() is dereferenced directly, so engine calls throw until Logger.SetEngine
        /// has run.
        /// </summary>
        public uint GetProcessedCount()
        {
            return Logger.Engine().GetProcessedCount();
        }

        public bool IsCheckRunning()
        {
            return Logger.Engine().IsCheckRunning();
        }

        public uint GetProgress()
        {
            return Logger.Progress();
        }

        public ConnectionSettings GetSmtpSettings()
        {
            return SettingsStore2.GetSmtpSettings();
        }

        public void SetSmtpSettings(ConnectionSettings settings)
        {
            SettingsStore2.SetSmtpSettings(settings);
        }

        public void RequestCheck(MailAccount account)
        {
            Logger.Engine().RequestCheck(account);
        }

        public List<MailAccount> GetAccounts()
        {
            return SettingsStore2.GetAccounts();
        }

        public void SetAccounts(List<MailAccount> accounts)
        {
            SettingsStore2.SetAccounts(accounts);
        }

        public List<LogEntry> TakeLogEntries()
        {
            return Logger.TakeEntries();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
