/*
 * Shows a given text read-only with Close and Copy buttons; the caption falls back to the
 * application's product name.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Windows.Forms;
using Lookup;

namespace App.Views
{
	public class TextDialog : App.MailRules.MainForm
	{
		private System.ComponentModel.IContainer components;
		private TextBox textBoxText;
		private Button buttonClose;
		private Button buttonCopy;

		public TextDialog(string text, string caption = null)
		{
			InitializeComponent();

			Text = caption ?? Application.ProductName;

			textBoxText.Text = text;
		}

		private void OnCopyClick(object sender, EventArgs e)
		{
			// Clipboard.SetText throws on an empty string, so Copy does nothing when the box is
			// empty.
			if (textBoxText.Text.Length > 0)
			{
				Clipboard.SetText(textBoxText.Text);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			textBoxText = new TextBox();
			buttonClose = new Button();
			buttonCopy = new Button();
			SuspendLayout();
			textBoxText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			textBoxText.BackColor = SystemColors.ControlLightLight;
			textBoxText.Location = new Point(12, 12);
			textBoxText.Multiline = true;
			textBoxText.Name = LookupTables.fZ();
			textBoxText.ReadOnly = true;
			textBoxText.ScrollBars = ScrollBars.Vertical;
			textBoxText.Size = new Size(334, 207);
			textBoxText.TabIndex = 0;
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.Location = new Point(271, 225);
			buttonClose.Name = LookupTables.fz();
			buttonClose.Size = new Size(75, 23);
			buttonClose.TabIndex = 1;
			buttonClose.Text = LookupTables.GA();
			buttonClose.UseVisualStyleBackColor = true;
			buttonCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			buttonCopy.Location = new Point(12, 225);
			buttonCopy.Name = LookupTables.JK();
			buttonCopy.Size = new Size(75, 23);
			buttonCopy.TabIndex = 2;
			buttonCopy.Text = LookupTables.Jk();
			buttonCopy.UseVisualStyleBackColor = true;
			buttonCopy.Click += OnCopyClick;
			AcceptButton = buttonClose;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonClose;
			ClientSize = new Size(358, 260);
			Controls.Add(buttonCopy);
			Controls.Add(buttonClose);
			Controls.Add(textBoxText);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(296, 257);
			Name = LookupTables.JL();
			StartPosition = FormStartPosition.CenterScreen;
			Text = LookupTables.JL();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
