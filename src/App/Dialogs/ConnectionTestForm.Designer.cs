using Lookup;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs
{
	public partial class ConnectionTestForm : Form
	{
		private IContainer components;

		private TextBox logTextBox;

		private Button closeButton;

		private Button testButton;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.logTextBox = new TextBox();
			this.closeButton = new Button();
			this.testButton = new Button();
			base.SuspendLayout();
			this.logTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.logTextBox.Location = new Point(12, 12);
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = LookupTables.LogBoxName();
			this.logTextBox.ScrollBars = ScrollBars.Vertical;
			this.logTextBox.Size = new Size(496, 240);
			this.logTextBox.TabIndex = 0;
			this.closeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(433, 258);
			this.closeButton.Name = LookupTables.CloseButtonName();
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = LookupTables.CloseButtonText();
			this.closeButton.UseVisualStyleBackColor = true;
			this.closeButton.Click += new EventHandler(this.OnCloseClick);
			this.testButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.testButton.Location = new Point(12, 258);
			this.testButton.Name = LookupTables.TestButtonName();
			this.testButton.Size = new Size(106, 23);
			this.testButton.TabIndex = 2;
			this.testButton.Text = LookupTables.TestButtonText();
			this.testButton.UseVisualStyleBackColor = true;
			this.testButton.Click += new EventHandler(this.RunTest);
			base.AcceptButton = this.testButton;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.closeButton;
			base.ClientSize = new Size(520, 293);
			base.Controls.Add(this.testButton);
			base.Controls.Add(this.closeButton);
			base.Controls.Add(this.logTextBox);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.MinimumSize = new Size(227, 207);
			base.Name = LookupTables.FormName();
			this.Text = LookupTables.FormText();
			base.Load += new EventHandler(this.OnFormLoad);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
