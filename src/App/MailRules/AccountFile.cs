/*
 * Wraps one file on disk together with a list of mail accounts. It reads the file's bytes once and
 * caches them, so the text, line-scanning and message-parsing calls all share the same content.
 * Server and user values come from scanning the text lines, and together they pick the first
 * account in the list whose user and server both match. The message is parsed through
 * Message.FromBytes, and any failure is recorded in a flag that the status, subject and body
 * methods read or set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Views;
using Lookup;

namespace App.MailRules
{
	internal class AccountFile
	{
		private readonly FileInfo file;

		private readonly IEnumerable<MailAccount> accounts;

		/// <summary>
		/// Filled on the first GetContentBytes call and reused afterwards, so the file is not read
		/// again even if it changes on disk.
		/// </summary>
		private byte[] content;

		private Message message;

		/// <summary>
		/// Only ever set to true, by a failed parse or a failed subject or body read; nothing in
		/// this class clears it.
		/// </summary>
		private bool parseFailed;

		public AccountFile(FileInfo file, IEnumerable<MailAccount> accounts)
		{
			this.file = file;
			this.accounts = accounts;
		}

		public DateTime GetLastModified() => file.LastWriteTime;

		/// <summary>
		/// Formats the write time with a lookup-table format and drops its final character; an
		/// empty result is returned unchanged so Substring never gets a negative length.
		/// </summary>
		public string GetModifiedStamp()
		{
			string text = GetLastModified().ToString(LookupTables.EK());
			if (text.Length <= 0)
			{
				return text;
			}
			return text.Substring(0, text.Length - 1);
		}

		public string GetFileName() => file.Name;

		public byte[] GetContentBytes()
		{
			if (content == null)
			{
				content = File.ReadAllBytes(file.FullName);
			}
			return content;
		}

		public string GetContentText() => Encoding.UTF8.GetString(GetContentBytes());

		/// <summary>
		/// Takes the text after the separator from the first line that starts with the lookup
		/// prefix and splits into exactly two non-empty parts; a line holding the separator twice
		/// yields three parts and is skipped, falling through to later lines or the fallback value.
		/// </summary>
		public string GetServer()
		{
			string[] lines = GetContentText().Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				if (line.StartsWith(LookupTables.Ek()))
				{
					string[] parts = line.Split(new string[1] { LookupTables.Ef() }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2 && !string.IsNullOrEmpty(parts[1]))
					{
						return parts[1];
					}
				}
			}
			return LookupTables.N();
		}

		public string GetUser()
		{
			string[] lines = GetContentText().Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				if (line.StartsWith(LookupTables.EL()))
				{
					string[] parts = line.Split(new string[1] { LookupTables.Ef() }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2 && !string.IsNullOrEmpty(parts[1]))
					{
						return parts[1];
					}
				}
			}
			return LookupTables.N();
		}

		/// <summary>
		/// GetUser and GetServer run inside the loop, so the cached bytes are decoded and scanned
		/// again for every account compared; returns null when no account matches both values.
		/// </summary>
		public MailAccount FindMatchingAccount()
		{
			foreach (MailAccount item in accounts)
			{
				if (item.GetUser() == GetUser() && item.GetServer() == GetServer())
				{
					return item;
				}
			}
			return null;
		}

		public bool HasMatchingAccount() => FindMatchingAccount() != null;

		public IEnumerable<MailAccount> GetAccounts() => accounts;

		/// <summary>
		/// A failed parse leaves message null, so the next call tries FromBytes again rather than
		/// remembering the failure.
		/// </summary>
		public Message GetParsedMessage()
		{
			try
			{
				if (message == null)
				{
					message = Message.FromBytes(GetContentBytes());
				}
				return message;
			}
			catch
			{
				SetParseFailed(true);
				message = null;
				return message;
			}
		}

		/// <summary>
		/// A failed parse returns null, so the second branch is reached only when the message
		/// parsed but a later subject or body read set the flag.
		/// </summary>
		public string GetStatus()
		{
			if (GetParsedMessage() != null)
			{
				if (!HasParseFailed())
				{
					return LookupTables.El();
				}
				return LookupTables.EM();
			}
			return LookupTables.N();
		}

		/// <summary>
		/// A read error sets the flag and returns the exception message wrapped in two lookup-table
		/// strings instead of throwing.
		/// </summary>
		public string GetSubject()
		{
			try
			{
				return (GetParsedMessage() == null || GetParsedMessage().GetSubjectText() == null) ? LookupTables.N() : GetParsedMessage().GetSubjectText().ToString();
			}
			catch (Exception ex)
			{
				SetParseFailed(true);
				return LookupTables.T() + ex.Message + LookupTables.al();
			}
		}

		public string GetBody()
		{
			try
			{
				return (GetParsedMessage() == null || GetParsedMessage().GetBodyText() == null) ? LookupTables.N() : GetParsedMessage().GetBodyText().ToString();
			}
			catch (Exception ex)
			{
				SetParseFailed(true);
				return LookupTables.T() + ex.Message + LookupTables.al();
			}
		}

		public bool HasParseFailed() => parseFailed;

		private void SetParseFailed(bool value) => parseFailed = value;

		public string GetFullPath() => file.FullName;
	}
}
