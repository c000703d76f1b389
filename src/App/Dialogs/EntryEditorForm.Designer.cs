using System.Drawing;

namespace App.Dialogs {
    partial class EntryEditorForm {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.CheckBox cbDisabled;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.GroupBox gbMail;
        private System.Windows.Forms.Label laPort;
        private App.MailRules.CueTextBox tbPort;
        private System.Windows.Forms.CheckBox cbSSL;
        private System.Windows.Forms.Label laServer;
        private System.Windows.Forms.Label laUser;
        private App.MailRules.CueTextBox tbUser;
        private App.MailRules.CueTextBox tbTargetMailbox;
        private System.Windows.Forms.Label laPassword;
        private System.Windows.Forms.Label laTargetMailbox;
        private App.MailRules.CueTextBox tbPassword;
        private System.Windows.Forms.GroupBox gbSend;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ListBox lbAddresses;
        private System.Windows.Forms.Button btAdd;
        private System.Windows.Forms.Button btRemove;
        private System.Windows.Forms.Label laInfo;
        private System.Windows.Forms.RadioButton rbListedRecipients;
        private System.Windows.Forms.RadioButton rbAllRecipients;
        private System.Windows.Forms.CheckBox cbForward;
        private App.MailRules.CueComboBox cbServer;
        private System.Windows.Forms.CheckBox cbDeleteMails;
        private System.Windows.Forms.CheckBox cbDeleteAfter;
        private System.Windows.Forms.NumericUpDown nudDeleteAfterDays;
        private System.Windows.Forms.Label laDays;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Dispose the dialog box.
        /// </summary>
        /// <param name="disposing">Is dialog disposed.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            btCancel = new System.Windows.Forms.Button();
            btOk = new System.Windows.Forms.Button();
            cbDisabled = new System.Windows.Forms.CheckBox();
            mainPanel = new System.Windows.Forms.Panel();
            gbSettings = new System.Windows.Forms.GroupBox();
            panel1 = new System.Windows.Forms.Panel();
            cbDeleteAfter = new System.Windows.Forms.CheckBox();
            nudDeleteAfterDays = new System.Windows.Forms.NumericUpDown();
            laDays = new System.Windows.Forms.Label();
            cbDeleteMails = new System.Windows.Forms.CheckBox();
            gbMail = new System.Windows.Forms.GroupBox();
            cbServer = new App.MailRules.CueComboBox();
            laPort = new System.Windows.Forms.Label();
            tbPort = new App.MailRules.CueTextBox();
            cbSSL = new System.Windows.Forms.CheckBox();
            laServer = new System.Windows.Forms.Label();
            laUser = new System.Windows.Forms.Label();
            tbUser = new App.MailRules.CueTextBox();
            tbTargetMailbox = new App.MailRules.CueTextBox();
            laPassword = new System.Windows.Forms.Label();
            laTargetMailbox = new System.Windows.Forms.Label();
            tbPassword = new App.MailRules.CueTextBox();
            gbSend = new System.Windows.Forms.GroupBox();
            panel2 = new System.Windows.Forms.Panel();
            lbAddresses = new System.Windows.Forms.ListBox();
            btAdd = new System.Windows.Forms.Button();
            btRemove = new System.Windows.Forms.Button();
            laInfo = new System.Windows.Forms.Label();
            rbListedRecipients = new System.Windows.Forms.RadioButton();
            rbAllRecipients = new System.Windows.Forms.RadioButton();
            cbForward = new System.Windows.Forms.CheckBox();
            mainPanel.SuspendLayout();
            gbSettings.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudDeleteAfterDays).BeginInit();
            gbMail.SuspendLayout();
            gbSend.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // btCancel
            // 
            btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btCancel.Location = new System.Drawing.Point(200, 469);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(75, 23);
            btCancel.TabIndex = 5;
            btCancel.Text = "Cancel";
            btCancel.UseVisualStyleBackColor = true;
            btCancel.Click += btCancel_Click;
            // 
            // btOk
            // 
            btOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btOk.Location = new System.Drawing.Point(119, 469);
            btOk.Name = "btOk";
            btOk.Size = new System.Drawing.Size(75, 23);
            btOk.TabIndex = 6;
            btOk.Text = "Accept";
            btOk.UseVisualStyleBackColor = true;
            btOk.Click += btOk_Click;
            // 
            // cbDisabled
            // 
            cbDisabled.AutoSize = true;
            cbDisabled.Location = new System.Drawing.Point(12, 12);
            cbDisabled.Name = "cbDisabled";
            cbDisabled.Size = new System.Drawing.Size(104, 17);
            cbDisabled.TabIndex = 13;
            cbDisabled.Text = "Deactivated";
            cbDisabled.UseVisualStyleBackColor = true;
            cbDisabled.CheckedChanged += cbDisabled_CheckedChanged;
            // 
            // mainPanel
            // 
            mainPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            mainPanel.Controls.Add(gbSettings);
            mainPanel.Controls.Add(gbMail);
            mainPanel.Controls.Add(gbSend);
            mainPanel.Controls.Add(cbForward);
            mainPanel.Location = new System.Drawing.Point(12, 35);
            mainPanel.Name = "mainPanel";
            mainPanel.Size = new System.Drawing.Size(263, 428);
            mainPanel.TabIndex = 14;
            // 
            // gbSettings
            // 
            gbSettings.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            gbSettings.Controls.Add(panel1);
            gbSettings.Controls.Add(cbDeleteMails);
            gbSettings.Location = new System.Drawing.Point(0, 361);
            gbSettings.Name = "gbSettings";
            gbSettings.Size = new System.Drawing.Size(263, 67);
            gbSettings.TabIndex = 20;
            gbSettings.TabStop = false;
            gbSettings.Text = "Options";
            // 
            // panel1
            // 
            panel1.Controls.Add(cbDeleteAfter);
            panel1.Controls.Add(nudDeleteAfterDays);
            panel1.Controls.Add(laDays);
            panel1.Location = new System.Drawing.Point(1, 40);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(260, 20);
            panel1.TabIndex = 20;
            // 
            // cbDeleteAfter
            // 
            cbDeleteAfter.AutoSize = true;
            cbDeleteAfter.Location = new System.Drawing.Point(26, 1);
            cbDeleteAfter.Name = "cbDeleteAfter";
            cbDeleteAfter.Size = new System.Drawing.Size(145, 17);
            cbDeleteAfter.TabIndex = 17;
            cbDeleteAfter.Text = "Delete after";
            cbDeleteAfter.UseVisualStyleBackColor = true;
            cbDeleteAfter.CheckedChanged += cbDeleteAfter_CheckedChanged;
            // 
            // nudDeleteAfterDays
            // 
            nudDeleteAfterDays.Location = new System.Drawing.Point(172, 0);
            nudDeleteAfterDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            nudDeleteAfterDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            nudDeleteAfterDays.Name = "nudDeleteAfterDays";
            nudDeleteAfterDays.Size = new System.Drawing.Size(40, 20);
            nudDeleteAfterDays.TabIndex = 18;
            nudDeleteAfterDays.Value = new decimal(new int[] {
            14,
            0,
            0,
            0});
            // 
            // laDays
            // 
            laDays.AutoSize = true;
            laDays.Location = new System.Drawing.Point(216, 2);
            laDays.Name = "laDays";
            laDays.Size = new System.Drawing.Size(29, 13);
            laDays.TabIndex = 19;
            laDays.Text = "days";
            // 
            // cbDeleteMails
            // 
            cbDeleteMails.AutoSize = true;
            cbDeleteMails.Location = new System.Drawing.Point(9, 19);
            cbDeleteMails.Name = "cbDeleteMails";
            cbDeleteMails.Size = new System.Drawing.Size(218, 17);
            cbDeleteMails.TabIndex = 16;
            cbDeleteMails.Text = "Delete retrieved mails from server";
            cbDeleteMails.UseVisualStyleBackColor = true;
            cbDeleteMails.CheckedChanged += cbDeleteMails_CheckedChanged;
            // 
            // gbMail
            // 
            gbMail.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            gbMail.Controls.Add(cbServer);
            gbMail.Controls.Add(laPort);
            gbMail.Controls.Add(tbPort);
            gbMail.Controls.Add(cbSSL);
            gbMail.Controls.Add(laServer);
            gbMail.Controls.Add(laUser);
            gbMail.Controls.Add(tbUser);
            gbMail.Controls.Add(tbTargetMailbox);
            gbMail.Controls.Add(laPassword);
            gbMail.Controls.Add(laTargetMailbox);
            gbMail.Controls.Add(tbPassword);
            gbMail.Location = new System.Drawing.Point(0, 1);
            gbMail.MinimumSize = new System.Drawing.Size(263, 155);
            gbMail.Name = "gbMail";
            gbMail.Size = new System.Drawing.Size(263, 155);
            gbMail.TabIndex = 15;
            gbMail.TabStop = false;
            gbMail.Text = "E-Mail Server";
            // 
            // cbServer
            // 
            cbServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cbServer.CueText = "pop.mail.example";
            cbServer.FormattingEnabled = true;
            cbServer.Location = new System.Drawing.Point(106, 19);
            cbServer.Name = "cbServer";
            cbServer.Size = new System.Drawing.Size(151, 21);
            cbServer.TabIndex = 22;
            cbServer.SelectionChangeCommitted += cbServer_SelectionChangeCommitted;
            cbServer.TextChanged += cbServer_TextChanged;
            // 
            // laPort
            // 
            laPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            laPort.AutoSize = true;
            laPort.Location = new System.Drawing.Point(177, 48);
            laPort.Name = "laPort";
            laPort.Size = new System.Drawing.Size(29, 13);
            laPort.TabIndex = 21;
            laPort.Text = "Port:";
            // 
            // tbPort
            // 
            tbPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            tbPort.CueText = string.Empty;
            tbPort.Location = new System.Drawing.Point(212, 45);
            tbPort.Name = "tbPort";
            tbPort.Size = new System.Drawing.Size(45, 20);
            tbPort.TabIndex = 20;
            // 
            // cbSSL
            // 
            cbSSL.AutoSize = true;
            cbSSL.Location = new System.Drawing.Point(106, 47);
            cbSSL.Name = "cbSSL";
            cbSSL.Size = new System.Drawing.Size(71, 17);
            cbSSL.TabIndex = 19;
            cbSSL.Text = "SSL";
            cbSSL.UseVisualStyleBackColor = true;
            cbSSL.CheckedChanged += cbSSL_CheckedChanged;
            // 
            // laServer
            // 
            laServer.AutoSize = true;
            laServer.Location = new System.Drawing.Point(6, 22);
            laServer.Name = "laServer";
            laServer.Size = new System.Drawing.Size(72, 13);
            laServer.TabIndex = 0;
            laServer.Text = "Server:";
            // 
            // laUser
            // 
            laUser.AutoSize = true;
            laUser.Location = new System.Drawing.Point(6, 74);
            laUser.Name = "laUser";
            laUser.Size = new System.Drawing.Size(32, 13);
            laUser.TabIndex = 2;
            laUser.Text = "User:";
            // 
            // tbUser
            // 
            tbUser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbUser.CueText = "required";
            tbUser.Location = new System.Drawing.Point(106, 71);
            tbUser.Name = "tbUser";
            tbUser.Size = new System.Drawing.Size(151, 20);
            tbUser.TabIndex = 1;
            // 
            // tbTargetMailbox
            // 
            tbTargetMailbox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbTargetMailbox.CueText = "required";
            tbTargetMailbox.Location = new System.Drawing.Point(106, 123);
            tbTargetMailbox.Name = "tbTargetMailbox";
            tbTargetMailbox.Size = new System.Drawing.Size(151, 20);
            tbTargetMailbox.TabIndex = 3;
            tbTargetMailbox.TextChanged += tbTargetMailbox_TextChanged;
            // 
            // laPassword
            // 
            laPassword.AutoSize = true;
            laPassword.Location = new System.Drawing.Point(6, 100);
            laPassword.Name = "laPassword";
            laPassword.Size = new System.Drawing.Size(56, 13);
            laPassword.TabIndex = 4;
            laPassword.Text = "Password:";
            // 
            // laTargetMailbox
            // 
            laTargetMailbox.AutoSize = true;
            laTargetMailbox.Location = new System.Drawing.Point(6, 126);
            laTargetMailbox.Name = "laTargetMailbox";
            laTargetMailbox.Size = new System.Drawing.Size(94, 13);
            laTargetMailbox.TabIndex = 7;
            laTargetMailbox.Text = "Target mailbox:";
            // 
            // tbPassword
            // 
            tbPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbPassword.CueText = string.Empty;
            tbPassword.Location = new System.Drawing.Point(106, 97);
            tbPassword.Name = "tbPassword";
            tbPassword.Size = new System.Drawing.Size(151, 20);
            tbPassword.TabIndex = 2;
            tbPassword.UseSystemPasswordChar = true;
            // 
            // gbSend
            // 
            gbSend.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            gbSend.Controls.Add(panel2);
            gbSend.Controls.Add(laInfo);
            gbSend.Controls.Add(rbListedRecipients);
            gbSend.Controls.Add(rbAllRecipients);
            gbSend.Enabled = false;
            gbSend.Location = new System.Drawing.Point(0, 186);
            gbSend.MinimumSize = new System.Drawing.Size(263, 169);
            gbSend.Name = "gbSend";
            gbSend.Size = new System.Drawing.Size(263, 171);
            gbSend.TabIndex = 14;
            gbSend.TabStop = false;
            gbSend.Text = "Email transfer";
            // 
            // panel2
            // 
            panel2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panel2.Controls.Add(lbAddresses);
            panel2.Controls.Add(btAdd);
            panel2.Controls.Add(btRemove);
            panel2.Enabled = false;
            panel2.Location = new System.Drawing.Point(6, 65);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(251, 57);
            panel2.TabIndex = 7;
            // 
            // lbAddresses
            // 
            lbAddresses.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lbAddresses.FormattingEnabled = true;
            lbAddresses.IntegralHeight = false;
            lbAddresses.Location = new System.Drawing.Point(0, 3);
            lbAddresses.Name = "lbAddresses";
            lbAddresses.Size = new System.Drawing.Size(170, 51);
            lbAddresses.TabIndex = 3;
            lbAddresses.SelectedIndexChanged += lbAddresses_SelectedIndexChanged;
            // 
            // btAdd
            // 
            btAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btAdd.Location = new System.Drawing.Point(176, 3);
            btAdd.Name = "btAdd";
            btAdd.Size = new System.Drawing.Size(75, 23);
            btAdd.TabIndex = 0;
            btAdd.Text = "Add";
            btAdd.UseVisualStyleBackColor = true;
            btAdd.Click += btAdd_Click;
            // 
            // btRemove
            // 
            btRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btRemove.Enabled = false;
            btRemove.Location = new System.Drawing.Point(176, 32);
            btRemove.Name = "btRemove";
            btRemove.Size = new System.Drawing.Size(75, 23);
            btRemove.TabIndex = 1;
            btRemove.Text = "Remove";
            btRemove.UseVisualStyleBackColor = true;
            btRemove.Click += btRemove_Click;
            // 
            // laInfo
            // 
            laInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            laInfo.Location = new System.Drawing.Point(6, 125);
            laInfo.Name = "laInfo";
            laInfo.Size = new System.Drawing.Size(251, 43);
            laInfo.TabIndex = 6;
            laInfo.Text = "TO:";
            // 
            // rbListedRecipients
            // 
            rbListedRecipients.AutoSize = true;
            rbListedRecipients.Location = new System.Drawing.Point(6, 42);
            rbListedRecipients.Name = "rbListedRecipients";
            rbListedRecipients.Size = new System.Drawing.Size(194, 17);
            rbListedRecipients.TabIndex = 1;
            rbListedRecipients.TabStop = true;
            rbListedRecipients.Text = "Only for the listed recipients";
            rbListedRecipients.UseVisualStyleBackColor = true;
            // 
            // rbAllRecipients
            // 
            rbAllRecipients.AutoSize = true;
            rbAllRecipients.Checked = true;
            rbAllRecipients.Location = new System.Drawing.Point(6, 19);
            rbAllRecipients.Name = "rbAllRecipients";
            rbAllRecipients.Size = new System.Drawing.Size(136, 17);
            rbAllRecipients.TabIndex = 0;
            rbAllRecipients.TabStop = true;
            rbAllRecipients.Text = "For all recipients";
            rbAllRecipients.UseVisualStyleBackColor = true;
            rbAllRecipients.CheckedChanged += rbAllRecipients_CheckedChanged;
            // 
            // cbForward
            // 
            cbForward.AutoSize = true;
            cbForward.Location = new System.Drawing.Point(0, 163);
            cbForward.Name = "cbForward";
            cbForward.Size = new System.Drawing.Size(106, 17);
            cbForward.TabIndex = 13;
            cbForward.Text = "Send to address";
            cbForward.UseVisualStyleBackColor = true;
            cbForward.CheckedChanged += cbForward_CheckedChanged;
            // 
            // EntryEditorForm
            // 
            AcceptButton = btOk;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btCancel;
            ClientSize = new System.Drawing.Size(287, 504);
            Controls.Add(mainPanel);
            Controls.Add(cbDisabled);
            Controls.Add(btOk);
            Controls.Add(btCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(303, 538);
            Name = "EntryEditorForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Server settings";
            Load += EntryEditorForm_Load;
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            gbSettings.ResumeLayout(false);
            gbSettings.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudDeleteAfterDays).EndInit();
            gbMail.ResumeLayout(false);
            gbMail.PerformLayout();
            gbSend.ResumeLayout(false);
            gbSend.PerformLayout();
            panel2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
