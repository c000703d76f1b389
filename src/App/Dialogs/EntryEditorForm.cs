using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.MailRules;

namespace App.Dialogs {
    /// <summary>
    /// Dialog to edit a mail account configuration.
    /// </summary>
    public partial class EntryEditorForm : Form {
        /// <summary>
        /// List with predefined server configurations.
        /// </summary>
        private readonly List<MailAccount> serverlist;

        /// <summary>
        /// Dictionary with current servers.
        /// </summary>
        private SortedDictionary<string, MailAccount> servernames;

        /// <summary>
        /// Account configuration.
        /// </summary>
        private MailAccount selectedEntry;

        public EntryEditorForm() {
            serverlist = new List<MailAccount>();
            serverlist.Add(CreatePreset("pop.gmail.com", true, 995u));
            serverlist.Add(CreatePreset("outlook.office365.com", true, 995u));
            serverlist.Add(CreatePreset("pop.gmx.net", true, 995u));
            serverlist.Add(CreatePreset("pop3.web.de", true, 995u));
            serverlist.Add(CreatePreset("securepop.t-online.de", true, 995u));
            serverlist.Add(CreatePreset("pop.mail.yahoo.com", true, 995u));
            serverlist.Add(CreatePreset("pop.aol.com", true, 995u));
            serverlist.Add(CreatePreset("pop3.vodafone.de", false, 110u));
            serverlist.Add(CreatePreset("pop.1und1.de", false, 110u));
            serverlist.Add(CreatePreset("pop.ionos.de", true, 995u));
            serverlist.Add(CreatePreset("pop3.strato.de", true, 995u));
            serverlist.Add(CreatePreset("pop3.freenet.de", true, 995u));
            serverlist.Add(CreatePreset("pop3.arcor.de", false, 110u));
            serverlist.Add(CreatePreset("pop3.ewetel.net", false, 110u));
            serverlist.Add(CreatePreset("pop.kabelmail.de", false, 110u));
            serverlist.Add(CreatePreset("pop3.netcologne.de", false, 110u));
            serverlist.Add(CreatePreset("pop.versatel.de", false, 110u));
            serverlist.Add(CreatePreset("pop3.osnanet.de", false, 110u));
            serverlist.Add(CreatePreset("pop.posteo.de", true, 995u));
            serverlist.Add(CreatePreset("pop.mailbox.org", true, 995u));
            serverlist.Add(CreatePreset("pop.mail.de", true, 995u));
            serverlist.Add(CreatePreset("pop3.htp-tel.de", false, 110u));
            serverlist.Add(CreatePreset("pop.gmx.com", true, 995u));
            serverlist.Add(CreatePreset("mail.t-online.de", false, 110u));
            serverlist.Add(CreatePreset("pop.zoho.eu", true, 995u));
            serverlist.Add(CreatePreset("pop.yandex.com", true, 995u));
            serverlist.Add(CreatePreset("pop-mail.outlook.com", true, 995u));
            serverlist.Add(CreatePreset("pop.mail.com", true, 995u));
            serverlist.Add(CreatePreset("pop.fastmail.com", true, 995u));
            InitializeComponent();
        }

        /// <summary>
        /// Creates a predefined server configuration.
        /// </summary>
        private static MailAccount CreatePreset(string server, bool useSsl, uint port) {
            MailAccount account = new MailAccount();
            account.SetServer(server);
            account.SetUseSsl(useSsl);
            account.SetPort(port);
            return account;
        }

        /// <summary>
        /// Gets the account configuration.
        /// </summary>
        public MailAccount GetSelectedEntry() {
            return selectedEntry;
        }

        /// <summary>
        /// Sets the account configuration.
        /// </summary>
        public void SetSelectedEntry(MailAccount entry) {
            selectedEntry = entry;
        }

        /// <summary>
        /// Fields are filled only when an entry was set before showing; otherwise the designer
        /// defaults stay.
        /// </summary>
        private void EntryEditorForm_Load(object sender, EventArgs e) {
            MailAccount s = GetSelectedEntry();
            if (s != null) {
                cbServer.Text = s.GetServer();
                cbSSL.Checked = s.GetUseSsl();
                // Assigning Checked raises CheckedChanged only when the value changes, so each
                // handler is also called directly to make the enabled state match the loaded
                // values. The handlers ignore sender and e, so null is fine.
                cbSSL_CheckedChanged(null, null);
                // A stored port equal to the default for its SSL setting leaves the box empty so
                // the cue text shows the default, and btOk_Click turns an empty box back into that
                // same default.
                string port = (s.GetUseSsl() ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort) == s.GetPort() ? string.Empty : s.GetPort().ToString();
                tbPort.Text = port;
                tbUser.Text = s.GetUser();
                tbPassword.Text = s.GetPassword();
                cbForward.Checked = s.GetForwardToAll();
                cbForward_CheckedChanged(null, null);
                tbTargetMailbox.Text = s.GetTargetMailbox();
                rbAllRecipients.Checked = s.GetAcceptAllRecipients();
                rbListedRecipients.Checked = !s.GetAcceptAllRecipients();
                rbAllRecipients_CheckedChanged(null, null);
                lbAddresses.Items.AddRange(s.GetAcceptedRecipients().ToArray());
                cbDeleteAfter.Checked = s.GetDeleteAfterDays() != 0;
                cbDeleteAfter_CheckedChanged(null, null);
                // The up-down control has a minimum of 1 and throws below it, so a stored 0 (no
                // timed deletion) shows the default instead.
                nudDeleteAfterDays.Value = s.GetDeleteAfterDays() > 0 ? s.GetDeleteAfterDays() : MailAccount.DefaultDeleteAfterDays;
                cbDeleteMails.Checked = !s.GetKeepOnServer();
                cbDeleteMails_CheckedChanged(null, null);
                cbDisabled.Checked = s.GetDeactivated();
                cbDisabled_CheckedChanged(null, null);
            }
            List<MailAccount> list = SettingsStore2.GetAccounts();

            servernames = new SortedDictionary<string, MailAccount>();
            list.ForEach(c => AddServerName(c));
            foreach (string name in servernames.Keys) {
                cbServer.Items.Add(name);
            }
            cbServer.Items.Add("Other");

            // Presets are sorted by MailAccount's own ordering and come after the stored accounts
            // and "Other" in the combo box.
            serverlist.Sort();
            foreach (MailAccount sitem in serverlist) {
                string name = sitem.GetServer();
                // A preset whose server matches a stored account is skipped, so the stored
                // settings win and no name appears twice.
                if (servernames.TryGetValue(name, out MailAccount _)) {
                    continue;
                }
                servernames[sitem.GetServer()] = sitem;
                cbServer.Items.Add(name);
            }
            // With no entry to load no text events fire, so the OK button state is set here.
            EnableOK();
        }

        private void AddServerName(MailAccount account) {
            // Accounts sharing a server name overwrite each other, so the last one listed supplies
            // the settings for that name.
            servernames[account.GetServer()] = account;
        }

        private void cbServer_SelectionChangeCommitted(object sender, EventArgs e) {
            // "Other" has no entry in servernames, so picking it leaves SSL and port as they are.
            if (cbServer.SelectedIndex > -1 && servernames.TryGetValue((string)cbServer.SelectedItem, out MailAccount sitem)) {
                cbSSL.Checked = sitem.GetUseSsl();
                tbPort.Text = sitem.GetPort().ToString();
                cbServer.Text = sitem.GetServer();
            }
        }

        private void btCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btOk_Click(object sender, EventArgs e) {
            // btOk has no DialogResult of its own, so the result is set here and Close keeps it.
            DialogResult = DialogResult.OK;
            bool useSsl = cbSSL.Checked;
            // An empty, non-numeric, negative or over-large port falls back to the default for the
            // chosen SSL setting.
            if (!uint.TryParse(tbPort.Text.Trim(), out uint port)) {
                port = useSsl ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort;
            }
            // A fresh account is built, so values the dialog doesn't show are not taken over from
            // the entry passed in.
            MailAccount s = new MailAccount();
            s.SetDeactivated(cbDisabled.Checked);
            s.SetServer(cbServer.Text.Trim());
            s.SetUseSsl(useSsl);
            s.SetPort(port);
            s.SetUser(tbUser.Text.Trim());
            s.SetPassword(tbPassword.Text.Trim());
            s.SetForwardToAll(cbForward.Checked);
            s.SetTargetMailbox(tbTargetMailbox.Text.Trim());
            s.SetAcceptAllRecipients(rbAllRecipients.Checked);
            s.SetKeepOnServer(!cbDeleteMails.Checked);
            // 0 marks timed deletion as off, matching how the load step reads it.
            s.SetDeleteAfterDays(cbDeleteAfter.Checked ? (uint)nudDeleteAfterDays.Value : 0u);
            SetSelectedEntry(s);
            foreach (object item in lbAddresses.Items) {
                GetSelectedEntry().GetAcceptedRecipients().Add((string)item);
            }

            Close();
        }

        private void btAdd_Click(object sender, EventArgs e) {
            using (AddressPrefixForm snDlg = new AddressPrefixForm()) {
                // An empty address from the prefix dialog is not added.
                if (snDlg.ShowDialog() == DialogResult.OK && snDlg.GetResultAddress().Length > 0) {
                    lbAddresses.Items.Add(snDlg.GetResultAddress());
                }
            }
        }

        private void cbDisabled_CheckedChanged(object sender, EventArgs e) {
            mainPanel.Enabled = !cbDisabled.Checked;
        }

        private void cbForward_CheckedChanged(object sender, EventArgs e) {
            gbSend.Enabled = cbForward.Checked;
        }

        private void rbAllRecipients_CheckedChanged(object sender, EventArgs e) {
            panel2.Enabled = rbListedRecipients.Checked;
        }

        private void lbAddresses_SelectedIndexChanged(object sender, EventArgs e) {
            btRemove.Enabled = lbAddresses.SelectedItems.Count > 0;
        }

        private void btRemove_Click(object sender, EventArgs e) {
            lbAddresses.Items.Remove(lbAddresses.SelectedItem);
        }

        private void cbSSL_CheckedChanged(object sender, EventArgs e) {
            // The cue shows the port that btOk_Click uses when the box is left empty.
            tbPort.CueText = (cbSSL.Checked ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort).ToString();
        }

        private void cbServer_TextChanged(object sender, EventArgs e) {
            EnableOK();
        }

        private void tbTargetMailbox_TextChanged(object sender, EventArgs e) {
            EnableOK();
        }

        private void EnableOK() {
            // Server and target mailbox must be non-blank after trimming before the entry can be
            // accepted.
            btOk.Enabled = cbServer.Text.Trim().Length > 0 && tbTargetMailbox.Text.Trim().Length > 0;
        }

        private void cbDeleteMails_CheckedChanged(object sender, EventArgs e) {
            panel1.Enabled = cbDeleteMails.Checked;
        }

        private void cbDeleteAfter_CheckedChanged(object sender, EventArgs e) {
            nudDeleteAfterDays.Enabled = cbDeleteAfter.Checked;
        }
    }
}
