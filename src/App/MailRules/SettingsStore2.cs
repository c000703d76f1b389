using System.Collections.Generic;
using System.IO;
using App.Dialogs;
using Lookup;
using Pop3Connector;

namespace App.MailRules
{
    /// <summary>
    /// The stored settings: the global store (with the SMTP settings) and one store per account.
    /// </summary>
    internal static class SettingsStore2
    {
        public static SettingsStore A()
        {
            return new SettingsStore(Path.Combine(AppData.GetFolder(), "settings.txt"));
        }

        private static string GetAccountPath(int index)
        {
            return Path.Combine(AppData.GetFolder(), "accounts", index + ".txt");
        }

        /// <summary>
        /// Accounts that LoadFrom finds invalid are left out.
        /// </summary>
        public static List<MailAccount> GetAccounts()
        {
            List<MailAccount> accounts = new List<MailAccount>();

            for (int i = 0; File.Exists(GetAccountPath(i)); i++)
            {
                MailAccount account = MailAccount.LoadFrom(new SettingsStore(GetAccountPath(i)));
                if (account != null)
                    accounts.Add(account);
            }

            return accounts;
        }

        /// <summary>
        /// Stores the list in its order; stored accounts past its end are deleted.
        /// </summary>
        public static void A(List<MailAccount> accounts)
        {
            int i = 0;

            for (; i < accounts.Count; i++)
                accounts[i].SaveTo(new SettingsStore(GetAccountPath(i)));

            for (; File.Exists(GetAccountPath(i)); i++)
                File.Delete(GetAccountPath(i));
        }

        public static ConnectionSettings B()
        {
            SettingsStore store = A();
            ConnectionSettings settings = default(ConnectionSettings);
            settings.SetServer(store.a("SmtpServer", string.Empty));
            settings.SetPort(store.a("SmtpPort", (uint) Dialogs.AppSettings.EE));
            settings.SetSecurity((ServerSettingsSecurity) store.a("SmtpSecurity", 0));
            settings.SetUserName(store.a("SmtpUserName", string.Empty));
            settings.SetPassword(StringCipher.Decrypt(store.a("SmtpPassword", string.Empty), LookupTables.Eq(), LookupTables.ER()));
            // The timeout box of AccountForm takes 1 to 1500 seconds and shows 15 at first.
            settings.SetTimeout(store.a("SmtpTimeout", 15u));
            settings.SetKeepCopies(store.a("SmtpKeepCopies", false));
            return settings;
        }

        public static void A(ConnectionSettings settings)
        {
            SettingsStore store = A();
            store.A("SmtpServer", settings.GetServer() ?? "");
            store.A("SmtpPort", settings.GetPort());
            store.A("SmtpSecurity", (int) settings.GetSecurity());
            store.A("SmtpUserName", settings.GetUserName() ?? "");
            store.A("SmtpPassword", StringCipher.Encrypt(settings.GetPassword() ?? "", LookupTables.Eq(), LookupTables.ER()));
            store.A("SmtpTimeout", settings.GetTimeout());
            store.A("SmtpKeepCopies", settings.GetKeepCopies());
        }

        /// <summary>
        /// Debug level: above 0 it is the size of the log kept in memory and turns on detailed
        /// remote errors.
        /// </summary>
        public static uint C()
        {
            return A().a("DebugLevel", 0u);
        }
    }
}
