// TEMPORARY compile scaffold for the engine: replace with the real LicenseChecker and delete this file.
using System;
using System.Collections.Generic;
namespace App.MailRules
{
    internal class LicenseChecker
    {
        public uint GetProcessedCount() { throw new NotImplementedException(); }
        public bool IsCheckRunning() { throw new NotImplementedException(); }
        public void RequestCheck(MailAccount a) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        [Obsolete("scaffold")]
        public static void ProcessMessage(bool restoring, MailAccount a, Message m) { throw new NotImplementedException(); }
        public static IEnumerable<AccountFile> GetStoredFiles() { throw new NotImplementedException(); }
    }
}
