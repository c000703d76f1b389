/*
 * Lists stored account files and shows the selected file's content in the lower pane; the user can
 * re-deliver, delete or reload the files. After the form is created, RefreshItems runs
 * RefreshAsync on the thread pool. RefreshAsync starts CollectItems on another task, and meanwhile
 * clears and disables the list on the UI thread. It then adds the rows and enables the controls
 * again. Restoring delivers a file's parsed message for an account and then deletes the file.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using App.Dialogs;
using App.MailRules;
using Lookup;

namespace App.Views
{
	public class MainForm : App.MailRules.MainForm
	{
		private IContainer components;
		private ListView listViewFiles;
		private ColumnHeader columnHeaderFileName;
		private ColumnHeader columnHeaderModified;

		private ColumnHeader columnHeaderServer;
		private ColumnHeader columnHeaderUser;
		private ColumnHeader columnHeaderStatus;
		private ColumnHeader columnHeaderSubject;
		private ColumnHeader columnHeaderBody;
		private Label labelDescription;
		private TextBox textBoxSummary;
		private SplitContainer splitContainerListAndSummary;
		private Button buttonRefresh;
		private Button buttonDelete;
		private Button buttonRestore;
		private Button buttonClose;
		private Button buttonSelect;
		private Button buttonReplace;
		private Label labelStatus;

		public MainForm()
		{
			InitializeComponent();
		}

		#region event handlers

		private void OnCloseClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnFormLoad(object sender, EventArgs e)
		{
			// Mono can raise Load while the window is still being created, when Invoke would not
			// yet marshal to this thread; the refresh is posted to start after creation.
			BeginInvoke(new Action(RefreshItems));
		}

		private void RefreshItems()
		{
			Task.Run(() => RunRefresh());
		}

		private async Task RefreshAsync()
		{
			try
			{
				// Collection starts before the clear, so reading the files overlaps it; the rows
				// are added only after both have finished.
				Task<ListViewItem[]> loading = LoadItemsAsync();

				Invoke(new Action(ClearItems));

				ListViewItem[] items = await loading;

				Invoke
				(
					new Action
					(
						() =>
						{
							listViewFiles.BeginUpdate();

							listViewFiles.Items.AddRange(items);

							textBoxSummary.Text = string.Empty;

							foreach (ColumnHeader columnHeader in listViewFiles.Columns)
							{
								columnHeader.Width = -2;
							}

							labelStatus.Text = LookupTables.c();

							listViewFiles.EndUpdate();

							SetControlsEnabled(true);
						}
					)
				);
			}
			catch
			{
			}
		}

		/// <summary>
		/// ClearItems turns these controls off while a load runs, and RefreshAsync turns them back
		/// on once the rows are in.
		/// </summary>
		private void SetControlsEnabled(bool enabled)
		{
			listViewFiles.Enabled = enabled;
			buttonRefresh.Enabled = enabled;
			buttonRestore.Enabled = enabled;
			buttonSelect.Enabled = enabled;
			buttonReplace.Enabled = enabled;
			buttonDelete.Enabled = enabled;
		}

		protected async Task<ListViewItem[]> LoadItemsAsync()
		{
			var items = await Task.Run(() => CollectItems());

			return items.ToArray();
		}

		private void OnRefreshClick(object sender, EventArgs e)
		{
			RefreshItems();
		}

		private void OnItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				// Only a newly selected row sets the summary; deselecting a row keeps the old
				// text.
				textBoxSummary.Text = ((AccountFile)e.Item.Tag).GetContentText();
			}
		}

		/// <summary>
		/// Re-delivers the selected file, then deletes it and removes its row; a delivery failure
		/// keeps the file and row. A picked account (the account button's) is used without asking.
		/// </summary>
		private void Restore(bool selectAccount, MailAccount picked = null)
		{
			if (listViewFiles.SelectedItems.Count == 0)
			{
				return;
			}

			ListViewItem item     = listViewFiles.SelectedItems[0];
			AccountFile  backup   = (AccountFile)item.Tag;
			// A picked account wins. Otherwise the select button forces the dialog, and restore
			// uses the file's matching account; for example, restore on a file with no match also
			// opens the dialog.
			MailAccount  account = picked ?? (selectAccount ? null : backup.FindMatchingAccount());

			if (account == null)
			{
				// The file's matching account is preselected, so the select button still defaults
				// to it.
				SelectionDialog dialog = new SelectionDialog(backup.GetAccounts()) {SelectedProfile = backup.FindMatchingAccount()};

				if (dialog.ShowDialog() == DialogResult.Cancel)
				{
					dialog.Dispose();
					return;
				}

				account = dialog.SelectedProfile;
				dialog.Dispose();

				// The choice is kept on the replace button, whose click passes it back as picked
				// and skips the dialog.
				buttonReplace.Text    = LookupTables.iV() + account.GetUser();
				buttonReplace.Tag     = account;
				buttonReplace.Enabled = true;
			}

			try
			{
				#pragma warning disable 618
				LicenseChecker.ProcessMessage(true, account, backup.GetParsedMessage());
				#pragma warning restore 618
			}
			catch
			{
				MessageBox.Show(LookupTables.iv() + backup.GetFullPath(), LookupTables.EM(), MessageBoxButtons.OK, MessageBoxIcon.Hand);

				return;
			}

			DeleteItem(item);
		}

		private void DeleteItem(ListViewItem item)
		{
			AccountFile backup = (AccountFile)item.Tag;

			try
			{
				// The file is deleted before the row, so a failed delete leaves both in place and
				// reports the path.
				System.IO.File.Delete(backup.GetFullPath());
			}
			catch
			{
				MessageBox.Show(LookupTables.iW() + backup.GetFullPath(), LookupTables.EM(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				return;
			}

			try
			{
				listViewFiles.Items.Remove(item);
			}
			catch
			{
				// If the row cannot be removed, the list is reloaded from disk, where the file is
				// already gone.
				RefreshItems();
			}
		}

		private void OnRestoreClick(object sender, EventArgs e)
		{
			Restore(false);
		}

		private void OnSelectClick(object sender, EventArgs e)
		{
			Restore(true);
		}

		private void OnReplaceClick(object sender, EventArgs e)
		{
			// Before any dialog choice, Tag is null and this acts like the restore button.
			Restore(false, (MailAccount)buttonReplace.Tag);
		}

		private void OnDeleteClick(object sender, EventArgs e)
		{
			if (listViewFiles.SelectedItems.Count > 0)
			{
				DeleteItem(listViewFiles.SelectedItems[0]);
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region model

		/// <summary>
		/// The three sample rows built here are removed by ClearItems before the first load adds
		/// the real ones.
		/// </summary>
		private void InitializeComponent()
		{
			ListViewItem listViewItem1  = new ListViewItem(new[] {LookupTables.iw(), LookupTables.iX(), LookupTables.ix(), LookupTables.iY(), LookupTables.dr(), LookupTables.iy(), LookupTables.iZ()}, -1);
			ListViewItem listViewItem2  = new ListViewItem(LookupTables.iX());
			ListViewItem listViewItem3  = new ListViewItem(LookupTables.c());

			listViewFiles                = new ListView();
			columnHeaderFileName         = new ColumnHeader();
			columnHeaderModified         = new ColumnHeader();
			columnHeaderServer              = new ColumnHeader();
			columnHeaderUser              = new ColumnHeader();
			columnHeaderStatus           = new ColumnHeader();
			columnHeaderSubject          = new ColumnHeader();
			columnHeaderBody             = new ColumnHeader();
			labelDescription             = new Label();
			textBoxSummary               = new TextBox();
			splitContainerListAndSummary = new SplitContainer();
			buttonReplace                = new Button();
			buttonSelect                 = new Button();
			buttonRefresh                = new Button();
			buttonDelete                 = new Button();
			buttonRestore                = new Button();
			buttonClose                  = new Button();
			labelStatus                  = new Label();
			((ISupportInitialize)splitContainerListAndSummary).BeginInit();
			splitContainerListAndSummary.Panel1.SuspendLayout();
			splitContainerListAndSummary.Panel2.SuspendLayout();
			splitContainerListAndSummary.SuspendLayout();
			SuspendLayout();
			listViewFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewFiles.Columns.AddRange(new [] {columnHeaderFileName, columnHeaderModified, columnHeaderServer, columnHeaderUser, columnHeaderStatus, columnHeaderSubject, columnHeaderBody});
			listViewFiles.FullRowSelect = true;
			listViewFiles.HideSelection = false;
			listViewItem1.StateImageIndex = 0;
			listViewItem2.StateImageIndex = 0;
			listViewItem3.StateImageIndex = 0;
			listViewFiles.Items.AddRange(new [] {listViewItem1, listViewItem2, listViewItem3});
			listViewFiles.Location = new Point(0, 0);
			listViewFiles.MultiSelect = false;
			listViewFiles.Name = LookupTables.iz();
			listViewFiles.Size = new Size(910, 278);
			listViewFiles.TabIndex = 0;
			listViewFiles.UseCompatibleStateImageBehavior = false;
			listViewFiles.View = View.Details;
			listViewFiles.ItemSelectionChanged += OnItemSelectionChanged;
			columnHeaderFileName.Text = LookupTables.Ip();
			columnHeaderFileName.Width = 47;
			columnHeaderModified.Text = LookupTables.JA();
			columnHeaderModified.Width = 98;
			columnHeaderServer.Text = LookupTables.Ja();
			columnHeaderServer.Width = 95;
			columnHeaderUser.Text = LookupTables.JB();
			columnHeaderUser.Width = 95;
			columnHeaderStatus.Text = LookupTables.BG();
			columnHeaderStatus.Width = 40;
			columnHeaderSubject.Text = LookupTables.Jb();
			columnHeaderSubject.Width = 133;
			columnHeaderBody.Text = LookupTables.JC();
			columnHeaderBody.Width = 204;
			labelDescription.AutoSize = true;
			labelDescription.Location = new Point(12, 9);
			labelDescription.Name = LookupTables.gD();
			labelDescription.Size = new Size(356, 13);
			labelDescription.TabIndex = 1;
			labelDescription.Text = LookupTables.Jc();
			textBoxSummary.BackColor = SystemColors.Window;
			textBoxSummary.Dock = DockStyle.Fill;
			textBoxSummary.Location = new Point(0, 0);
			textBoxSummary.Multiline = true;
			textBoxSummary.Name = LookupTables.fZ();
			textBoxSummary.ReadOnly = true;
			textBoxSummary.ScrollBars = ScrollBars.Both;
			textBoxSummary.Size = new Size(1014, 222);
			textBoxSummary.TabIndex = 2;
			splitContainerListAndSummary.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			splitContainerListAndSummary.Location = new Point(15, 25);
			splitContainerListAndSummary.Name = LookupTables.JD();
			splitContainerListAndSummary.Orientation = Orientation.Horizontal;
			splitContainerListAndSummary.Panel1.Controls.Add(buttonReplace);
			splitContainerListAndSummary.Panel1.Controls.Add(buttonSelect);
			splitContainerListAndSummary.Panel1.Controls.Add(buttonRefresh);
			splitContainerListAndSummary.Panel1.Controls.Add(buttonDelete);
			splitContainerListAndSummary.Panel1.Controls.Add(buttonRestore);
			splitContainerListAndSummary.Panel1.Controls.Add(listViewFiles);
			splitContainerListAndSummary.Panel1MinSize = 142;
			splitContainerListAndSummary.Panel2.Controls.Add(textBoxSummary);
			splitContainerListAndSummary.Panel2MinSize = 40;
			splitContainerListAndSummary.Size = new Size(1014, 506);
			splitContainerListAndSummary.SplitterDistance = 280;
			splitContainerListAndSummary.TabIndex = 3;
			buttonReplace.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonReplace.Enabled = false;
			buttonReplace.Location = new Point(916, 117);
			buttonReplace.Name = LookupTables.Jd();
			buttonReplace.Size = new Size(98, 38);
			buttonReplace.TabIndex = 5;
			buttonReplace.Text = LookupTables.JE();
			buttonReplace.UseVisualStyleBackColor = true;
			buttonReplace.Click += OnReplaceClick;
			buttonSelect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonSelect.Location = new Point(916, 73);
			buttonSelect.Name = LookupTables.Je();
			buttonSelect.Size = new Size(98, 38);
			buttonSelect.TabIndex = 4;
			buttonSelect.Text = LookupTables.JF();
			buttonSelect.UseVisualStyleBackColor = true;
			buttonSelect.Click += OnSelectClick;
			buttonRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonRefresh.Location = new Point(916, 0);
			buttonRefresh.Name = LookupTables.Jf();
			buttonRefresh.Size = new Size(98, 23);
			buttonRefresh.TabIndex = 3;
			buttonRefresh.Text = LookupTables.JG();
			buttonRefresh.UseVisualStyleBackColor = true;
			buttonRefresh.Click += OnRefreshClick;
			buttonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonDelete.Location = new Point(916, 255);
			buttonDelete.Name = LookupTables.Jg();
			buttonDelete.Size = new Size(98, 23);
			buttonDelete.TabIndex = 2;
			buttonDelete.Text = LookupTables.JH();
			buttonDelete.UseVisualStyleBackColor = true;
			buttonDelete.Click += OnDeleteClick;
			buttonRestore.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonRestore.Location = new Point(916, 29);
			buttonRestore.Name = LookupTables.Jh();
			buttonRestore.Size = new Size(98, 38);
			buttonRestore.TabIndex = 1;
			buttonRestore.Text = LookupTables.JI();
			buttonRestore.UseVisualStyleBackColor = true;
			buttonRestore.Click += OnRestoreClick;
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.Location = new Point(954, 537);
			buttonClose.Name = LookupTables.fz();
			buttonClose.Size = new Size(75, 23);
			buttonClose.TabIndex = 4;
			buttonClose.Text = LookupTables.GA();
			buttonClose.UseVisualStyleBackColor = true;
			buttonClose.Click += OnCloseClick;
			labelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			labelStatus.Location = new Point(608, 9);
			labelStatus.Name = LookupTables.Ji();
			labelStatus.Size = new Size(421, 13);
			labelStatus.TabIndex = 5;
			labelStatus.TextAlign = ContentAlignment.TopRight;
			AcceptButton = buttonClose;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonClose;
			ClientSize = new Size(1041, 572);
			Controls.Add(labelStatus);
			Controls.Add(buttonClose);
			Controls.Add(splitContainerListAndSummary);
			Controls.Add(labelDescription);
			MinimumSize = new Size(447, 438);
			Name = LookupTables.JJ();
			Text = LookupTables.Jj();
			Load += OnFormLoad;
			splitContainerListAndSummary.Panel1.ResumeLayout(false);
			splitContainerListAndSummary.Panel2.ResumeLayout(false);
			splitContainerListAndSummary.Panel2.PerformLayout();
			((ISupportInitialize)splitContainerListAndSummary).EndInit();
			splitContainerListAndSummary.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		private Task RunRefresh()
		{
			return RefreshAsync();
		}

		private void ClearItems()
		{
			SetControlsEnabled(false);

			listViewFiles.Items.Clear();
		}

		private List<ListViewItem> CollectItems()
		{
			List<ListViewItem> items = new List<ListViewItem>();

			try
			{
				var backups         = LicenseChecker.GetStoredFiles();
				var backupCount     = backups.Count();
				var backupProcessed = 0;

				foreach (AccountFile backup in backups)
				{
					string subject        = backup.GetSubject();
					string body = backup.GetBody();
					string status    = backup.GetStatus();
					// Rows are built on a pool thread and carry their AccountFile in Tag for the
					// selection, restore and delete handlers.
					var    item = new ListViewItem(new[] {backup.GetFileName(), backup.GetModifiedStamp(), backup.GetServer(), backup.GetUser(), status, subject, body}) {Tag = backup};

					items.Add(item);
					backupProcessed++;

					// Every posted update reads the one shared counter when it runs, so with 3
					// files an early update may already show 3 of 3.
					BeginInvoke(new Action(() =>  { labelStatus.Text = string.Format(LookupTables.Lg(), backupProcessed, backupCount); }));
				}
			}
			catch (Exception ex)
			{
				// The rows read so far are shown, and the error says that the list is not complete.
				BeginInvoke(new Action(() => MessageBox.Show(ex.Message, LookupTables.EM(), MessageBoxButtons.OK, MessageBoxIcon.Hand)));
			}

			return items;
		}

		#endregion
	}
}
