using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace App.Dialogs
{
	/// <summary>
	/// Small UI helpers: marshal work onto a control's thread and open a path with its default
	/// program.
	/// </summary>
	internal static class ShellHelper
	{
		internal static void InvokeOnControl(Control control, UiAction action)
		{
			// Invoke blocks until the UI thread has run the action.
			control.Invoke(action);
		}

		/// <summary>
		/// start the default application for "path",
		/// e.g. the file manager or the Internet browser
		/// </summary>
		/// <param name="path">
		/// can be a simple file or directory path or a web URL.
		/// </param>
		internal static void StartProcess(string path)
		{
			try
			{
				Process.Start(path);
			}
			catch (Win32Exception win32Exception)
			{
				// This Win32Exception code is shown to the user; any other Win32Exception is
				// swallowed without a message.
				if (win32Exception.ErrorCode == -2147467259)
				{
					MessageBox.Show(win32Exception.Message);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}

		internal delegate void UiAction();
	}
}
