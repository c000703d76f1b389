/*
 * Asks for a mail address and returns it trimmed and lower-cased through GetResultAddress after
 * OK. While the force-domain box is checked, ApplyDomainPrefix rewrites the text to a fixed prefix
 * plus the part after the '@'. It runs both when the box is ticked and again on OK, so edits made
 * in between are rewritten too.
 */
namespace App.Dialogs
{
    #region

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Lookup;

    #endregion

    /// <summary>Dialog asking for a mail address, optionally reduced to a domain prefix.</summary>
    public class AddressPrefixForm : Form
    {
        private TextBox textEmail;
        private Label labelEmail;
        /// <summary>Required designer variable.</summary>
        private IContainer components;
        private Button buttonOK;
        private Button buttonCancel;
        private CheckBox checkForceDomain;
        /// <summary>
        /// Stays null unless OK was clicked, so a caller reading it after Cancel gets null.
        /// </summary>
        private string resultAddress;
        /// <summary>Initializes a new instance of dialog <see cref="AddressPrefixForm" />.</summary>
        public AddressPrefixForm()
        {
            this.InitializeComponent();
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.textEmail = new TextBox();
            this.labelEmail = new Label();
            this.checkForceDomain = new CheckBox();
            this.SuspendLayout();

            // buttonOK
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(152, 57);
            this.buttonOK.Name = LookupTables.Gr();
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = LookupTables.El();
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += this.OnOkClick;

            // buttonCancel
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(233, 57);
            this.buttonCancel.Name = LookupTables.fS();
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = LookupTables.fs();
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += this.OnCancelClick;

            // textEmail
            this.textEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textEmail.Location = new Point(12, 31);
            this.textEmail.Name = LookupTables.Hj();
            this.textEmail.Size = new Size(296, 20);
            this.textEmail.TabIndex = 0;

            // labelEmail
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new Point(12, 9);
            this.labelEmail.Name = LookupTables.gD();
            this.labelEmail.Size = new Size(208, 13);
            this.labelEmail.TabIndex = 14;
            this.labelEmail.Text = LookupTables.HK();

            // checkForceDomain
            this.checkForceDomain.AutoSize = true;
            this.checkForceDomain.Location = new Point(12, 61);
            this.checkForceDomain.Name = LookupTables.Hk();
            this.checkForceDomain.Size = new Size(115, 17);
            this.checkForceDomain.TabIndex = 15;
            this.checkForceDomain.Text = LookupTables.HL();
            this.checkForceDomain.UseVisualStyleBackColor = true;
            this.checkForceDomain.CheckedChanged += this.OnForceDomainChanged;

            // AddressPrefixForm
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 92);
            this.Controls.Add(this.checkForceDomain);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.textEmail);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = LookupTables.Hl();
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = LookupTables.HM();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>Gets the entered address.</summary>
        public string GetResultAddress()
        {
            return this.resultAddress;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            if (this.checkForceDomain.Checked)
            {
                this.ApplyDomainPrefix();
            }

            this.SetResultAddress(this.textEmail.Text.Trim().ToLower());
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void SetResultAddress(string address)
        {
            this.resultAddress = address;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnForceDomainChanged(object sender, EventArgs e)
        {
            // Unchecking does nothing, so text already rewritten is not restored.
            if (this.checkForceDomain.Checked)
            {
                this.ApplyDomainPrefix();
            }
        }

        private void ApplyDomainPrefix()
        {
            string email = this.textEmail.Text.Trim().ToLower();

            string[] parts = email.Split(new[]
                                         {
                                             '@'
                                         });
            // Split always returns at least one element, so fewer than two means there is no '@'.
            // Empty text then becomes the prefix alone.
            if (parts.Length < 2)
            {
                // This guard keeps repeated calls on text without '@' from stacking the prefix.
                if (!email.StartsWith(LookupTables.aL()))
                {
                    email = LookupTables.aL() + email;
                }
            }
            else
            {
                email = LookupTables.aL() + parts[1];
            }

            this.textEmail.Text = email;
        }
    }
}
