/*
 * Edits one mail account. The caller passes an account with SetSelectedEntry before showing the
 * dialog. Load copies that account into the controls. It then fills the server combo with the
 * saved accounts' server names, an "Other" item and the sorted built-in presets whose names are
 * not already listed. Accept builds a new MailAccount from the controls and stores it as the
 * selected entry, so the caller reads the result through GetSelectedEntry once the dialog closes.
 * Cancel leaves the passed entry in place.
 */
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

        /// <summary>
        /// The preset list is built before the controls exist. Load sorts it before use, so the
        /// order here does not decide the combo order.
        /// </summary>
        public EntryEditorForm() {
            serverlist = new List<MailAccount>();
            serverlist.Add(CreatePreset("pop.gmail.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("outlook.office365.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.gmx.net", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.web.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("securepop.t-online.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.mail.yahoo.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.aol.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.vodafone.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.1und1.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.ionos.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.strato.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.freenet.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.arcor.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop3.ewetel.net", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.kabelmail.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop3.netcologne.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.versatel.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop3.osnanet.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.posteo.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.mailbox.org", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.mail.de", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop3.htp-tel.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.gmx.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("mail.t-online.de", false, MailAccount.DefaultPort));
            serverlist.Add(CreatePreset("pop.zoho.eu", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.yandex.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop-mail.outlook.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.mail.com", true, MailAccount.DefaultSecurePort));
            serverlist.Add(CreatePreset("pop.fastmail.com", true, MailAccount.DefaultSecurePort));
            InitializeComponent();
        }

        /// <summary>
        /// Creates a predefined server configuration.
        /// </summary>
        private static MailAccount CreatePreset(string server, bool useSsl, uint port) {
            // A preset carries only the server, SSL flag and port. Every other setting keeps
            // MailAccount's own defaults.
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
        /// After each Checked assignment, the matching handler is called directly. Setting Checked
        /// to the value it already has raises no CheckedChanged event, so without these calls the
        /// dependent panels could keep the wrong enabled state.
        /// </summary>
        private void EntryEditorForm_Load(object sender, EventArgs e) {
            MailAccount entry = GetSelectedEntry();
            if (entry != null) {
                cbServer.Text = entry.GetServer();
                cbSSL.Checked = entry.GetUseSsl();
                cbSSL_CheckedChanged(null, null);
                // The port box stays empty when the stored port equals the default for the stored
                // SSL mode, so the cue text set just above shows the default. For example, SSL on
                // with DefaultSecurePort gives an empty box, while SSL on with any other port
                // shows that number.
                tbPort.Text = (entry.GetUseSsl() ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort) == entry.GetPort() ? string.Empty : entry.GetPort().ToString();
                tbUser.Text = entry.GetUser();
                tbPassword.Text = entry.GetPassword();
                cbForward.Checked = entry.GetForwardToAll();
                cbForward_CheckedChanged(null, null);
                tbTargetMailbox.Text = entry.GetTargetMailbox();
                rbAllRecipients.Checked = entry.GetAcceptAllRecipients();
                rbListedRecipients.Checked = !entry.GetAcceptAllRecipients();
                rbAllRecipients_CheckedChanged(null, null);
                lbAddresses.Items.AddRange(entry.GetAcceptedRecipients().ToArray());
                // A stored value of 0 means there is no age-based deletion.
                cbDeleteAfter.Checked = entry.GetDeleteAfterDays() != 0;
                cbDeleteAfter_CheckedChanged(null, null);
                // When the stored value is 0, the spinner shows DefaultDeleteAfterDays, so ticking
                // the box later starts from that value. The designer limits the spinner to the
                // range 1 to 999.
                nudDeleteAfterDays.Value = entry.GetDeleteAfterDays() > 0 ? entry.GetDeleteAfterDays() : MailAccount.DefaultDeleteAfterDays;
                cbDeleteMails.Checked = !entry.GetKeepOnServer();
                cbDeleteMails_CheckedChanged(null, null);
                cbDisabled.Checked = entry.GetDeactivated();
                cbDisabled_CheckedChanged(null, null);
            }
            // The dictionary key is the server name. If two saved accounts share a server, the
            // later one overwrites the earlier, so each name is listed once.
            List<MailAccount> list = SettingsStore2.GetAccounts();

            servernames = new SortedDictionary<string, MailAccount>();
            list.ForEach(account => AddServerName(account));
            foreach (string name in servernames.Keys) {
                cbServer.Items.Add(name);
            }
            // "Other" is placed after the saved servers and before the presets. Unless a saved
            // server has that name, it has no dictionary entry, so choosing it copies no settings.
            cbServer.Items.Add("Other");

            serverlist.Sort();
            foreach (MailAccount sitem in serverlist) {
                string name = sitem.GetServer();
                // A preset is skipped when a saved account already uses its server name. The saved
                // account's settings then win in cbServer_SelectionChangeCommitted.
                if (servernames.TryGetValue(name, out MailAccount _)) {
                    continue;
                }
                servernames[sitem.GetServer()] = sitem;
                cbServer.Items.Add(name);
            }
            EnableOK();
        }

        private void AddServerName(MailAccount account) {
            servernames[account.GetServer()] = account;
        }

        private void cbServer_SelectionChangeCommitted(object sender, EventArgs e) {
            // The port is always written out here, even when it is the default. The combo text is
            // then set to the account's server name.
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

        /// <summary>
        /// When the port box is blank or not a valid unsigned number, the default for the chosen
        /// SSL mode is used. For example, a blank box with SSL ticked stores DefaultSecurePort. All
        /// text fields are trimmed before they are stored.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
            bool useSsl = cbSSL.Checked;
            if (!uint.TryParse(tbPort.Text.Trim(), out uint port)) {
                port = useSsl ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort;
            }
            MailAccount entry = new MailAccount();
            entry.SetDeactivated(cbDisabled.Checked);
            entry.SetServer(cbServer.Text.Trim());
            entry.SetUseSsl(useSsl);
            entry.SetPort(port);
            entry.SetUser(tbUser.Text.Trim());
            entry.SetPassword(tbPassword.Text.Trim());
            entry.SetForwardToAll(cbForward.Checked);
            entry.SetTargetMailbox(tbTargetMailbox.Text.Trim());
            entry.SetAcceptAllRecipients(rbAllRecipients.Checked);
            entry.SetKeepOnServer(!cbDeleteMails.Checked);
            // An unticked "Delete after" box is stored as 0, the same value Load reads as "no
            // age-based deletion".
            entry.SetDeleteAfterDays(cbDeleteAfter.Checked ? (uint)nudDeleteAfterDays.Value : 0u);
            SetSelectedEntry(entry);
            // The recipients are added after SetSelectedEntry, into the list returned by the new
            // entry's GetAcceptedRecipients.
            foreach (object item in lbAddresses.Items) {
                GetSelectedEntry().GetAcceptedRecipients().Add((string)item);
            }

            Close();
        }

        /// <summary>
        /// Only a non-empty address from a dialog confirmed with OK is added. Duplicate addresses
        /// are not filtered.
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e) {
            using (AddressPrefixForm dialog = new AddressPrefixForm()) {
                if (dialog.ShowDialog() == DialogResult.OK && dialog.GetResultAddress().Length > 0) {
                    lbAddresses.Items.Add(dialog.GetResultAddress());
                }
            }
        }

        /// <summary>
        /// Disabling mainPanel also disables every control nested in it. Their values are still
        /// read and saved on Accept.
        /// </summary>
        private void cbDisabled_CheckedChanged(object sender, EventArgs e) {
            mainPanel.Enabled = !cbDisabled.Checked;
        }

        private void cbForward_CheckedChanged(object sender, EventArgs e) {
            gbSend.Enabled = cbForward.Checked;
        }

        /// <summary>
        /// Only rbAllRecipients is subscribed to this handler. Because the two radio buttons switch
        /// each other, this one event fires for every change between them.
        /// </summary>
        private void rbAllRecipients_CheckedChanged(object sender, EventArgs e) {
            panel2.Enabled = rbListedRecipients.Checked;
        }

        private void lbAddresses_SelectedIndexChanged(object sender, EventArgs e) {
            btRemove.Enabled = lbAddresses.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Items.Remove drops the first item equal to the selection, so with duplicate strings the
        /// earliest copy goes.
        /// </summary>
        private void btRemove_Click(object sender, EventArgs e) {
            lbAddresses.Items.Remove(lbAddresses.SelectedItem);
        }

        /// <summary>
        /// The cue text shows the port that btOk_Click falls back to when the box is left empty.
        /// </summary>
        private void cbSSL_CheckedChanged(object sender, EventArgs e) {
            tbPort.CueText = (cbSSL.Checked ? MailAccount.DefaultSecurePort : MailAccount.DefaultPort).ToString();
        }

        private void cbServer_TextChanged(object sender, EventArgs e) {
            EnableOK();
        }

        private void tbTargetMailbox_TextChanged(object sender, EventArgs e) {
            EnableOK();
        }

        /// <summary>
        /// Text that is only whitespace counts as empty. This check runs at the end of Load and on
        /// each text change of the server combo and the target mailbox box.
        /// </summary>
        private void EnableOK() {
            btOk.Enabled = cbServer.Text.Trim().Length > 0 && tbTargetMailbox.Text.Trim().Length > 0;
        }

        /// <summary>
        /// panel1 holds the "Delete after" checkbox and its day spinner, so unticking "Delete
        /// retrieved mails" disables both.
        /// </summary>
        private void cbDeleteMails_CheckedChanged(object sender, EventArgs e) {
            panel1.Enabled = cbDeleteMails.Checked;
        }

        private void cbDeleteAfter_CheckedChanged(object sender, EventArgs e) {
            // This sets only the spinner's own enabled state. The spinner also stays disabled
            // while panel1 is disabled.
            nudDeleteAfterDays.Enabled = cbDeleteAfter.Checked;
        }
    }
}
