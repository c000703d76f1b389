/*
 * Lets other code, including callers in another application domain that reach it through a proxy
 * because it derives from MarshalByRefObject, see and control the mail checker. Each member
 * forwards at once to MailChecker or Core.Settings, and this class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using Pop3Connector.Core;

namespace Pop3Connector
{
    public class CommunicationObject : MarshalByRefObject, ICommunication
    {
        #region ICommunication Members

        public uint MessagesProcessed
        {
            get
            {
                return MailChecker.Instance().GetMessagesProcessed();
            }
        }

        public bool CurrentlyActive
        {
            get
            {
                return MailChecker.Instance().IsActive();
            }
        }

        public uint ProgressValue
        {
            get
            {
                // Unlike the other checker reads, this goes through a static MailChecker method,
                // not Instance().
                return MailChecker.GetProgressValue();
            }
        }

        public ServerSettings Settings
        {
            get
            {
                return Core.Settings.GetServerSettings();
            }
            set
            {
                // This class keeps no copy of the assigned settings, so the next get returns
                // whatever Core.Settings gives back.
                Core.Settings.SetServerSettings(value);
            }
        }

        public void DoCheckNow()
        {
            MailChecker.Instance().DoImmediateCheck();
        }

        public List<MailBox> Mailboxes
        {
            get
            {
                return Core.Settings.GetMailboxes();
            }
            set
            {
                Core.Settings.SetMailboxes(value);
            }
        }

        public List<LogLine> GetNewLogLines()
        {
            return MailChecker.GetNewLogLines();
        }

        #endregion
    }
}
