using System;
using System.Collections.Generic;
using App.Dialogs;
using App.MailRules;

namespace App.Views
{
    public class RemoteServiceHost : MarshalByRefObject, IMailboxSession
    {
        public uint GetMessageCount()
        {
            return Logger.OutputSink().GetProcessedCount();
        }

        public bool IsOpen()
        {
            return Logger.OutputSink().IsCheckRunning();
        }

        public uint GetTotalSize()
        {
            return Logger.SessionCount();
        }

        public ConnectionSettings GetSessionState()
        {
            return SettingsStore2.B();
        }

        public void SetSessionState(ConnectionSettings d)
        {
            SettingsStore2.A(d);
        }

        public void SetMessage(MailAccount d)
        {
            Logger.OutputSink().RequestCheck(d);
        }

        public List<MailAccount> GetMessages()
        {
            return SettingsStore2.GetAccounts();
        }

        public void SetMessages(List<MailAccount> d)
        {
            SettingsStore2.A(d);
        }

        public List<LogEntry> GetFolders()
        {
            return Logger.TakeEntries();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
