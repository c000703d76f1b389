/*
 * Drives the stored-messages window, App.Views.MainForm, directly. StoreFile writes stored files
 * with Ek and EL lines in front, Open shows the form with a timer and pumps messages until the
 * list is loaded, and Get and Click reach the form's private fields and handlers by reflection.
 * The boxes and pick fields are shared with OnTick: a test sets pick before an action that opens
 * the account picker, then checks that boxes holds only "picked" or nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Dialogs;
using App.MailRules;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The stored-messages window through its own handlers. A timer answers the account picker with
    /// the wanted user and closes any other box (recorded, so a test fails instead of blocking).
    /// </summary>
    public class MainFormTests
    {
        private readonly List<string> boxes = new List<string>();
        private string pick;

        private static string StoreFile(string user, string subject)
        {
            // Names the file after the subject plus .eml; the Ek and EL lines give the server and
            // user ahead of the message text.
            string path = Path.Combine(AppData.GetStoredFolder(), subject + ".eml");
            File.WriteAllText(path, "Ek: 127.0.0.1" + Environment.NewLine + "EL: " + user + Environment.NewLine + EngineTests.Mail(subject, "x@example.org"));
            return path;
        }

        private static T Get<T>(object form, string name)
        {
            // Reads a private instance field by name; if the field is renamed, GetField returns
            // null and this call throws.
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Click(object form, string handler)
        {
            // Calls a private handler the way a click would, with a null sender and
            // EventArgs.Empty.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Copied to a list first, because closing a form changes Application.OpenForms during
            // the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Answers the picker once per pick: the wanted row is selected by its MailAccount
                // tag, pick is cleared, and the accept button is clicked.
                if (form is SelectionDialog && form.Visible && pick != null)
                {
                    ListView list = form.Controls.OfType<ListView>().Single();
                    list.Items.Cast<ListViewItem>().Single(i => ((MailAccount)i.Tag).GetUser() == pick).Selected = true;
                    pick = null;
                    boxes.Add("picked");
                    ((Button)form.AcceptButton).PerformClick();
                }
                else if (!(form is App.Views.MainForm) && form.Visible)
                {
                    // Any other visible box except the main window is recorded by its title and
                    // closed, so an unexpected box makes the boxes check fail instead of hanging
                    // the test.
                    boxes.Add(form.Text);
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Opens the window on the stored files and waits for its list.
        /// </summary>
        private App.Views.MainForm Open(int count)
        {
            App.Views.MainForm form = new App.Views.MainForm();
            // A Windows Forms timer ticks on the UI thread, so OnTick runs only while messages are
            // pumped, either by DoEvents here or by a modal dialog's own loop.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += OnTick;
            timer.Start();
            // Disposing the timer with the form keeps it alive exactly as long as the form.
            form.Disposed += (sender, e) => timer.Dispose();
            form.Show();
            ListView list = Get<ListView>(form, "listViewFiles");
            DateTime end = DateTime.Now.AddSeconds(20);
            // Pumps messages until the list is enabled, has count rows and every row carries an
            // AccountFile tag, or until 20 seconds pass; the assert after the loop turns a timeout
            // into a failure.
            while (!(list.Enabled && list.Items.Count == count && list.Items.Cast<ListViewItem>().All(i => i.Tag is AccountFile)) && DateTime.Now < end)
            {
                Application.DoEvents();
            }
            Assert.Equal(count, list.Items.Count);
            return form;
        }

        private static void Select(App.Views.MainForm form, int index)
        {
            Get<ListView>(form, "listViewFiles").Items[index].Selected = true;
        }

        [Fact]
        public void RestoreRedeliversToTheMatchingAccountAndRemovesTheFile()
        {
            using (ScriptedPeer smtp = EngineTests.Smtp())
            {
                EngineTests.Save(smtp.Port, EngineTests.Account("restore", 110));
                string path = StoreFile("restore", "restored");
                using (App.Views.MainForm form = Open(1))
                {
                    ListViewItem row = Get<ListView>(form, "listViewFiles").Items[0];
                    // Columns 2, 3 and 5 show the server, user and subject read from the stored
                    // file.
                    Assert.Equal(new[] { "127.0.0.1", "restore", "restored" }, new[] { row.SubItems[2].Text, row.SubItems[3].Text, row.SubItems[5].Text.Trim() });
                    Select(form, 0);

                    Click(form, "OnRestoreClick");

                    // No box appeared, because the file's server and user matched a saved account.
                    Assert.Empty(boxes);
                    Assert.False(File.Exists(path));
                    Assert.Empty(Get<ListView>(form, "listViewFiles").Items);
                    Assert.Equal(new[] { EngineTests.Target }, Assert.Single(EngineTests.Deliveries(smtp)));
                    Assert.Contains("Subject: restored", smtp.Received());
                    // The Ek and EL lines are removed before sending, so only the message itself
                    // is delivered.
                    Assert.DoesNotContain(smtp.Received(), l => l.StartsWith("Ek:") || l.StartsWith("EL:"));
                }
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedFileAndRow()
        {
            // Saves only the SMTP settings with no accounts, and clears the stored folder.
            EngineTests.Save(1);
            string path = StoreFile("nobody", "deleted");
            using (App.Views.MainForm form = Open(1))
            {
                // With no row selected, delete leaves the file in place.
                Click(form, "OnDeleteClick");
                Assert.True(File.Exists(path));

                Select(form, 0);
                Click(form, "OnDeleteClick");

                Assert.Empty(boxes);
                Assert.False(File.Exists(path));
                Assert.Empty(Get<ListView>(form, "listViewFiles").Items);
            }
        }

        [Fact]
        public void AccountButtonRestoresTheNextFileToThePickedAccount()
        {
            using (ScriptedPeer smtp = EngineTests.Smtp())
            {
                MailAccount other = EngineTests.Account("other", 110);
                other.SetTargetMailbox("other@example.org");
                EngineTests.Save(smtp.Port, EngineTests.Account("first", 110), other);
                StoreFile("first", "one");
                StoreFile("first", "two");
                using (App.Views.MainForm form = Open(2))
                {
                    // Set before the click, so the timer answers the picker that OnSelectClick
                    // opens with this user.
                    pick = "other";
                    Select(form, 0);
                    Click(form, "OnSelectClick");
                    // Choosing an account is what enables buttonReplace.
                    Assert.True(Get<Button>(form, "buttonReplace").Enabled);

                    Select(form, 0);
                    Click(form, "OnReplaceClick");

                    // Only the picker appeared, and only once, yet both files were removed and
                    // both were delivered to the picked account's mailbox rather than to first's.
                    Assert.Equal(new[] { "picked" }, boxes);
                    Assert.Empty(Get<ListView>(form, "listViewFiles").Items);
                    Assert.Empty(Directory.GetFiles(AppData.GetStoredFolder()));
                    Assert.Equal(new[] { "other@example.org", "other@example.org" }, EngineTests.Deliveries(smtp).SelectMany(d => d));
                }
            }
        }
    }
}
