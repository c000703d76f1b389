using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using App.Dialogs;
using App.Views;
using Connector.Core;
using Lookup;
using Pop3Connector;

namespace App.MailRules
{
    /// <summary>
    /// The mail-check engine: fetches the accounts' mail over POP3 and delivers it over SMTP, at
    /// start, on a timer and on request, one check at a time on background threads.
    /// </summary>
    internal class LicenseChecker
    {
        private const double CheckInterval = 5 * 60 * 1000;
        private static int fileCounter;
        private readonly object checkLock = new object();
        private readonly AutoTimer timer = new AutoTimer(CheckInterval);
        private int pending;
        private int processed;

        /// <summary>
        /// Checks all accounts now, then at every timer interval.
        /// </summary>
        public void Start()
        {
            timer.Elapsed += (sender, e) => RequestCheck(null);
            RequestCheck(null);
            timer.Start();
        }

        /// <summary>
        /// Gets the number of messages delivered since start.
        /// </summary>
        public uint GetProcessedCount()
        {
            return (uint)processed;
        }

        /// <summary>
        /// True from a request until its check has ended.
        /// </summary>
        public bool IsCheckRunning()
        {
            return pending > 0;
        }

        /// <summary>
        /// Checks the account (null: all accounts) on a background thread, after any running check.
        /// </summary>
        public void RequestCheck(MailAccount account)
        {
            Interlocked.Increment(ref pending);
            new Thread(() => Check(account)) { IsBackground = true }.Start();
        }

        private void Check(MailAccount account)
        {
            try
            {
                lock (checkLock)
                {
                    foreach (MailAccount item in account == null ? SettingsStore2.GetAccounts() : new List<MailAccount> { account })
                    {
                        if (item.GetDeactivated())
                        {
                            Logger.LogDebug("Skipping deactivated account " + item.GetUser() + " on " + item.GetServer());
                            continue;
                        }

                        try
                        {
                            CheckAccount(item);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("Check of " + item.GetUser() + " on " + item.GetServer() + " failed: " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Check failed: " + ex.Message);
            }
            finally
            {
                Interlocked.Decrement(ref pending);
            }
        }

        /// <summary>
        /// Delivers each message not seen before (one that doesn't parse is stored as retrieved) and
        /// deletes from the server what the account says to delete ("Delete retrieved mails from
        /// server" is stored as !GetKeepOnServer()). The progress through the listed messages, in
        /// percent, is handed on as the log's progress.
        /// </summary>
        private void CheckAccount(MailAccount account)
        {
            Logger.LogInfo("Checking " + account.GetUser() + " on " + account.GetServer() + ":" + account.GetPort());
            Logger.SetProgress(0);
            using (Pop3Client client = new Pop3Client())
            {
                client.ConnectWithOptions(account.GetServer(), (int)account.GetPort(), account.GetUseSsl());
                client.Authenticate(account.GetUser(), account.GetPassword());
                using (TransactionBatch messages = client.GetMessages())
                {
                    List<string> ids = new List<string>();
                    foreach (RemoteMessage message in messages)
                    {
                        ids.Add(message.GetUid());
                    }
                    Logger.LogDebug(ids.Count + " messages on the server");
                    account.RemoveMissingKeys(ids);

                    int handled = 0;
                    foreach (RemoteMessage message in messages)
                    {
                        if (account.MarkIfNew(message.GetUid()))
                        {
                            Logger.LogDebug("Retrieving message " + message.GetUid());
                            try
                            {
                                byte[] raw = message.ReadAllBytes();
                                Message parsed;
                                try
                                {
                                    parsed = Message.FromBytes(raw);
                                }
                                catch
                                {
                                    Store(account, raw);
                                    throw;
                                }
                                #pragma warning disable 618
                                ProcessMessage(false, account, parsed);
                                #pragma warning restore 618
                                Interlocked.Increment(ref processed);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError("Message " + message.GetUid() + " not delivered: " + ex.Message);
                            }
                        }

                        if (!account.GetKeepOnServer() && (account.GetDeleteAfterDays() == 0 || account.IsSeenExpired(message.GetUid())))
                        {
                            Logger.LogDebug("Deleting message " + message.GetUid() + " from the server");
                            message.MarkForDeletion();
                        }
                        Logger.SetProgress((uint)(++handled * 100 / ids.Count));
                    }
                }
                client.Disconnect();
            }
        }

        /// <summary>
        /// Delivers the message over SMTP to the account's recipients. A message that fails is stored
        /// and the failure thrown; a delivered one is stored when the SMTP settings keep copies. A
        /// stored file being restored (restoring true) loses its two stored header lines and is not
        /// stored again.
        /// </summary>
        [Obsolete("Delivers in the calling process, outside the engine's checks")]
        public static void ProcessMessage(bool restoring, MailAccount account, Message message)
        {
            if (restoring)
            {
                message.GetHeaders().Remove(LookupTables.Ek());
                message.GetHeaders().Remove(LookupTables.EL());
            }
            byte[] data = message.ToBytes(null, Encoding.UTF8);
            ConnectionSettings settings;
            try
            {
                settings = SettingsStore2.GetSmtpSettings();
                Send(settings, account, message, data);
            }
            catch (Exception ex)
            {
                Logger.LogError("Delivery failed: " + ex.Message);
                if (!restoring)
                {
                    Store(account, data);
                }
                throw;
            }
            if (!restoring && settings.GetKeepCopies())
            {
                Store(account, data);
            }
        }

        private static void Send(ConnectionSettings settings, MailAccount account, Message message, byte[] data)
        {
            List<string> recipients = new List<string>();
            if (account.GetForwardToAll())
            {
                recipients = message.GetRecipients().FindAll(address => account.AllowsRecipient(address.ToLower()));
            }
            if (recipients.Count == 0)
            {
                recipients.Add(account.GetTargetMailbox());
            }

            Logger.LogDebug("Delivering to " + string.Join(", ", recipients) + " through " + settings.GetServer() + ":" + settings.GetPort());
            using (SmtpClient client = new SmtpClient())
            {
                ServerSettingsSecurity security = settings.GetSecurity();
                client.Connect(settings.GetServer(), (int)settings.GetPort(), security == ServerSettingsSecurity.SSL, (int)settings.GetTimeout() * 1000);
                client.SayHello(Dns.GetHostName());
                if (security == ServerSettingsSecurity.TLS || security == ServerSettingsSecurity.TLS_if_supported && client.SupportsOption(ClientOptions.StartTls))
                {
                    client.StartTls();
                    client.SayHello(Dns.GetHostName());
                }
                if (!string.IsNullOrEmpty(settings.GetUserName()))
                {
                    client.Authenticate(client.CreateCredentials(settings.GetUserName(), settings.GetPassword()));
                }
                client.MailFrom(message.GetFrom() ?? string.Empty);
                foreach (string recipient in recipients)
                {
                    client.RcptTo(recipient);
                }
                client.SendMessage(new MemoryStream(data));
            }
            Logger.LogInfo("Delivered to " + string.Join(", ", recipients));
        }

        /// <summary>
        /// Writes the message to a new file of the stored folder, after the two header lines that
        /// AccountFile reads back (server, then user).
        /// </summary>
        private static void Store(MailAccount account, byte[] data)
        {
            string path = Path.Combine(AppData.GetStoredFolder(), DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref fileCounter) + ".eml");
            byte[] head = Encoding.UTF8.GetBytes(LookupTables.Ek() + LookupTables.Ef() + account.GetServer() + Environment.NewLine + LookupTables.EL() + LookupTables.Ef() + account.GetUser() + Environment.NewLine);
            using (FileStream file = new FileStream(path, FileMode.CreateNew))
            {
                file.Write(head, 0, head.Length);
                file.Write(data, 0, data.Length);
            }
            Logger.LogInfo("Stored the message as " + path);
        }

        /// <summary>
        /// Lists the stored folder.
        /// </summary>
        public static IEnumerable<AccountFile> GetStoredFiles()
        {
            List<MailAccount> accounts = SettingsStore2.GetAccounts();
            return Array.ConvertAll(new DirectoryInfo(AppData.GetStoredFolder()).GetFiles(), file => new AccountFile(file, accounts));
        }
    }
}
