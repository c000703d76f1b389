/*
 * Checks that TextDialog's copy button puts the dialog's text on the clipboard, and that copying
 * an empty text keeps the earlier clipboard content.
 */
using System.Reflection;
using System.Windows.Forms;
using App.Views;
using Xunit;

namespace App.Tests
{
    public class TextDialogTests
    {
        /// <summary>
        /// Shows the dialog, then clicks the private buttonCopy through reflection, because the
        /// button is not public.
        /// </summary>
        private static void Copy(TextDialog dialog)
        {
            dialog.Show();
            ((Button)typeof(TextDialog).GetField("buttonCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
        }

        [Fact]
        public void CopyPutsTheTextOnTheClipboardAndAnEmptyTextLeavesIt()
        {
            using (TextDialog dialog = new TextDialog("copied text"))
            {
                Copy(dialog);
            }
            Assert.Equal("copied text", Clipboard.GetText());

            using (TextDialog dialog = new TextDialog(""))
            {
                Copy(dialog);
            }
            Assert.Equal("copied text", Clipboard.GetText());
        }
    }
}
