/*
 * Windows Forms window that takes its icon from ImageResources.LoadIcon when constructed.
 */
using System.Windows.Forms;
using App.Dialogs;

namespace App.MailRules
{
    public class MainForm : Form
    {
        public MainForm()
        {
            Icon = ImageResources.LoadIcon();
        }
    }
}
