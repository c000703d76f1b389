/*
 * Tests the stored settings. Accounts and SMTP connection settings are saved and read back through
 * RemoteLogClient, and the data folder is searched for plain-text passwords. Other cases check
 * that saving fails promptly when the IPC port is wrong, that accounts without a user or password
 * are dropped on load, and that two forms show or return stored values. StartService and Account
 * are shared helpers, and RegistrationTests also calls StartService.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Dialogs;
using App.MailRules;
using Lookup;
using Pop3Connector;
using Xunit;

namespace App.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Points the data folders at the test run's folder and starts the IPC server (Logger's static
        /// constructor) on a port of this run, with an idle engine behind it.
        /// </summary>
        internal static void StartService()
        {
            TestHome.Use();
            // Only sets an engine when none is there, so a test that runs after another keeps the
            // existing one.
            if (Logger.Engine() == null)
                Logger.SetEngine(new LicenseChecker());
            Assert.True(Logger.IsServerRunning());
            // Connect must succeed first; in the check below, a null IsCheckRunning reply counts
            // as running, so an unreachable service also fails there.
            Assert.True(RemoteLogClient.Connect());
            // SaveAccounts and SaveSmtpSettings wait for the engine to be idle; fail here rather than wait forever.
            Assert.False(RemoteLogClient.IsCheckRunning() ?? true);
        }

        /// <summary>
        /// Every account gets the same target mailbox, so only the server, user and password vary
        /// between tests.
        /// </summary>
        internal static MailAccount Account(string server, string user, string password)
        {
            MailAccount account = new MailAccount();
            account.SetServer(server);
            account.SetUser(user);
            account.SetPassword(password);
            account.SetTargetMailbox("box@example.org");
            return account;
        }

        [Fact]
        public void SavedSettingsAreReadBackThroughIpc()
        {
            StartService();

            Assert.True(RemoteLogClient.SaveAccounts(new List<MailAccount> { Account("pop.one.test", "u1", "secret-1"), Account("pop.two.test", "u2", "p2") }));
            // The second save holds one account, so the read-back checks that a save replaces the
            // stored list instead of adding to it.
            Assert.True(RemoteLogClient.SaveAccounts(new List<MailAccount> { Account("pop.one.test", "u1", "secret-1") }));
            List<MailAccount> accounts = RemoteLogClient.GetAccounts();
            Assert.Single(accounts);
            Assert.Equal("pop.one.test", accounts[0].GetServer());
            Assert.Equal("secret-1", accounts[0].GetPassword());

            // ConnectionSettings is a struct, filled through its setters on this local copy, and
            // Assert.Equal compares every value with what is read back.
            ConnectionSettings smtp = default(ConnectionSettings);
            smtp.SetServer("smtp.example.test");
            smtp.SetPort(587);
            smtp.SetSecurity(ServerSettingsSecurity.TLS);
            smtp.SetUserName("sender");
            smtp.SetPassword("secret-2");
            smtp.SetTimeout(30);
            smtp.SetKeepCopies(true);
            Assert.True(RemoteLogClient.SaveSmtpSettings(smtp));
            Assert.Equal(smtp, RemoteLogClient.GetSmtpSettings());

            // Passwords are stored encrypted only.
            foreach (string file in Directory.GetFiles(AppData.GetFolder(), "*", SearchOption.AllDirectories))
                Assert.DoesNotContain("secret-", File.ReadAllText(file));

            // With the service out of reach, saving fails instead of waiting for it forever.
            int port = IpcEndpoint.GetPort();
            // Storing port + 1 under LookupTables.ED() makes Connect fail; the finally block
            // restores the port and reconnects so that later tests still reach the service.
            SettingsStore2.GetGlobalStore().Set(LookupTables.ED(), port + 1);
            try
            {
                Assert.False(RemoteLogClient.Connect());
                // Running the save on a task lets the test bound it to ten seconds.
                Task<bool> save = Task.Run(() => RemoteLogClient.SaveAccounts(accounts));
                Assert.True(save.Wait(10000));
                Assert.False(save.Result);
            }
            finally
            {
                SettingsStore2.GetGlobalStore().Set(LookupTables.ED(), port);
                RemoteLogClient.Connect();
            }
        }

        [Fact]
        public void AccountWithoutUserOrPasswordIsDroppedOnLoad()
        {
            TestHome.Use();
            // An account with an empty user and one with an empty password are stored alongside a
            // complete one, and only the complete one is read back.
            SettingsStore2.SetAccounts(new List<MailAccount> { Account("pop.a.test", "", "p"), Account("pop.b.test", "u", "p"), Account("pop.c.test", "u", "") });

            List<MailAccount> accounts = SettingsStore2.GetAccounts();

            Assert.Single(accounts);
            Assert.Equal("pop.b.test", accounts[0].GetServer());
        }

        [Fact]
        public void EntryEditorListsStoredServersBesidePresets()
        {
            TestHome.Use();
            SettingsStore2.SetAccounts(new List<MailAccount> { Account("pop.stored.test", "u", "p") });

            using (EntryEditorForm form = new EntryEditorForm())
            {
                form.Show();
                // cbServer is private, so it is read by reflection; the expected order puts stored
                // servers before the 'Other' entry and the presets.
                ComboBox servers = (ComboBox) typeof (EntryEditorForm).GetField("cbServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

                Assert.Equal(new object[] { "pop.stored.test", "Other", "mail.t-online.de" }, new[] { servers.Items[0], servers.Items[1], servers.Items[2] });
            }
        }

        [Fact]
        public void AccountFormShowsAndReturnsConnectionSettings()
        {
            ConnectionSettings smtp = default(ConnectionSettings);
            smtp.SetServer("smtp.example.test");
            smtp.SetPort(465);
            smtp.SetSecurity(ServerSettingsSecurity.SSL);
            smtp.SetUserName("sender");
            smtp.SetPassword("pw");
            smtp.SetTimeout(40);
            smtp.SetKeepCopies(true);

            using (AccountForm form = new AccountForm())
            {
                // Values set before Show must reach the controls and come back unchanged when the
                // accept button is clicked.
                form.SetSelectedAccount(smtp);
                form.Show();
                ((Button) form.AcceptButton).PerformClick();

                Assert.Equal(smtp, form.GetSelectedAccount());
            }

            // A new account saved without a pick in the security box has no security.
            using (AccountForm form = new AccountForm())
            {
                // Only the private server box is filled, so the security box has no pick.
                form.Show();
                ((TextBox) typeof (AccountForm).GetField("textServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = "smtp.new.test";
                ((Button) form.AcceptButton).PerformClick();

                Assert.Equal(ServerSettingsSecurity.No_security, form.GetSelectedAccount().Value.GetSecurity());
            }
        }
    }
}
