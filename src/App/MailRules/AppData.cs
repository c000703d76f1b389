using System;
using System.IO;

namespace App.MailRules
{
    /// <summary>
    /// The data folders, all under one folder in the user's application data.
    /// </summary>
    internal static class AppData
    {
        internal static string GetFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MailForwarding");
        }

        /// <summary>
        /// Folder of the per-account seen lists.
        /// </summary>
        public static string GetSeenFolder()
        {
            return Path.Combine(GetFolder(), "seen");
        }

        /// <summary>
        /// Log folder; Logger deletes every file in it but the last week's logs.
        /// </summary>
        public static string GetLogFolder()
        {
            return Path.Combine(GetFolder(), "log");
        }

        /// <summary>
        /// Folder of the stored messages, created on demand.
        /// </summary>
        public static string GetStoredFolder()
        {
            return Directory.CreateDirectory(Path.Combine(GetFolder(), "stored")).FullName;
        }
    }
}
