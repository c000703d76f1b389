/*
 * Lets the user pick one mail account from the list given to the constructor and hands it back
 * through SelectedProfile. A caller may set SelectedProfile before showing the dialog; the Load
 * handler then fills the list, selects that account's row and greys out deactivated accounts. OK
 * copies the selected row's account into SelectedProfile. Cancel, or OK with no row selected, sets
 * it to null and ends the dialog with DialogResult.Cancel.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.MailRules;
using Lookup;

namespace App.Dialogs
{
	public class SelectionDialog : Form
	{
		private readonly IEnumerable<MailAccount> profiles;
		private MailAccount selectedProfile;
		private System.ComponentModel.IContainer components;
		private ListView listViewProfiles;
		private ColumnHeader columnHeaderServer;
		private ColumnHeader columnHeaderUser;
		private ColumnHeader columnHeaderTarget;
		private Button buttonCancel;
		private Button buttonOK;

		public SelectionDialog()
		{
			InitializeComponent();
		}

		public SelectionDialog(IEnumerable<MailAccount> profiles) : this()
		{
			this.profiles = profiles;
		}

		/// <summary>
		/// 選択されたプロファイル
		/// </summary>
		public MailAccount SelectedProfile
		{
			get { return selectedProfile; }
			set { selectedProfile = value; }
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			if (listViewProfiles.SelectedItems.Count > 0)
			{
				SelectedProfile = (MailAccount)listViewProfiles.SelectedItems[0].Tag;
				DialogResult = DialogResult.OK;

				return;
			}

			SelectedProfile = null;

			DialogResult = DialogResult.Cancel;
		}

		private void OnFormLoad(object sender, EventArgs e)
		{
			if (profiles != null)
			{
				listViewProfiles.Items.Clear();

				foreach (MailAccount profile in profiles)
				{
					// Each row keeps its account in Tag, which OnOkClick reads back. When
					// GetForwardToAll is true, the third column shows a fixed text instead of the
					// target mailbox.
					ListViewItem item = new ListViewItem(new []{profile.GetServer(), profile.GetUser(), profile.GetForwardToAll() ? LookupTables.fQ() : profile.GetTargetMailbox()}){Tag = profile};

					if (profile == SelectedProfile)
					{
						item.Selected = true;
					}

					// Deactivated accounts, which the mail check skips, are drawn in dark gray.
					if (profile.GetDeactivated())
					{
						item.ForeColor = Color.DarkGray;
					}

					listViewProfiles.Items.Add(item);
				}

				foreach (ColumnHeader columnHeader in listViewProfiles.Columns)
				{
					// A width of -2 makes the list view autosize each column once the rows are in.
					columnHeader.Width = -2;
				}
			}
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			SelectedProfile = null;
			DialogResult = DialogResult.Cancel;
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
			this.listViewProfiles = new ListView();
			this.columnHeaderServer = new ColumnHeader();
			this.columnHeaderUser = new ColumnHeader();
			this.columnHeaderTarget = new ColumnHeader();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.SuspendLayout();
			listViewProfiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewProfiles.Columns.AddRange(new []{columnHeaderServer, columnHeaderUser, columnHeaderTarget});
			listViewProfiles.FullRowSelect = true;
			listViewProfiles.Location = new Point(12, 12);
			listViewProfiles.MultiSelect = false;
			listViewProfiles.Name = LookupTables.fq();
			listViewProfiles.Size = new Size(308, 227);
			listViewProfiles.TabIndex = 1;
			listViewProfiles.UseCompatibleStateImageBehavior = false;
			listViewProfiles.View = View.Details;
			columnHeaderServer.Text = LookupTables.fR();
			columnHeaderServer.Width = 84;
			columnHeaderUser.Text = LookupTables.Eo();
			columnHeaderTarget.Text = LookupTables.fr();
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(245, 245);
			buttonCancel.Name = LookupTables.fS();
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.TabIndex = 2;
			buttonCancel.Text = LookupTables.fs();
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += OnCancelClick;
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(164, 245);
			buttonOK.Name = LookupTables.fT();
			buttonOK.Size = new Size(75, 23);
			buttonOK.TabIndex = 3;
			buttonOK.Text = LookupTables.ft();
			buttonOK.UseVisualStyleBackColor = true;
			buttonOK.Click += OnOkClick;
			AcceptButton = buttonOK;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonCancel;
			ClientSize = new Size(332, 280);
			ControlBox = false;
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			Controls.Add(listViewProfiles);
			MinimumSize = new Size(300, 211);
			Name = LookupTables.fU();
			Text = LookupTables.fU();
			Load += OnFormLoad;
			ResumeLayout(false);
		}
	}
}
