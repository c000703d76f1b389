/*
 * Defines the contract for a mail-checking session: its account list, SMTP settings, check status
 * and progress, and log draining. It also declares enums for transport kind, report detail and
 * connection phase.
 */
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
        /// The Get and Set method pairs carry SpecialName, the metadata flag that property
        /// accessors use.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        uint GetProcessedCount();
        [System.Runtime.CompilerServices.SpecialName()]
        bool IsCheckRunning();
        [System.Runtime.CompilerServices.SpecialName()]
        uint GetProgress();
        [System.Runtime.CompilerServices.SpecialName()]
        App.Dialogs.ConnectionSettings GetSmtpSettings();
        [System.Runtime.CompilerServices.SpecialName()]
        void SetSmtpSettings(App.Dialogs.ConnectionSettings settings);
        void RequestCheck(MailAccount account);
        [System.Runtime.CompilerServices.SpecialName()]
        System.Collections.Generic.List<MailAccount> GetAccounts();
        [System.Runtime.CompilerServices.SpecialName()]
        void SetAccounts(System.Collections.Generic.List<MailAccount> accounts);
        /// <summary>
        /// Takes the log entries written since the last call.
        /// </summary>
        System.Collections.Generic.List<LogEntry> TakeLogEntries();
    }

    /// <summary>
    /// No member is 0, so default(ReportLevel) and an unset field hold a value that is neither
    /// Compact nor Detailed.
    /// </summary>
    public enum ReportLevel
    {
        Compact = 1,
        Detailed = 2
    }

    public enum ConnectionPhase
    {
        /// <summary>
        /// Idle is 0, so a new field or default(ConnectionPhase) starts at Idle.
        /// </summary>
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        Authenticated = 3,
        Closed = 4
    }
}
