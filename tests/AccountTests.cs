/*
 * Exercises MailAccount on its own: the seen list of message ids with their first-seen times and
 * expiry, the rule for which recipients an account accepts, and saving recipients through a
 * SettingsStore file. Each account is built after TestHome.Use, and the server together with the
 * user names its seen-list file, so tests that use different users do not share a list.
 */
using System;
using System.Linq;
using System.IO;
using App.MailRules;
using Xunit;

namespace App.Tests
{
    public class AccountTests
    {
        private static MailAccount Account(string user)
        {
            TestHome.Use();
            MailAccount account = new MailAccount();
            account.SetServer("pop.seen.test");
            account.SetUser(user);
            return account;
        }

        [Fact]
        public void SeenListKeepsFirstSightAndAgesOut()
        {
            MailAccount account = Account("age");
            account.SetKeepOnServer(false);
            account.SetDeleteAfterDays(14);

            // The first sighting of an id returns true and records it; a repeat returns false.
            Assert.True(account.MarkIfNew("a"));
            Assert.False(account.MarkIfNew("a"));
            Assert.True(account.MarkIfNew("b"));
            // With keep-on-server off and a 14-day limit, a just-seen id is not expired, and an
            // unknown id is not expired either.
            Assert.False(account.IsSeenExpired("a"));
            Assert.False(account.IsSeenExpired("unknown"));
            // Turning keep-on-server on makes the same fresh id count as expired, so the setting
            // changes the answer without any time passing.
            account.SetKeepOnServer(true);
            Assert.True(account.IsSeenExpired("a"));

            // Only the listed ids are kept: "a" is dropped, one record remains, and "a" is treated
            // as new again.
            account.RemoveMissingKeys(new[] { "b" });
            Assert.Equal(1, account.GetRecordCount());
            Assert.True(account.MarkIfNew("a"));
        }

        [Fact]
        public void StoredSeenTimeRoundTrips()
        {
            MailAccount account = Account("time");
            Directory.CreateDirectory(AppData.GetSeenFolder());
            // The line holds an id that contains a space, followed by a time; the test expects
            // "old one" read back whole, so an id may contain spaces and still keep its time.
            File.WriteAllText(Path.Combine(AppData.GetSeenFolder(), MailAccount.SanitizeFileName("pop.seen.test-time")), "old one 2000-01-02T03:04:05\n");
            account.SetKeepOnServer(false);
            account.SetDeleteAfterDays(14);
            // Rewrites the list with the old entry's time, then a fresh load reads both back.
            Assert.True(account.MarkIfNew("new"));

            MailAccount reloaded = Account("time");
            reloaded.SetKeepOnServer(false);
            reloaded.SetDeleteAfterDays(14);
            // Both the hand-written entry and the new one survive the rewrite and reload, and the
            // old entry's time is far beyond the 14-day limit.
            Assert.Equal(2, reloaded.GetRecordCount());
            Assert.True(reloaded.IsSeenExpired("old one"));
            Assert.False(reloaded.IsSeenExpired("new"));
            // A limit of 0 days turns age expiry off: the same old entry is no longer expired.
            reloaded.SetDeleteAfterDays(0);
            Assert.False(reloaded.IsSeenExpired("old one"));
        }

        [Fact]
        public void AllowsRecipientTakesListedAddressOrItsDomain()
        {
            MailAccount account = new MailAccount();
            account.SetForwardToAll(true);
            account.GetAcceptedRecipients().Add("a@x.test");
            account.GetAcceptedRecipients().Add("@y.test");

            Assert.True(account.AllowsRecipient("a@x.test"));
            Assert.True(account.AllowsRecipient("b@y.test"));
            Assert.False(account.AllowsRecipient("b@x.test"));
            // An address with two '@' signs is refused even though it ends in a listed domain.
            Assert.False(account.AllowsRecipient("b@c@y.test"));
            // "For all recipients" takes every address.
            account.SetAcceptAllRecipients(true);
            Assert.True(account.AllowsRecipient("b@x.test"));
        }

        [Fact]
        public void RecipientsRoundTripThroughSaveToLoadFrom()
        {
            string file = Path.Combine(TestHome.Use(), "recipients.txt");
            MailAccount account = Account("user");
            account.SetPassword("p");
            account.SetTargetMailbox("box@x.test");
            account.GetAcceptedRecipients().Add("a@x.test");
            account.GetAcceptedRecipients().Add("@y.test");
            account.SaveTo(new SettingsStore(file));

            MailAccount loaded = MailAccount.LoadFrom(new SettingsStore(file));

            // The test does not rely on the loaded order, so both sides are compared sorted.
            Assert.Equal(new[] { "@y.test", "a@x.test" }, loaded.GetAcceptedRecipients().ToArray().OrderBy(s => s));
        }
    }
}
