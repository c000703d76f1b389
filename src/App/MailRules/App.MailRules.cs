namespace App.MailRules
{
    public enum TransportKind
    {
        Tcp = 0,
        Udp = 1,
        Pipe = 2,
        Local = 3
    }

    public interface IMailboxSession
    {
        /// <summary>
        /// SpecialName lets these methods be treated as property accessors; the counts are
        /// unsigned, so they are never negative.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        uint GetMessageCount();
        [System.Runtime.CompilerServices.SpecialName()]
        bool IsOpen();
        [System.Runtime.CompilerServices.SpecialName()]
        uint GetTotalSize();
        [System.Runtime.CompilerServices.SpecialName()]
        App.Dialogs.ConnectionSettings GetSessionState();
        [System.Runtime.CompilerServices.SpecialName()]
        void SetSessionState(App.Dialogs.ConnectionSettings settings);
        void SetMessage(MailAccount account);
        [System.Runtime.CompilerServices.SpecialName()]
        System.Collections.Generic.List<MailAccount> GetMessages();
        [System.Runtime.CompilerServices.SpecialName()]
        void SetMessages(System.Collections.Generic.List<MailAccount> accounts);
        /// <summary>
        /// GetFolders returns LogEntry items, not folder objects.
        /// </summary>
        System.Collections.Generic.List<LogEntry> GetFolders();
    }

    public enum ReportLevel
    {
        /// <summary>
        /// There is no zero member, so a default ReportLevel matches neither named value.
        /// </summary>
        Compact = 1,
        Detailed = 2
    }

    public enum ConnectionPhase
    {
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        Authenticated = 3,
        Closed = 4
    }
}
