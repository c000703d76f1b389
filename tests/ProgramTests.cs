/*
 * Runs the program's non-public static Main by reflection on its own thread and waits up to ten
 * seconds for a MainForm to open. It then checks that the engine was replaced and that
 * RemoteLogClient reaches the IPC server. Closing the window through Invoke lets Main return, and
 * any exception Main threw is carried back in error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.MailRules;
using Xunit;

namespace App.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainStartsTheEngineTheIpcServerAndTheWindow()
        {
            TestHome.Use();
            SettingsStore2.SetAccounts(new List<MailAccount>());
            LicenseChecker before = Logger.Engine();
            Exception error = null;
            Thread main = new Thread(() =>
            {
                try
                {
                    typeof(App.Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                }
                catch (Exception x)
                {
                    error = x;
                }
            });
            // Windows Forms needs an STA thread for the message loop that Main runs.
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            Form window = null;
            for (int i = 0; i < 100 && window == null; i++)
            {
                Thread.Sleep(100);
                window = Application.OpenForms.OfType<App.Views.MainForm>().FirstOrDefault();
            }
            Assert.NotNull(window);
            Assert.NotNull(Logger.Engine());
            Assert.NotSame(before, Logger.Engine());
            Assert.True(RemoteLogClient.Connect());
            Assert.NotNull(RemoteLogClient.IsCheckRunning());

            // Close must run on the window's own thread, so it goes through Invoke.
            window.Invoke(new Action(window.Close));
            Assert.True(main.Join(10000));
            Assert.Null(error);
        }
    }
}
