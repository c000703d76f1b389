/*
 * TextBox whose CueText setter stores the hint text and sends it to the native edit control as a
 * cue-banner message.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.MailRules
{
    internal class CueTextBox : TextBox
    {
        private const int EmSetCueBanner = 0x1501;
        private string cueText;

        [Category("Appearance")]
        [Description("Text to display in empty text box")]
        public string CueText
        {
            get { return cueText; }
            set
            {
                cueText = value;
                // wParam 1 keeps the hint visible while the box has focus; reading Handle creates
                // the native control if needed.
                SendMessage(Handle, EmSetCueBanner, 1, value);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg,
                                              int wParam,
                                              [MarshalAs(UnmanagedType.LPWStr)] string lParam);
    }
}
