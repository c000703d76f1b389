/*
 * Shows the current registration state and lets the user register or unregister a key. The
 * constructor builds the controls and then calls UpdateState, which fills the key box and swaps
 * the register/unregister wording in the info link text according to LicenseValidator.b(). Editing
 * the key box enables the button only for new, non-empty input. A click runs one of two validator
 * methods, chosen by the same check: a failure shows a message box, and a success refreshes the
 * form through UpdateState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using App.MailRules;
using AppSettings;
using Lookup;

namespace App.Dialogs {
    public class RegistrationForm : Form {
        /// <summary>
        /// OnKeyTextChanged also compares the box against this placeholder, so that a shown
        /// placeholder is not treated as typed input.
        /// </summary>
        const string UnregisteredText = "(unregistered)";
        const string RegisterText = "Register";
        const string UnregisterText = "Unregister";
        const string RegisterLinkText = "register";
        const string UnregisterLinkText = "unregister";
        const string LicensedToText = "Licensed to:";
        const string LicenseKeyText = "License key:";

        public RegistrationForm() {
            InitializeComponent();
            UpdateState();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegistrationForm));
            registerButton = new System.Windows.Forms.Button();
            keyLabel = new System.Windows.Forms.Label();
            infoLinkLabel = new System.Windows.Forms.LinkLabel();
            closeButton = new System.Windows.Forms.Button();
            keyTextBox = new CueTextBox();
            SuspendLayout();
            // 
            // button1
            // 
            registerButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            registerButton.Enabled = false;
            registerButton.Location = new System.Drawing.Point(267, 12);
            registerButton.Name = LookupTables.gX();
            registerButton.Size = new System.Drawing.Size(75, 23);
            registerButton.TabIndex = 0;
            registerButton.Text = RegisterText;
            registerButton.UseVisualStyleBackColor = true;
            registerButton.Click += new System.EventHandler(OnRegisterClicked);
            // 
            // label1
            // 
            keyLabel.AutoSize = true;
            keyLabel.Location = new System.Drawing.Point(12, 17);
            keyLabel.Name = LookupTables.gx();
            keyLabel.Size = new System.Drawing.Size(65, 13);
            keyLabel.TabIndex = 1;
            keyLabel.Text = LicensedToText;
            // 
            // linkLabel1
            // 
            infoLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            infoLinkLabel.LinkColor = System.Drawing.Color.Blue;
            infoLinkLabel.Location = new System.Drawing.Point(12, 48);
            infoLinkLabel.Name = LookupTables.gY();
            infoLinkLabel.Size = new System.Drawing.Size(330, 108);
            infoLinkLabel.TabIndex = 3;
            infoLinkLabel.TabStop = true;
            infoLinkLabel.Text = resources.GetString(LookupTables.gy());
            infoLinkLabel.VisitedLinkColor = System.Drawing.Color.Blue;
            infoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(OnLinkClicked);
            // 
            // button2
            // 
            closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Location = new System.Drawing.Point(267, 159);
            closeButton.Name = LookupTables.fz();
            closeButton.Size = new System.Drawing.Size(75, 23);
            closeButton.TabIndex = 4;
            closeButton.Text = LookupTables.GA();
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(OnCloseClicked);
            // 
            // textBox1
            // 
            keyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            keyTextBox.CueText = LookupTables.gZ();
            keyTextBox.Location = new System.Drawing.Point(83, 14);
            keyTextBox.Name = LookupTables.gz();
            keyTextBox.Size = new System.Drawing.Size(178, 20);
            keyTextBox.TabIndex = 5;
            keyTextBox.TextChanged += new System.EventHandler(OnKeyTextChanged);
            // 
            // RegistrationForm
            // 
            AcceptButton = this.closeButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = this.closeButton;
            ClientSize = new System.Drawing.Size(354, 194);
            Controls.Add(this.keyTextBox);
            Controls.Add(this.closeButton);
            Controls.Add(this.infoLinkLabel);
            Controls.Add(this.keyLabel);
            Controls.Add(this.registerButton);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = LookupTables.HA();
            StartPosition = FormStartPosition.CenterParent;
            Text = LookupTables.HA();
            ResumeLayout(false);
            PerformLayout();
        }

        void UpdateState() {
            if(LicenseValidator.b()) {
                keyTextBox.Text = ProductInfo.A();
                // Both the lowercase and the capitalized word are swapped, so the link text
                // matches the button caption set below.
                infoLinkLabel.Text = TagReplacer.ReplaceTagged(infoLinkLabel.Text, RegisterLinkText, UnregisterLinkText, RegexOptions.None);
                infoLinkLabel.Text = TagReplacer.ReplaceTagged(infoLinkLabel.Text, RegisterText, UnregisterText, RegexOptions.None);

                registerButton.Text = UnregisterText;
            }
            else {
                keyTextBox.Text = UnregisteredText;
                infoLinkLabel.Text = TagReplacer.ReplaceTagged(infoLinkLabel.Text, UnregisterLinkText, RegisterLinkText, RegexOptions.None);
                infoLinkLabel.Text = TagReplacer.ReplaceTagged(infoLinkLabel.Text, UnregisterText, RegisterText, RegexOptions.None);

                registerButton.Text = RegisterText;
            }

            keyLabel.Text = LicensedToText;
            // The link area covers only the first occurrence of LookupTables.fK(), and
            // OnLinkClicked launches that same string, so the clickable span and its target stay
            // in step.
            infoLinkLabel.Text = infoLinkLabel.Text.Replace(LookupTables.gV(), LookupTables.fK());
            infoLinkLabel.LinkArea = new LinkArea(infoLinkLabel.Text.IndexOf(LookupTables.fK()), LookupTables.fK().Length);
        }

        void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            ShellHelper.StartProcess(LookupTables.fK());
        }

        void OnCloseClicked(object sender, EventArgs e) {
            // The button's own Cancel result is applied before Click fires, so this line leaves
            // the caller with OK.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        delegate bool RegistrationCheck(string key, out string message);

        void OnKeyTextChanged(object sender, EventArgs e) {
            // For example, right after a successful registration the box holds ProductInfo.A(), so
            // changed is false and the button stays disabled until the user edits.
            bool changed = ((keyTextBox.Text != UnregisteredText) && (keyTextBox.Text != ProductInfo.A()));

            registerButton.Enabled = ((keyTextBox.Text.Length > 0) & (changed));
            keyLabel.Text = changed ? LicenseKeyText : LicensedToText;
        }

        void OnRegisterClicked(object sender, EventArgs e) {
            Application.UseWaitCursor = true;
            // The wait cursor covers this wait and the check below.
            RemoteLogClient.WaitForIdle();

            RegistrationCheck check = LicenseValidator.b() ? new RegistrationCheck(LicenseValidator.a) : new RegistrationCheck(LicenseValidator.A);
            string message;
            // Surrounding whitespace is trimmed before validation.
            bool result = check(keyTextBox.Text.Trim(), out message);

            Application.UseWaitCursor = false;

            if(!result) {
                MessageBox.Show(LookupTables.gW()+Environment.NewLine+
                                message.Replace(LookupTables.dm(), LookupTables.c()),
                                registerButton.Text+LookupTables.gw(), MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);

                // Returning here skips UpdateState, so the key the user typed stays in the box for
                // correction.
                return;
            }

            // UpdateState rewrites the box, which raises TextChanged and disables the button
            // again.
            UpdateState();
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            // The base call also disposes the controls added to Controls.
            base.Dispose(disposing);
        }

        System.ComponentModel.IContainer components;
        System.Windows.Forms.Button registerButton;
        System.Windows.Forms.Label keyLabel;
        System.Windows.Forms.LinkLabel infoLinkLabel;
        System.Windows.Forms.Button closeButton;
        CueTextBox keyTextBox;
    }
}
