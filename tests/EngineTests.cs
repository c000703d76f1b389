/*
 * Runs full mail checks end to end. Pop3 and Smtp build scripted peers, Account and Save write the
 * account and SMTP settings that the engine reads, Check runs one check on a fresh LicenseChecker
 * and waits for it, and Deliveries turns the SMTP peer's log into a recipient list per message.
 * Because each Check uses a new engine, anything carried from one check to the next, such as which
 * ids were already fetched, must come from saved files. Most tests add a fresh Guid to the user
 * name so seen lists from other runs do not apply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using App.Dialogs;
using App.MailRules;
using Lookup;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The mail-check engine against scripted POP3 and SMTP peers on 127.0.0.1.
    /// </summary>
    public class EngineTests
    {
        internal const string Target = "target@example.org";

        internal static string Mail(string subject, string to, string cc = null)
        {
            // Builds a CRLF message whose body reads "Body of " plus the subject; the Cc line is
            // added only when cc is given.
            return "From: sender@example.org\r\nTo: " + to + (cc == null ? "" : "\r\nCc: " + cc) + "\r\nSubject: " + subject + "\r\n\r\nBody of " + subject + "\r\n";
        }

        /// <summary>
        /// A POP3 peer serving the messages with the ids m1, m2, ...
        /// </summary>
        internal static ScriptedPeer Pop3(params string[] messages)
        {
            // Builds a multi-line reply with one numbered line per message and a closing "."; for
            // two messages, UIDL gives "+OK\r\n1 m1\r\n2 m2\r\n.".
            Func<Func<int, string>, string> list = f => "+OK\r\n" + string.Concat(messages.Select((m, i) => (i + 1) + " " + f(i) + "\r\n")) + ".";
            return new ScriptedPeer("+OK ready", line =>
            {
                string[] words = line.Split(' ');
                // Commands are matched on their first word, case-insensitively, and unknown ones
                // get -ERR. DELE and RSET are only acknowledged, so the message list never shrinks
                // between logins.
                switch (words[0].ToUpper())
                {
                    case "USER": case "PASS": case "DELE": case "QUIT": case "NOOP": case "RSET": return "+OK";
                    case "STAT": return "+OK " + messages.Length + " " + messages.Sum(m => m.Length);
                    case "CAPA": return "+OK\r\nUSER\r\nUIDL\r\n.";
                    case "UIDL": return list(i => "m" + (i + 1));
                    case "LIST": return list(i => messages[i].Length.ToString());
                    // RETR counts from 1, so "RETR 2" sends messages[1]; each test message ends in
                    // CRLF, which puts the closing "." on its own line.
                    case "RETR": return "+OK\r\n" + messages[int.Parse(words[1]) - 1] + ".";
                    default: return "-ERR";
                }
            });
        }

        /// <summary>
        /// An SMTP peer that accepts everything, or refuses every recipient; each line is first
        /// handed to onLine, when given.
        /// </summary>
        internal static ScriptedPeer Smtp(bool refuse = false, Action<string> onLine = null)
        {
            // Captured by the lambda and kept across calls, this flag marks that the peer is
            // inside a DATA block.
            bool data = false;
            return new ScriptedPeer("220 ready", line =>
            {
                onLine?.Invoke(line);
                // Inside DATA every line returns null until the lone ".", which ends the block
                // with 250.
                if (data)
                {
                    data = line != ".";
                    return data ? null : "250 queued";
                }
                // Splitting on space and ':' turns "MAIL FROM:<x>" into MAIL and "RCPT TO:<x>"
                // into RCPT.
                string verb = line.Split(' ', ':')[0].ToUpper();
                data = verb == "DATA";
                // With refuse set, only RCPT gets 550; MAIL and DATA are still accepted.
                return data ? "354 go on" : verb == "QUIT" ? "221 bye" : verb == "RCPT" && refuse ? "550 refused" : "250 OK";
            });
        }

        /// <summary>
        /// Defaults are: active, all recipients accepted, mail kept on the server, a 14-day limit
        /// and delivery to Target. Tests change what they need afterwards.
        /// </summary>
        internal static MailAccount Account(string user, int port, bool deactivated = false)
        {
            MailAccount account = new MailAccount();
            account.SetDeactivated(deactivated);
            account.SetServer("127.0.0.1");
            account.SetPort((uint)port);
            account.SetUser(user);
            account.SetPassword("secret");
            account.SetTargetMailbox(Target);
            account.SetAcceptAllRecipients(true);
            account.SetKeepOnServer(true);
            account.SetDeleteAfterDays(14);
            return account;
        }

        /// <summary>
        /// Saves the SMTP settings and the accounts, and empties the stored folder.
        /// </summary>
        internal static void Save(int smtpPort, params MailAccount[] accounts)
        {
            TestHome.Use();
            // A struct, so it is filled locally starting from default and handed over by value;
            // the timeout here is 10 seconds.
            ConnectionSettings settings = default(ConnectionSettings);
            settings.SetServer("127.0.0.1");
            settings.SetPort((uint)smtpPort);
            settings.SetSecurity(Pop3Connector.ServerSettingsSecurity.No_security);
            settings.SetUserName("");
            settings.SetPassword("");
            settings.SetTimeout(10);
            SettingsStore2.SetSmtpSettings(settings);
            SettingsStore2.SetAccounts(accounts.ToList());
            // Clearing the stored files keeps files left by earlier tests out of this test's
            // counts.
            foreach (string file in Directory.GetFiles(AppData.GetStoredFolder()))
            {
                File.Delete(file);
            }
        }

        private static LicenseChecker Check()
        {
            // The check is expected to be running as soon as RequestCheck returns. The loop then
            // polls every 100 ms for at most 300 rounds, about 30 seconds, and the final assert
            // fails a check that never ends.
            LicenseChecker engine = new LicenseChecker();
            engine.RequestCheck(null);
            Assert.True(engine.IsCheckRunning());
            for (int i = 0; i < 300 && engine.IsCheckRunning(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(engine.IsCheckRunning());
            return engine;
        }

        /// <summary>
        /// The RCPT addresses of each delivered message (lines from MAIL to DATA).
        /// </summary>
        internal static List<List<string>> Deliveries(ScriptedPeer smtp)
        {
            List<List<string>> result = new List<List<string>>();
            foreach (string line in smtp.Received())
            {
                if (line.StartsWith("MAIL", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(new List<string>());
                }
                else if (line.StartsWith("RCPT", StringComparison.OrdinalIgnoreCase))
                {
                    result.Last().Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                }
            }
            return result;
        }

        [Fact]
        public void FetchedMessageIsDeliveredOnceAcrossRestarts()
        {
            using (ScriptedPeer pop = Pop3(Mail("first", "someone@example.org")))
            using (ScriptedPeer smtp = Smtp())
            {
                Save(smtp.Port, Account("once-" + Guid.NewGuid().ToString("N"), pop.Port));

                // The second check, on a new engine, finds m1 in the saved seen list and processes
                // nothing.
                Assert.Equal(1u, Check().GetProcessedCount());
                Assert.Equal(0u, Check().GetProcessedCount());

                Assert.Single(Deliveries(smtp));
                Assert.Equal(new[] { Target }, Deliveries(smtp)[0]);
                Assert.Contains("Subject: first", smtp.Received());
                // Both checks log in, but only the first retrieves the message, and nothing is
                // left stored.
                Assert.Equal(2, pop.Received().Count(l => l.StartsWith("USER")));
                Assert.Single(pop.Received(), l => l.StartsWith("RETR"));
                Assert.Empty(LicenseChecker.GetStoredFiles());
            }
        }

        [Fact]
        public void RefusedDeliveryIsStoredWithServerAndUser()
        {
            string user = "refused-" + Guid.NewGuid().ToString("N");
            using (ScriptedPeer pop = Pop3(Mail("kept", "someone@example.org")))
            using (ScriptedPeer smtp = Smtp(true))
            {
                Save(smtp.Port, Account(user, pop.Port));

                // Every recipient is refused, so the count stays at 0 and the message is kept as a
                // stored file instead.
                Assert.Equal(0u, Check().GetProcessedCount());

                AccountFile file = Assert.Single(LicenseChecker.GetStoredFiles());
                // The stored file begins with an Ek line for the server and an EL line for the
                // user, and FindMatchingAccount maps the file back to that user's account.
                Assert.StartsWith("Ek: 127.0.0.1" + Environment.NewLine + "EL: " + user + Environment.NewLine, file.GetContentText());
                Assert.Equal(user, file.FindMatchingAccount().GetUser());
                Assert.Equal("kept", file.GetSubject().Trim());
            }
        }

        [Fact]
        public void CheckRequestedOverIpcReportsCountAndProgress()
        {
            List<uint> progress = new List<uint>();
            using (ScriptedPeer pop = Pop3(Mail("one", "someone@example.org"), Mail("two", "someone@example.org")))
            using (ScriptedPeer smtp = Smtp(false, l => { if (l.StartsWith("MAIL")) progress.Add(RemoteLogClient.GetProgress()); }))
            {
                Save(smtp.Port, Account("ipc-" + Guid.NewGuid().ToString("N"), pop.Port));
                // The engine is registered with Logger first, and Connect must succeed before the
                // check is requested through the client.
                Logger.SetEngine(new LicenseChecker());
                Assert.True(RemoteLogClient.Connect());

                // The debug level also sets how many log entries are kept, here fewer than 100.
                SettingsStore2.GetGlobalStore().Set("DebugLevel", 1u);
                try
                {
                    RemoteLogClient.RequestCheck();
                    // Waits up to about 30 seconds for the remote side to report that the check is
                    // no longer running.
                    for (int i = 0; i < 300 && RemoteLogClient.IsCheckRunning() != false; i++)
                    {
                        Thread.Sleep(100);
                    }
                }
                finally
                {
                    // Resetting in finally means a failed wait does not leave level 1 set for
                    // later tests.
                    SettingsStore2.GetGlobalStore().Set("DebugLevel", 0u);
                }

                Assert.Equal(2u, RemoteLogClient.GetProcessedCount());
                Assert.Equal(new uint[] { 0, 50, 100 }, progress.Concat(new[] { RemoteLogClient.GetProgress() }));
            }
        }

        [Fact]
        public void UndeliveredMessagesAreStoredBeforeTheyAreDeleted()
        {
            // This message has a header line with no field name; the test expects it stored with a
            // different status from the parseable one.
            string broken = "From: sender@example.org\r\n: no name\r\n\r\nBody\r\n";
            using (ScriptedPeer pop = Pop3(broken, Mail("unsent", "someone@example.org")))
            using (ScriptedPeer smtp = Smtp())
            {
                MailAccount account = Account("raw-" + Guid.NewGuid().ToString("N"), pop.Port);
                account.SetKeepOnServer(false);
                account.SetDeleteAfterDays(0);
                Save(smtp.Port, account);
                // A port value that is not a number; the SMTP peer then receives nothing, so
                // neither message is delivered.
                SettingsStore2.GetGlobalStore().Set("SmtpPort", "25x");

                Check();

                List<AccountFile> files = LicenseChecker.GetStoredFiles().ToList();
                Assert.Equal(2, files.Count);
                // The unparseable message gets the status from LookupTables.N(), and its raw text
                // follows the EL line unchanged.
                AccountFile raw = Assert.Single(files, f => f.GetStatus() == LookupTables.N());
                Assert.EndsWith("EL: " + account.GetUser() + Environment.NewLine + broken, raw.GetContentText());
                Assert.Contains(files, f => f.GetSubject().Trim() == "unsent");
                // Both messages are deleted from the server, because keep-on-server is off with a
                // 0-day limit, even though neither was delivered.
                Assert.Equal(2, pop.Received().Count(l => l.StartsWith("DELE")));
                Assert.Empty(smtp.Received());
            }
        }

        [Fact]
        public void AccountRulesDecideWhatIsCheckedAndDeleted()
        {
            string run = Guid.NewGuid().ToString("N");
            using (ScriptedPeer pop = Pop3(Mail("old", "someone@example.org"), Mail("new", "someone@example.org")))
            using (ScriptedPeer smtp = Smtp())
            {
                MailAccount deactivated = Account("off-" + run, pop.Port, true);
                MailAccount atOnce = Account("now-" + run, pop.Port);
                atOnce.SetKeepOnServer(false);
                atOnce.SetDeleteAfterDays(0);
                MailAccount afterDays = Account("days-" + run, pop.Port);
                afterDays.SetKeepOnServer(false);
                afterDays.SetDeleteAfterDays(2);
                MailAccount never = Account("never-" + run, pop.Port);
                never.SetDeleteAfterDays(2);
                Save(smtp.Port, deactivated, atOnce, afterDays, never);
                Directory.CreateDirectory(AppData.GetSeenFolder());
                // Each active account's seen-list file name joins the server, LookupTables.N() and
                // the user.
                foreach (MailAccount account in new[] { atOnce, afterDays, never })
                {
                    // m1 was fetched three days ago.
                    File.WriteAllText(Path.Combine(AppData.GetSeenFolder(), MailAccount.SanitizeFileName("127.0.0.1" + LookupTables.N() + account.GetUser())),
                        "m1 " + DateTime.Now.AddDays(-3).ToString(LookupTables.Eu(), CultureInfo.InvariantCulture) + "\n");
                }

                Check();

                // Each DELE is credited to the most recent USER and the message numbers are
                // joined, so "DELE 1" then "DELE 2" gives "12".
                Dictionary<string, string> deleted = new Dictionary<string, string>();
                string current = null;
                foreach (string line in pop.Received())
                {
                    if (line.StartsWith("USER "))
                    {
                        current = line.Substring(5);
                        deleted[current] = "";
                    }
                    else if (line.StartsWith("DELE "))
                    {
                        deleted[current] += line.Substring(5);
                    }
                }
                // The deactivated account never logs in, delete-at-once removes both messages, the
                // 2-day limit removes only the 3-day-old m1, and keep-on-server removes none.
                Assert.False(deleted.ContainsKey(deactivated.GetUser()));
                Assert.Equal("12", deleted[atOnce.GetUser()]);
                Assert.Equal("1", deleted[afterDays.GetUser()]);
                Assert.Equal("", deleted[never.GetUser()]);
                // Each of the three active accounts delivers only the new message, because m1 was
                // already in every seen list.
                Assert.Equal(3, Deliveries(smtp).Count);
                Assert.DoesNotContain("Subject: old", smtp.Received());
            }
        }

        [Fact]
        public void SendToAddressKeepsTheListedRecipients()
        {
            using (ScriptedPeer pop = Pop3(Mail("listed", "A@x.org, b@z.org", "c@y.org"), Mail("unlisted", "b@z.org")))
            using (ScriptedPeer smtp = Smtp())
            {
                MailAccount account = Account("forward-" + Guid.NewGuid().ToString("N"), pop.Port);
                account.SetForwardToAll(true);
                account.SetAcceptAllRecipients(false);
                account.GetAcceptedRecipients().Add("a@x.org");
                account.GetAcceptedRecipients().Add("@y.org");
                Save(smtp.Port, account);

                Check();

                Assert.Equal(2, Deliveries(smtp).Count);
                Assert.Equal(new[] { "A@x.org", "c@y.org" }, Deliveries(smtp)[0]);
                // No recipient of the second message is listed, so it goes to the target mailbox
                // instead.
                Assert.Equal(new[] { Target }, Deliveries(smtp)[1]);
            }
        }
    }
}
