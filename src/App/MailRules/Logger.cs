/*
 * Process-wide log store and IPC host. The static constructor runs on first use, registers
 * WriteToFile as the first entry handler and starts the remoting server that exposes
 * RemoteServiceHost. Log creates each entry under the entries lock, keeps it in a bounded
 * in-memory list and passes it to every registered handler; TakeEntries later hands that list to
 * remote callers and empties it. Progress and Engine are plain static slots that RemoteServiceHost
 * reads for those callers.
 */
using Pop3Connector;
using App.Dialogs;
using App.Views;
using Lookup;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Threading;

namespace App.MailRules
{
    internal static class Logger
    {
        private static string currentFileStamp;
        private static bool serverRunning;
        private static uint progress;
        private static LicenseChecker engine;
        private static EntryHandler entryHandler;
        private static readonly List<LogEntry> entries;

        static Logger()
        {
            currentFileStamp = LookupTables.Eg();
            entries = new List<LogEntry>();
            AddEntryHandler(WriteToFile);
            StartServer();
        }

        /// <summary>
        /// Appends one line per entry to a file named by the entry's FileStamp, creating the log
        /// folder first; every exception is swallowed, so logging never fails the caller.
        /// </summary>
        private static void WriteToFile(LogEntry entry)
        {
            try
            {
                Directory.CreateDirectory(AppData.GetLogFolder());

                // A stamp change starts a new file and prunes the folder: it keeps the names
                // formatted from the entry's time and from each of the six days before it, seven
                // in all, and deletes every other file.
                if (entry.FileStamp() != currentFileStamp)
                {
                    UniqueSet<string> keep = new UniqueSet<string>();

                    for (int i = 0; i < 7; i++)
                    {
                        string stamp = LogEntry.FormatTimestamp(entry.Timestamp() - new TimeSpan(i, 0, 0, 0));
                        keep.Add(stamp + LookupTables.EH());
                    }

                    try
                    {
                        string[] files = Directory.GetFiles(AppData.GetLogFolder());
                        foreach (string file in files)
                        {
                            if (!keep.Contains(Path.GetFileName(file)))
                            {
                                try
                                {
                                    File.Delete(file);
                                }
                                catch {}
                            }
                        }
                    }
                    catch {}
                    

                    File.WriteAllText(Path.Combine(AppData.GetLogFolder(), LookupTables.Eh()), LookupTables.EI());
                    // The stamp is updated only after this write succeeds, so a failure above
                    // makes the next entry retry the rollover.
                    currentFileStamp = entry.FileStamp();
                }

                File.AppendAllText(Path.Combine(AppData.GetLogFolder(), entry.FileStamp() + LookupTables.EH()), entry + Environment.NewLine);
            }
            catch {}
        }

        /// <summary>
        /// Registers an IPC channel whose properties hold the endpoint name from IpcEndpoint and
        /// the account name of the world SID. It then publishes RemoteServiceHost as SingleCall, so
        /// every remote call gets a fresh instance that keeps no state. Any exception leaves
        /// IsServerRunning false.
        /// </summary>
        public static bool StartServer()
        {
            try
            {
                NTAccount account =
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;

                // TypeFilterLevel.Low limits which types the server-side binary formatter accepts
                // when it deserializes.
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low };
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();

                ChannelServices.RegisterChannel(new IpcChannel(new Hashtable {{LookupTables.Ei(), IpcEndpoint.GetEndpointName()}, {LookupTables.EJ(), account.ToString()}}, clientProvider, serverProvider), false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteServiceHost), LookupTables.Ej(), WellKnownObjectMode.SingleCall);
                SetProgress(0);
                SetServerRunning(true);
            }
            catch(Exception )
            {
                SetServerRunning(false);
            }

            return IsServerRunning();
        }

        public static bool IsServerRunning()
        {
            return serverRunning;
        }

        private static void SetServerRunning(bool value)
        {
            serverRunning = value;
        }

        internal static uint Progress()
        {
            return progress;
        }

        internal static void SetProgress(uint value)
        {
            progress = value;
        }

        /// <summary>
        /// RemoteServiceHost calls through this without a check, so SetEngine must run before
        /// clients ask about checks or counts.
        /// </summary>
        public static LicenseChecker Engine()
        {
            return engine;
        }

        public static void SetEngine(LicenseChecker value)
        {
            engine = value;
        }

        /// <summary>
        /// Lock-free add: if another thread swaps the delegate between the read and
        /// CompareExchange, the loop retries with the newer value, so neither change is lost.
        /// </summary>
        internal static void AddEntryHandler(EntryHandler handler)
        {
            EntryHandler current = entryHandler;
            EntryHandler previous;
            do
            {
                previous = current;
                EntryHandler combined = (EntryHandler) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref entryHandler, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Uses the same retry loop; removing a handler that was never added leaves the delegate
        /// unchanged.
        /// </summary>
        internal static void RemoveEntryHandler(EntryHandler handler)
        {
            EntryHandler current = entryHandler;
            EntryHandler previous;
            do
            {
                previous = current;
                EntryHandler reduced = (EntryHandler) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref entryHandler, reduced, previous);
            } while (current != previous);
        }

        internal static void LogInfo(string message)
        {
            LogInfo(message, true);
        }

        internal static void LogInfo(string message, bool persist)
        {
            Log(message, LogLevel.Info, persist);
        }

        internal static void LogDebug(string message)
        {
            LogDebug(message, true);
        }

        internal static void LogDebug(string message, bool persist)
        {
            Log(message, LogLevel.Debug, persist);
        }

        internal static void LogError(string message)
        {
            LogError(message, true);
        }

        internal static void LogError(string message, bool persist)
        {
            Log(message, LogLevel.Error, persist);
        }

        /// <summary>
        /// Handlers run inside the entries lock, so they handle one entry at a time and in creation
        /// order.
        /// </summary>
        internal static void Log(string message, LogLevel level, bool persist)
        {
            lock (entries)
            {
                LogEntry entry = new LogEntry(message, level, persist);
                entries.Add(entry);

                if (entryHandler != null)
                    entryHandler(entry);

                // The cap is the debug level when it is above zero, otherwise 1100; past the cap
                // the oldest 100 entries go, or all of them if there are fewer. Example: with the
                // default cap, entry 1101 trims the list to 1001; with a debug level of 50, entry
                // 51 clears it.
                if (entries.Count > (SettingsStore2.GetDebugLevel() > 0 ? (int) SettingsStore2.GetDebugLevel() : 1100))
                    entries.RemoveRange(0, Math.Min(100, entries.Count));
            }
        }

        /// <summary>
        /// Copy and clear happen under the same lock as Log, so each entry is returned exactly once
        /// and none slips in between.
        /// </summary>
        public static List<LogEntry> TakeEntries()
        {
            lock (entries)
            {
                List<LogEntry> taken = new List<LogEntry>(entries);
                entries.Clear();

                return taken;
            }
        }

        internal delegate void EntryHandler(LogEntry entry);
    }
}
