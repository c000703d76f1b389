/*
 * Checks a URL for a newer version: CheckForUpdate downloads a short text reply, parses a version
 * number and an optional notice from it, compares that version with the current one and records
 * the outcome in Status. Completed handlers run after every call on the caller's thread, which is
 * a thread-pool thread when the check starts through CheckInBackground. ConnectionPhase values
 * serve as outcomes: Authenticated means a newer version, Closed means not newer, and Connected
 * means the check failed.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using Lookup;

namespace App.MailRules
{
    internal class UpdateChecker
    {
        private readonly string currentVersion;
        private string notice;
        private string latestVersion;
        private Action<UpdateChecker> completed;
        private ConnectionPhase status;
        private readonly string updateUrl;

        private UpdateChecker()
        {
        }

        public UpdateChecker(string url)
            : this(null, url)
        {
        }

        /// <summary>
        /// A missing or blank URL throws; a null version falls back to the executing assembly's
        /// version, and a blank one throws.
        /// </summary>
        public UpdateChecker(string version, string url)
        {
            if (url == null || url.Trim().Length == 0)
                throw new ArgumentNullException(LookupTables.dv());

            updateUrl = url;

            if (version == null)
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (version.Trim().Length == 0)
                throw new ArgumentNullException(LookupTables.dW());

            currentVersion = version;

            SetStatus(ConnectionPhase.Idle);
        }

        public ConnectionPhase CheckForUpdate()
        {
            // A call made while another is Connecting skips the download but still runs the
            // handlers and returns Connecting.
            if (Status() != ConnectionPhase.Connecting)
            {
                SetStatus(ConnectionPhase.Connecting);
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        // A null proxy makes WebClient connect directly instead of using system
                        // proxy settings.
                        client.Proxy = null;

                        string response = client.DownloadString(updateUrl).Trim();
                        // Leading non-digits are stripped, and the rest is split on spaces; only
                        // the second word becomes the notice. Example: 'v1.3 fix' becomes '1.3
                        // fix', with notice 'fix' and version '1.3'.
                        while (response.Length > 0 && (response[0] < '0' || response[0] > '9'))
                            response = response.Remove(0, 1);

                        string[] parts = response.Split(new[] {' '});
                        if (parts.Length > 1)
                            SetNotice(parts[1]);

                        response = parts[0];

                        string[] latestParts = response.Split(new[] { '.' });
                        string[] currentParts = currentVersion.Split(new[] { '.' });

                        for (int i = 0; i < currentParts.Length && i < latestParts.Length; i++)
                        {
                            int latest = int.Parse(latestParts[i]);
                            int current = int.Parse(currentParts[i]);

                            if (latest > current)
                            {
                                SetStatus(ConnectionPhase.Authenticated);
                                SetLatestVersion(response);
                                break;
                            }

                            if (latest < current)
                                break;
                        }

                        if (Status() != ConnectionPhase.Authenticated)
                            SetStatus(ConnectionPhase.Closed);
                    }
                }
                catch
                {
                    // Any exception, including int.Parse failing on a non-numeric part or an empty
                    // reply, ends as Connected.
                    SetStatus(ConnectionPhase.Connected);
                }
            }

            if (completed != null)
                completed(this);

            return Status();
        }

        //
        // Properties
        //
        public ConnectionPhase Status()
        {
            return status;
        }

        private void SetStatus(ConnectionPhase value)
        {
            status = value;
        }

        public string LatestVersion()
        {
            return latestVersion;
        }

        private void SetLatestVersion(string value)
        {
            latestVersion = value;
        }

        public string Notice()
        {
            return notice;
        }

        private void SetNotice(string value)
        {
            notice = value;
        }

        /// <summary>
        /// Combines the handler in a CompareExchange retry loop, so concurrent adds and removes are
        /// not lost.
        /// </summary>
        public void AddCompleted(Action<UpdateChecker> handler)
        {
            Action<UpdateChecker> current = completed;
            Action<UpdateChecker> previous;
            do
            {
                previous = current;
                Action<UpdateChecker> combined = (Action<UpdateChecker>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref completed, combined, previous);
            } while (current != previous);
        }

        public void RemoveCompleted(Action<UpdateChecker> handler)
        {
            Action<UpdateChecker> current = completed;
            Action<UpdateChecker> previous;
            do
            {
                previous = current;
                Action<UpdateChecker> reduced = (Action<UpdateChecker>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref completed, reduced, previous);
            } while (current != previous);
        }

        //
        // Methods
        //
        public void CheckInBackground()
        {
            ThreadPool.QueueUserWorkItem(RunCheck);
        }

        private void RunCheck(object state)
        {
            CheckForUpdate();
        }
    }
}
