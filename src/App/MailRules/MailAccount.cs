/*
 * Holds one mail account's connection and forwarding settings, loads and saves them through a
 * SettingsStore with the password passed through StringCipher, and checks that the required fields
 * are filled. It also keeps a per-account record of seen message keys, each with the time it was
 * first recorded. That record is stored as lines in a file under the seen folder, named from the
 * server and user. It is loaded lazily on first use, and MarkIfNew, IsSeenExpired and
 * RemoveMissingKeys all work on the in-memory dictionary, writing changes back through SaveSeen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Connector.Core;
using App.Dialogs;
using Lookup;

namespace App.MailRules
{
	[Serializable]
	public class MailAccount : IComparable<MailAccount>
	{
		private bool deactivated;

		private string server;

		private bool useSsl;

		private uint port;

		private string user;

		private string password;

		private bool forwardToAll;

		private string targetMailbox;

		private bool acceptAllRecipients;

		private bool keepOnServer;

		private uint deleteAfterDays;

		/// <summary>
		/// Set together with seenEntries from the server and user at first load, so later changes
		/// to either still use the path built then.
		/// </summary>
		private string seenFilePath;

		/// <summary>
		/// Trimmed, lowercased addresses or domain entries, filled by LoadFrom and saved joined by
		/// a lookup-table separator.
		/// </summary>
		private readonly UniqueSet<string> acceptedRecipients = new UniqueSet<string>();

		/// <summary>
		/// Null until EnsureSeenLoaded runs; maps each key to the time it was first marked.
		/// </summary>
		private Dictionary<string, DateTime> seenEntries;

		internal static readonly uint DefaultPort = (uint)Limits.Pop3Port;

		internal static readonly uint DefaultSecurePort = (uint)Limits.Pop3sPort;

		internal static readonly uint DefaultDeleteAfterDays = 14u;

		public bool GetDeactivated() => deactivated;

		public void SetDeactivated(bool value) => deactivated = value;

		public string GetServer() => server;

		public void SetServer(string value) => server = value;

		public bool GetUseSsl() => useSsl;

		public void SetUseSsl(bool value) => useSsl = value;

		public uint GetPort() => port;

		public void SetPort(uint value) => port = value;

		public string GetUser() => user;

		public void SetUser(string value) => user = value;

		public string GetPassword() => password;

		public void SetPassword(string value) => password = value;

		public bool GetForwardToAll() => forwardToAll;

		public void SetForwardToAll(bool value) => forwardToAll = value;

		public string GetTargetMailbox() => targetMailbox;

		public void SetTargetMailbox(string value) => targetMailbox = value;

		public bool GetAcceptAllRecipients() => acceptAllRecipients;

		public void SetAcceptAllRecipients(bool value) => acceptAllRecipients = value;

		public bool GetKeepOnServer() => keepOnServer;

		public void SetKeepOnServer(bool value) => keepOnServer = value;

		public uint GetDeleteAfterDays() => deleteAfterDays;

		public void SetDeleteAfterDays(uint value) => deleteAfterDays = value;

		/// <summary>
		/// Orders by server alone, so accounts with the same server compare equal; a null server on
		/// this account throws.
		/// </summary>
		public int CompareTo(MailAccount other) => GetServer().CompareTo(other.GetServer());

		public UniqueSet<string> GetAcceptedRecipients() => acceptedRecipients;

		/// <summary>
		/// The SSL flag is read first because it picks which default port applies when no port is
		/// stored. Recipients are split on ';'. The result is null when server, user, target
		/// mailbox or password is empty.
		/// </summary>
		internal static MailAccount LoadFrom(SettingsStore settings)
		{
			// Holds the new account so the ForEach delegate can add into its private recipient
			// set.
			RecipientAdder adder = new RecipientAdder();
			bool secure = settings.Get(LookupTables.Em(), false);
			MailAccount account = new MailAccount();
			account.SetDeactivated(settings.Get(LookupTables.EN(), false));
			account.SetServer(settings.Get(LookupTables.En(), string.Empty));
			account.SetUseSsl(secure);
			account.SetPort(settings.Get(LookupTables.EO(), secure ? DefaultSecurePort : DefaultPort));
			account.SetUser(settings.Get(LookupTables.Eo(), string.Empty));
			account.SetTargetMailbox(settings.Get(LookupTables.EP(), string.Empty));
			account.SetForwardToAll(settings.Get(LookupTables.Ep(), false));
			account.SetPassword(StringCipher.Decrypt(settings.Get(LookupTables.EQ(), string.Empty), LookupTables.Eq(), LookupTables.ER()));
			account.SetAcceptAllRecipients(settings.Get(LookupTables.Er(), true));
			account.SetKeepOnServer(settings.Get(LookupTables.ES(), true));
			account.SetDeleteAfterDays(settings.Get(LookupTables.Es(), DefaultDeleteAfterDays));
			adder.account = account;
			Array.ForEach(settings.Get(LookupTables.ET(), string.Empty).Split(new char[1] { ';' }), new Action<string>(adder.AddRecipient));
			if (!adder.account.IsValid())
			{
				return null;
			}
			return adder.account;
		}

		public bool IsValid()
		{
			if (!string.IsNullOrEmpty(GetServer()) && !string.IsNullOrEmpty(GetUser()) && !string.IsNullOrEmpty(GetTargetMailbox()))
			{
				return !string.IsNullOrEmpty(GetPassword());
			}
			return false;
		}

		/// <summary>
		/// Writes the same keys LoadFrom reads; null strings are stored as empty, and the password
		/// is encrypted with the same lookup-table arguments used for decryption.
		/// </summary>
		internal void SaveTo(SettingsStore settings)
		{
			settings.Set(LookupTables.EN(), GetDeactivated());
			settings.Set(LookupTables.En(), GetServer() ?? "");
			settings.Set(LookupTables.EO(), GetPort());
			settings.Set(LookupTables.Em(), GetUseSsl());
			settings.Set(LookupTables.Eo(), GetUser() ?? "");
			settings.Set(LookupTables.EP(), GetTargetMailbox() ?? "");
			settings.Set(LookupTables.Ep(), GetForwardToAll());
			settings.Set(LookupTables.EQ(), StringCipher.Encrypt(GetPassword(), LookupTables.Eq(), LookupTables.ER()));
			settings.Set(LookupTables.Er(), GetAcceptAllRecipients());
			settings.Set(LookupTables.ET(), string.Join(LookupTables.Et(), acceptedRecipients.ToArray()));
			settings.Set(LookupTables.ES(), GetKeepOnServer());
			settings.Set(LookupTables.Es(), GetDeleteAfterDays());
		}

		internal bool AllowsRecipient(string recipient)
		{
			// Returns true without checking the list when forward-to-all is off or
			// all recipients are accepted; only otherwise does the recipient need an exact listed
			// address or its domain entry.
			if (!GetForwardToAll() || GetAcceptAllRecipients() || GetAcceptedRecipients().Contains(recipient))
			{
				return true;
			}
			string[] parts = recipient.Split(new char[1] { '@' });
			if (parts.Length != 2)
			{
				return false;
			}
			return GetAcceptedRecipients().Contains(LookupTables.aL() + parts[1]);
		}

		private void EnsureSeenLoaded()
		{
			if (seenEntries == null)
			{
				string seenFolder = AppData.GetSeenFolder();
				Directory.CreateDirectory(seenFolder);
				// The server, a lookup-table joiner and the user, passed through SanitizeFileName
				// so the name is valid on disk.
				string seenName = GetServer() + LookupTables.N() + GetUser();
				seenFilePath = Path.Combine(seenFolder, SanitizeFileName(seenName));
				seenEntries = new Dictionary<string, DateTime>();
				if (!File.Exists(seenFilePath))
				{
					return;
				}
				// Each line is a key, a space and an invariant-culture time; splitting at the last
				// space lets keys contain spaces. A line with no space gets the current time, and
				// a line whose time fails to parse is skipped.
				string[] lines = File.ReadAllLines(seenFilePath);
				DateTime value;
				string key;
				foreach (string line in lines)
				{
					try
					{
						int lastSpace = line.LastIndexOf(' ');
						value = ((lastSpace >= 0) ? DateTime.Parse(line.Substring(lastSpace + 1), CultureInfo.InvariantCulture) : DateTime.Now);
						key = ((lastSpace >= 0) ? line.Substring(0, lastSpace) : line);
						seenEntries[key] = value;
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Each invalid character becomes a lookup-table format filled with its index in the
		/// invalid-character array, so different characters get different replacements.
		/// </summary>
		public static string SanitizeFileName(string name)
		{
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			foreach (char invalidChar in invalidFileNameChars)
			{
				name = name.Replace(invalidChar.ToString(), string.Format(LookupTables.EU(), Array.IndexOf(invalidFileNameChars, invalidChar)));
			}
			return name;
		}

		public int GetRecordCount()
		{
			EnsureSeenLoaded();
			return seenEntries.Count;
		}

		/// <summary>
		/// Must stay readable by EnsureSeenLoaded, which parses the text after the last space as an
		/// invariant-culture time.
		/// </summary>
		private static string FormatSeenEntry(string key, DateTime time) => key + LookupTables.aO() + time.ToString(LookupTables.Eu(), CultureInfo.InvariantCulture);

		private void SaveSeen()
		{
			EnsureSeenLoaded();
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, DateTime> item in seenEntries)
			{
				list.Add(FormatSeenEntry(item.Key, item.Value));
			}
			File.WriteAllLines(seenFilePath, list.ToArray());
		}

		/// <summary>
		/// Only a new key is stored, with the current time, followed by a rewrite of the whole
		/// file; the return value tells whether the key was new.
		/// </summary>
		internal bool MarkIfNew(string key)
		{
			EnsureSeenLoaded();
			bool result = !seenEntries.ContainsKey(key);
			if (result)
			{
				seenEntries[key] = DateTime.Now;
				SaveSeen();
			}
			return result;
		}

		internal bool IsSeenExpired(string key)
		{
			EnsureSeenLoaded();
			if (!seenEntries.ContainsKey(key))
			{
				return false;
			}
			// When keep-on-server is set, any seen key counts as expired at once, before the day
			// limit is checked.
			if (GetKeepOnServer())
			{
				return true;
			}
			// A zero day limit means a seen key never expires. Example: with 14 days, a key first
			// seen 15 days ago is expired and one seen 13 days ago is not.
			if (GetDeleteAfterDays() == 0)
			{
				return false;
			}
			return DateTime.Now - TimeSpan.FromDays(GetDeleteAfterDays()) > seenEntries[key];
		}

		/// <summary>
		/// The keys are copied before the loop so entries can be removed from the dictionary while
		/// iterating; the file is rewritten even when nothing was removed.
		/// </summary>
		internal void RemoveMissingKeys(IEnumerable<string> keys)
		{
			EnsureSeenLoaded();
			UniqueSet<string> present = new UniqueSet<string>(keys);
			UniqueSet<string> existing = new UniqueSet<string>(seenEntries.Keys);
			foreach (string item in existing)
			{
				if (!present.Contains(item))
				{
					seenEntries.Remove(item);
				}
			}
			SaveSeen();
		}

		private sealed class RecipientAdder
		{
			public MailAccount account;

			/// <summary>
			/// Lowercases with the current culture and drops pieces that are empty after trimming,
			/// such as the single empty piece an empty setting produces.
			/// </summary>
			internal void AddRecipient(string recipient)
			{
				string address = recipient.Trim().ToLower();
				if (address.Length > 0)
				{
					account.acceptedRecipients.Add(address);
				}
			}
		}
	}
}
