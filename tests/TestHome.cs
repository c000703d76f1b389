using System;
using System.IO;
using App.MailRules;
using Lookup;
using Xunit;

// Tests share the data folders and the IPC server of one process, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Points the program's data folders (Environment.SpecialFolder.ApplicationData, which Mono
    /// maps under XDG_CONFIG_HOME) at a temporary folder of this test run.
    /// </summary>
    internal static class TestHome
    {
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        public static string Use()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            if (SettingsStore2.GetGlobalStore().Get(LookupTables.ED(), 0) == 0)
            {
                SettingsStore2.GetGlobalStore().Set(LookupTables.ED(), 20000 + System.Diagnostics.Process.GetCurrentProcess().Id % 20000);
            }

            return folder;
        }
    }
}
