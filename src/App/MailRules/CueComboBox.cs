/*
 * ComboBox whose CueText setter stores the hint text and sends it to the native control as a
 * cue-banner message with wParam 0.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.MailRules
{
    internal class CueComboBox : ComboBox
    {
        private const int CbSetCueBanner = 0x1703;
        private string cueText;

        [Category("Appearance")]
        [Description("Text to display in empty combo box")]
        public string CueText
        {
            get { return cueText; }
            set
            {
                cueText = value;
                // Reading Handle creates the native window if it does not exist yet, so the
                // message always has a target.
                SendMessage(Handle, CbSetCueBanner, 0, value);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd,
                                              int msg, int wParam,
                                              [MarshalAs(UnmanagedType.LPWStr)] string lParam);
    }
}
