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
        public static SettingsStore GetGlobalStore()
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
        public static void SetAccounts(List<MailAccount> accounts)
        {
            int i = 0;

            for (; i < accounts.Count; i++)
                accounts[i].SaveTo(new SettingsStore(GetAccountPath(i)));

            for (; File.Exists(GetAccountPath(i)); i++)
                File.Delete(GetAccountPath(i));
        }

        public static ConnectionSettings GetSmtpSettings()
        {
            SettingsStore store = GetGlobalStore();
            ConnectionSettings settings = default(ConnectionSettings);
            settings.SetServer(store.Get("SmtpServer", string.Empty));
            settings.SetPort(store.Get("SmtpPort", (uint) Dialogs.AppSettings.DefaultSmtpPort));
            settings.SetSecurity((ServerSettingsSecurity) store.Get("SmtpSecurity", 0));
            settings.SetUserName(store.Get("SmtpUserName", string.Empty));
            settings.SetPassword(StringCipher.Decrypt(store.Get("SmtpPassword", string.Empty), LookupTables.Eq(), LookupTables.ER()));
            // The timeout box of AccountForm takes 1 to 1500 seconds and shows 15 at first.
            settings.SetTimeout(store.Get("SmtpTimeout", 15u));
            settings.SetKeepCopies(store.Get("SmtpKeepCopies", false));
            return settings;
        }

        public static void SetSmtpSettings(ConnectionSettings settings)
        {
            SettingsStore store = GetGlobalStore();
            store.Set("SmtpServer", settings.GetServer() ?? "");
            store.Set("SmtpPort", settings.GetPort());
            store.Set("SmtpSecurity", (int) settings.GetSecurity());
            store.Set("SmtpUserName", settings.GetUserName() ?? "");
            store.Set("SmtpPassword", StringCipher.Encrypt(settings.GetPassword() ?? "", LookupTables.Eq(), LookupTables.ER()));
            store.Set("SmtpTimeout", settings.GetTimeout());
            store.Set("SmtpKeepCopies", settings.GetKeepCopies());
        }

        /// <summary>
        /// Debug level: above 0 it is the size of the log kept in memory and turns on detailed
        /// remote errors.
        /// </summary>
        public static uint GetDebugLevel()
        {
            return GetGlobalStore().Get("DebugLevel", 0u);
        }
    }
}
