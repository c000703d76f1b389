/*
 * Edits one ConnectionSettings value in a modal dialog. The caller stores an account, or none,
 * with SetSelectedAccount. OnFormLoad copies it into the controls. OK rebuilds a new value from
 * the controls through ReadSettings and stores it for GetSelectedAccount. The security combo is
 * filled from the enum, and its index doubles as the enum value in both directions. Picking a
 * security level swaps the port field's hint, which ReadSettings also uses as the fallback port.
 * OK stays disabled while the server field is blank.
 */
namespace App.Dialogs
{
    #region

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using App.MailRules;
    using Lookup;
    using Pop3Connector;

    #endregion

    /// <summary>Dialog for editing the connection settings of a mailbox.</summary>
    public class AccountForm : Form
    {
        private Button buttonCancel;
        private GroupBox groupBoxSettings;
        private CheckBox checkKeepCopies;
        private ComboBox comboSecurity;
        private Label labelSecurity;
        private NumericUpDown numericWaitClose;
        private Label labelSec;
        private Label labelWaitClose;
        private Button buttonTest;
        /// <summary>Required designer variable.</summary>
        private IContainer components;
        private CueTextBox textPassword;
        private Label labelPassword;
        private CueTextBox textLogin;
        private CueTextBox textPort;
        private CueTextBox textServer;
        private Label labelServer;
        private Label labelLogin;
        private Label labelPort;
        private Button buttonOK;

        /// <summary>
        /// Null means the dialog opened without an account. Only OK overwrites it, so after Cancel
        /// it still holds whatever the caller set.
        /// </summary>
        private ConnectionSettings? selectedAccount;
        /// <summary>Initializes a new instance of dialog <see cref="AccountForm" />.</summary>
        public AccountForm()
        {
            this.InitializeComponent();

            // This is the starting hint before any security is picked. OnSecurityChanged replaces
            // it as soon as SelectedIndex changes, including when OnFormLoad selects the stored
            // security.
            this.textPort.CueText = AppSettings.DefaultSmtpPort.ToString();

            ServerSettingsSecurity[] values = (ServerSettingsSecurity[])Enum.GetValues(typeof(ServerSettingsSecurity));
            for (int i = 0; i < values.Length; i++)
            {
                // Items are added in Enum.GetValues order, which is sorted by value, so item i is
                // expected to match enum value i. Underscores become spaces only for display.
                this.comboSecurity.Items.Add(values[i].ToString().Replace('_', ' '));
            }
        }

        internal ConnectionSettings? GetSelectedAccount()
        {
            return this.selectedAccount;
        }

        internal void SetSelectedAccount(ConnectionSettings? account)
        {
            this.selectedAccount = account;
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            if (this.GetSelectedAccount().HasValue)
            {
                this.textServer.Text = this.GetSelectedAccount().Value.GetServer();
                this.comboSecurity.SelectedIndex = (int)this.GetSelectedAccount().Value.GetSecurity();
                this.textPort.Text = this.GetSelectedAccount().Value.GetPort().ToString();
                this.textLogin.Text = this.GetSelectedAccount().Value.GetUserName();
                this.textPassword.Text = this.GetSelectedAccount().Value.GetPassword();
                // The designer limits this control to 1–1500, so a stored timeout outside that
                // range makes the Value setter throw ArgumentOutOfRangeException.
                this.numericWaitClose.Value = this.GetSelectedAccount().Value.GetTimeout();
                this.checkKeepCopies.Checked = this.GetSelectedAccount().Value.GetKeepCopies();
            }

            // This call matters when no account was loaded: the server box stays empty, no
            // TextChanged fires, and OK must start disabled.
            this.UpdateOkButton();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            this.SetSelectedAccount(this.ReadSettings());

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private ConnectionSettings ReadSettings()
        {
            uint portNumber;
            // The port is taken from the typed text, then the current hint, then the default
            // constant. For example, text "abc" with hint "1234" yields 1234, and a non-numeric
            // hint as well yields the default.
            if (!uint.TryParse(this.textPort.Text.Trim(), out portNumber) &&
                !uint.TryParse(this.textPort.CueText.Trim(), out portNumber))
            {
                portNumber = AppSettings.DefaultSmtpPort;
            }

            ConnectionSettings result = default(ConnectionSettings);
            result.SetServer(this.textServer.Text.Trim());
            result.SetPort(portNumber);
            // With nothing picked, SelectedIndex is -1, which stands for no security, as in
            // OnSecurityChanged.
            result.SetSecurity((ServerSettingsSecurity)Math.Max(0, this.comboSecurity.SelectedIndex));
            result.SetUserName(this.textLogin.Text.Trim());
            result.SetPassword(this.textPassword.Text.Trim());
            // The control's minimum of 1 keeps this cast from ever seeing a negative value.
            result.SetTimeout((uint)this.numericWaitClose.Value);
            result.SetKeepCopies(this.checkKeepCopies.Checked);
            return result;
        }

        private void UpdateOkButton()
        {
            this.buttonOK.Enabled = this.textServer.Text.Trim().Length > 0;
        }

        private void OnServerTextChanged(object sender, EventArgs e)
        {
            this.UpdateOkButton();
        }

        private void OnSecurityChanged(object sender, EventArgs e)
        {
            // Only the hint changes and a typed port is kept. A blank port box, though, takes its
            // port from this hint in ReadSettings. Index -1, 0 and anything above 3 all share the
            // default hint.
            switch (this.comboSecurity.SelectedIndex)
            {
                case 1:
                    {
                        this.textPort.CueText = LookupTables.HB();
                        break;
                    }
                case 2:
                case 3:
                    {
                        this.textPort.CueText = LookupTables.Hb();
                        break;
                    }
                default:
                    {
                        this.textPort.CueText = LookupTables.Ha();
                        break;
                    }
            }
        }

        private void OnTestClick(object sender, EventArgs e)
        {
            // This tests what is currently in the fields, not the stored account. The designer
            // sets buttonTest to start hidden.
            ConnectionTestForm form = new ConnectionTestForm(this.ReadSettings());
            form.ShowDialog();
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
            this.labelPassword = new Label();
            this.labelServer = new Label();
            this.labelLogin = new Label();
            this.labelPort = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.labelWaitClose = new Label();
            this.numericWaitClose = new NumericUpDown();
            this.labelSec = new Label();
            this.comboSecurity = new ComboBox();
            this.labelSecurity = new Label();
            this.checkKeepCopies = new CheckBox();
            this.groupBoxSettings = new GroupBox();
            this.textPort = new CueTextBox();
            this.textPassword = new CueTextBox();
            this.textLogin = new CueTextBox();
            this.textServer = new CueTextBox();
            this.buttonTest = new Button();
            ((ISupportInitialize)(this.numericWaitClose)).BeginInit();
            this.groupBoxSettings.SuspendLayout();
            this.SuspendLayout();

            // labelPassword
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(12, 120);
            this.labelPassword.Name = LookupTables.gH();
            this.labelPassword.Size = new Size(56, 13);
            this.labelPassword.TabIndex = 13;
            this.labelPassword.Text = LookupTables.gh();

            // labelServer
            this.labelServer.AutoSize = true;
            this.labelServer.Location = new Point(12, 15);
            this.labelServer.Name = LookupTables.gD();
            this.labelServer.Size = new Size(74, 13);
            this.labelServer.TabIndex = 9;
            this.labelServer.Text = LookupTables.HC();

            // labelLogin
            this.labelLogin.AutoSize = true;
            this.labelLogin.Location = new Point(12, 94);
            this.labelLogin.Name = LookupTables.gE();
            this.labelLogin.Size = new Size(32, 13);
            this.labelLogin.TabIndex = 15;
            this.labelLogin.Text = LookupTables.ge();

            // labelPort
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new Point(12, 41);
            this.labelPort.Name = LookupTables.gn();
            this.labelPort.Size = new Size(29, 13);
            this.labelPort.TabIndex = 18;
            this.labelPort.Text = LookupTables.gB();

            // buttonOK
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(89, 262);
            this.buttonOK.Name = LookupTables.Gr();
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = LookupTables.El();
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += this.OnOkClick;

            // buttonCancel
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(170, 262);
            this.buttonCancel.Name = LookupTables.fS();
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = LookupTables.fs();
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += this.OnCancelClick;

            // labelWaitClose
            this.labelWaitClose.AutoSize = true;
            this.labelWaitClose.Location = new Point(12, 158);
            this.labelWaitClose.Name = LookupTables.gI();
            this.labelWaitClose.Size = new Size(88, 13);
            this.labelWaitClose.TabIndex = 22;
            this.labelWaitClose.Text = LookupTables.Hc();

            // numericWaitClose
            this.numericWaitClose.Location = new Point(114, 156);
            this.numericWaitClose.Maximum = new decimal(new[]
                                          {
                                              1500,
                                              0,
                                              0,
                                              0
                                          });
            this.numericWaitClose.Minimum = new decimal(new[]
                                          {
                                              1,
                                              0,
                                              0,
                                              0
                                          });
            this.numericWaitClose.Name = LookupTables.HD();
            this.numericWaitClose.Size = new Size(55, 20);
            this.numericWaitClose.TabIndex = 5;
            this.numericWaitClose.Value = new decimal(new[]
                                        {
                                            15,
                                            0,
                                            0,
                                            0
                                        });

            // labelSec
            this.labelSec.AutoSize = true;
            this.labelSec.Location = new Point(184, 158);
            this.labelSec.Name = LookupTables.ga();
            this.labelSec.Size = new Size(43, 13);
            this.labelSec.TabIndex = 24;
            this.labelSec.Text = LookupTables.Hd();

            // comboSecurity
            this.comboSecurity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboSecurity.FormattingEnabled = true;
            this.comboSecurity.Location = new Point(92, 64);
            this.comboSecurity.Name = LookupTables.HE();
            this.comboSecurity.Size = new Size(103, 21);
            this.comboSecurity.TabIndex = 2;
            this.comboSecurity.SelectedIndexChanged += this.OnSecurityChanged;

            // labelSecurity
            this.labelSecurity.AutoSize = true;
            this.labelSecurity.Location = new Point(12, 67);
            this.labelSecurity.Name = LookupTables.Gw();
            this.labelSecurity.Size = new Size(48, 13);
            this.labelSecurity.TabIndex = 27;
            this.labelSecurity.Text = LookupTables.He();

            // checkKeepCopies
            this.checkKeepCopies.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkKeepCopies.Location = new Point(6, 19);
            this.checkKeepCopies.Name = LookupTables.HF();
            this.checkKeepCopies.Size = new Size(207, 35);
            this.checkKeepCopies.TabIndex = 0;
            this.checkKeepCopies.Text = LookupTables.Hf();
            this.checkKeepCopies.UseVisualStyleBackColor = true;

            // groupBoxSettings
            this.groupBoxSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxSettings.Controls.Add(this.checkKeepCopies);
            this.groupBoxSettings.Location = new Point(12, 192);
            this.groupBoxSettings.Name = LookupTables.Gy();
            this.groupBoxSettings.Size = new Size(231, 64);
            this.groupBoxSettings.TabIndex = 6;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = LookupTables.HG();

            // textPort
            this.textPort.CueText = LookupTables.Ha();
            this.textPort.Location = new Point(92, 38);
            this.textPort.Name = LookupTables.gb();
            this.textPort.Size = new Size(45, 20);
            this.textPort.TabIndex = 1;

            // textPassword
            this.textPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textPassword.CueText = LookupTables.Hg();
            this.textPassword.Location = new Point(92, 117);
            this.textPassword.Name = LookupTables.gJ();
            this.textPassword.Size = new Size(153, 20);
            this.textPassword.TabIndex = 4;
            this.textPassword.UseSystemPasswordChar = true;

            // textLogin
            this.textLogin.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textLogin.CueText = LookupTables.Hg();
            this.textLogin.Location = new Point(92, 91);
            this.textLogin.Name = LookupTables.gf();
            this.textLogin.Size = new Size(153, 20);
            this.textLogin.TabIndex = 3;

            // textServer
            this.textServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textServer.CueText = LookupTables.Gz();
            this.textServer.Location = new Point(92, 12);
            this.textServer.Name = LookupTables.HH();
            this.textServer.Size = new Size(153, 20);
            this.textServer.TabIndex = 0;
            this.textServer.TextChanged += this.OnServerTextChanged;

            // buttonTest
            this.buttonTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonTest.Location = new Point(11, 262);
            this.buttonTest.Name = LookupTables.Hh();
            this.buttonTest.Size = new Size(20, 23);
            this.buttonTest.TabIndex = 28;
            this.buttonTest.Text = LookupTables.HI();
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Visible = false;
            this.buttonTest.Click += this.OnTestClick;

            // AccountForm
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(257, 297);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.labelSecurity);
            this.Controls.Add(this.comboSecurity);
            this.Controls.Add(this.labelSec);
            this.Controls.Add(this.numericWaitClose);
            this.Controls.Add(this.labelWaitClose);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.textPort);
            this.Controls.Add(this.labelLogin);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textLogin);
            this.Controls.Add(this.textServer);
            this.Controls.Add(this.labelServer);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MinimumSize = new Size(257, 331);
            this.Name = LookupTables.Hi();
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = LookupTables.HJ();
            this.Load += this.OnFormLoad;
            ((ISupportInitialize)(this.numericWaitClose)).EndInit();
            this.groupBoxSettings.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
