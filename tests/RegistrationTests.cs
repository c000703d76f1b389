/*
 * Checks RegistrationForm with a made-up key. The link area must start where LookupTables.fK()
 * appears in the link text, and the message box caption is expected to be "Register" plus
 * LookupTables.gw(). Afterwards the key text, the button text and LicenseValidator.b() must all be
 * unchanged.
 */
using System.Linq;
using System.Windows.Forms;
using App.Dialogs;
using App.MailRules;
using AppSettings;
using Lookup;
using Xunit;

namespace App.Tests
{
    public class RegistrationTests
    {
        /// <summary>
        /// Types a key and clicks Register; a timer closes the message box that the form shows
        /// and keeps its caption.
        /// </summary>
        [Fact]
        public void RegistrationRefusesAKeyWithItsMessageBoxAndStaysUnregistered()
        {
            SettingsTests.StartService();
            using (RegistrationForm form = new RegistrationForm())
            {
                form.Show();
                LinkLabel link = form.Controls.OfType<LinkLabel>().Single();
                Assert.Equal(link.Text.IndexOf(LookupTables.fK()), link.LinkArea.Start);
                // The IndexOf check alone would pass with -1 on both sides, so the start must also
                // be found.
                Assert.True(link.LinkArea.Start >= 0);
                CueTextBox key = form.Controls.OfType<CueTextBox>().Single();
                Button register = form.Controls.OfType<Button>().Single(b => b.Name == LookupTables.gX());
                key.Text = "KEY-1234";

                string caption = null;
                // A WinForms Timer ticks on this UI thread, which keeps handling messages while
                // the modal box is open, so the tick can find the box and close it.
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // ToArray copies the open forms first, since closing one changes
                    // Application.OpenForms during the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                register.PerformClick();
                timer.Stop();

                Assert.Equal("Register" + LookupTables.gw(), caption);
                Assert.Equal("KEY-1234", key.Text);
                Assert.Equal("Register", register.Text);
                Assert.False(LicenseValidator.b());
            }
        }
    }
}
