/*
 * Runs an SMTP connection check with saved settings and writes each stage to the dialog's log box.
 * The check runs once when the form loads and again on each click of the test button. The
 * isRunning flag stops a second run from starting and stops Close from acting while a run is under
 * way. A run connects, greets, may upgrade with STARTTLS, may log in, then waits a second and
 * reports completion. Any exception is caught and logged, and server error events reach the log
 * through an EventSink handler.
 */
using App.MailRules;
using App.Views;
using Connector.Core;
using Lookup;
using Pop3Connector;
using System;
using System.Windows.Forms;

namespace App.Dialogs
{
    public partial class ConnectionTestForm : Form
    {
        /// <summary>
        /// Set by the constructor and read afresh on each run; nothing here changes it.
        /// </summary>
        private ConnectionSettings settings;

        /// <summary>
        /// True from the start of a run until after its try/catch finishes, so a failed run still
        /// clears it.
        /// </summary>
        private bool isRunning;

        public ConnectionTestForm(ConnectionSettings settings)
        {
            this.InitializeComponent();
            this.settings = settings;
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // Passes null for the event args; RunTest never reads e, so this is harmless.
            this.RunTest(this, null);
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            // A close request during a run is ignored rather than queued.
            if (!this.isRunning)
            {
                base.Close();
            }
        }

        public void RunTest(object sender, EventArgs e)
        {
            if (!this.isRunning)
            {
                this.isRunning = true;
                // Each run starts with an empty log, so only the latest run's output is shown.
                this.logTextBox.Clear();
                try
                {
                    this.AppendLog(LookupTables.TestStartText());
                    using (SmtpClient client = new SmtpClient())
                    {
                        EventSink sink = new EventSink();
                        sink.SetErrorHandler(new EventHandler<ErrorEventArgs>(this.OnClientError));
                        ((IEventHost)client).SetEventSink(sink);
                        this.AppendLog(string.Format(LookupTables.ConnectFormat(), this.settings.GetServer(), this.settings.GetPort(), this.settings.GetSecurity()));
                        // Only SSL connects secured; TLS and TLS_if_supported connect plain and
                        // switch with STARTTLS below.
                        client.Connect(this.settings.GetServer(), (int)this.settings.GetPort(), this.settings.GetSecurity() == ServerSettingsSecurity.SSL, -1);
                        // The security setting is turned into an AccessMode value. Append stands
                        // for TLS and Truncate for TLS_if_supported, and only these two are tested
                        // below. For example, TLS_if_supported against a server without StartTls
                        // leaves mode as Truncate, and the session stays plain.
                        AccessMode mode;
                        switch (this.settings.GetSecurity())
                        {
                            case ServerSettingsSecurity.No_security:
                                {
                                    mode = AccessMode.None;
                                    break;
                                }
                            case ServerSettingsSecurity.SSL:
                                {
                                    mode = AccessMode.ReadWrite;
                                    break;
                                }
                            case ServerSettingsSecurity.TLS:
                                {
                                    mode = AccessMode.Append;
                                    break;
                                }
                            case ServerSettingsSecurity.TLS_if_supported:
                                {
                                    mode = AccessMode.Truncate;
                                    break;
                                }
                            default:
                                {
                                    mode = AccessMode.None;
                                    break;
                                }
                        }
                        // The same local host name is used for both greetings.
                        string hostName = System.Net.Dns.GetHostName();
                        // The greeting is sent first because the server's option list comes from
                        // that exchange; in the plain path this is the only greeting.
                        this.AppendLog(LookupTables.HelloText());
                        client.SayHello(hostName);
                        // Upgrade is attempted for TLS, or for TLS_if_supported only when the
                        // server advertises StartTls; otherwise the session stays plain.
                        if (mode == AccessMode.Append || mode == AccessMode.Truncate && client.SupportsOption(ClientOptions.StartTls))
                        {
                            this.AppendLog(LookupTables.StartTlsText());
                            client.StartTls();
                            // A second greeting is sent after StartTls, since the session restarts
                            // once encrypted.
                            this.AppendLog(LookupTables.HelloText());
                            client.SayHello(hostName);
                        }
                        // Login happens only when a user name is set; an empty password is passed
                        // on as is.
                        if (!string.IsNullOrEmpty(this.settings.GetUserName()))
                        {
                            this.AppendLog(LookupTables.LoginText());
                            client.Authenticate(client.CreateCredentials(this.settings.GetUserName(), this.settings.GetPassword()));
                        }
                        this.AppendLog(LookupTables.WaitText());
                        System.Threading.Thread.Sleep(1000);
                        this.AppendLog(LookupTables.DoneText());
                    }
                }
                catch (Exception ex)
                {
                    // ToString includes the exception type, the stack trace and any inner
                    // exceptions, not just the message.
                    this.AppendLog(LookupTables.ErrorText() + ex.ToString());
                }
                this.isRunning = false;
            }
        }

        private void OnClientError(object sender, ErrorEventArgs e)
        {
            // Only the error's Message is logged, not its full details.
            this.AppendLog(LookupTables.ServerEventText() + e.GetError().Message);
        }

        private void AppendLog(string text)
        {
            this.logTextBox.AppendText(text + Environment.NewLine);
        }
    }
}
