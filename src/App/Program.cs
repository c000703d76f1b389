using System;
using System.Windows.Forms;
using App.MailRules;

namespace App
{
    /// <summary>
    /// Starts the mail-check engine, hands it to the IPC server and opens the stored-messages window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            LicenseChecker engine = new LicenseChecker();
            Logger.SetEngine(engine);
            engine.Start();

            Application.EnableVisualStyles();
            Application.Run(new App.Views.MainForm());
        }
    }
}
