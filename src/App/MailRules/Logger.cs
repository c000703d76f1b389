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
        private static uint sessionCount;
        private static LicenseChecker outputSink;
        private static EntryHandler entryHandler;
        private static readonly List<LogEntry> entries;

        static Logger()
        {
            currentFileStamp = LookupTables.Eg();
            entries = new List<LogEntry>();
            AddEntryHandler(WriteToFile);
            StartServer();
        }

        private static void WriteToFile(LogEntry c)
        {
            try
            {
                Directory.CreateDirectory(AppData.C());

                if (c.FileStamp() != currentFileStamp)
                {
                    UniqueSet<string> keep = new UniqueSet<string>();

                    for (int i = 0; i < 7; i++)
                    {
                        string d = LogEntry.FormatTimestamp(c.Timestamp() - new TimeSpan(i, 0, 0, 0));
                        keep.Add(d + LookupTables.EH());
                    }

                    try
                    {
                        string[] files = Directory.GetFiles(AppData.C());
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
                    

                    File.WriteAllText(Path.Combine(AppData.C(), LookupTables.Eh()), LookupTables.EI());
                    currentFileStamp = c.FileStamp();
                }

                File.AppendAllText(Path.Combine(AppData.C(), c.FileStamp() + LookupTables.EH()), c + Environment.NewLine);
            }
            catch {}
        }

        public static bool StartServer()
        {
            try
            {
                NTAccount account =
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;

                BinaryServerFormatterSinkProvider ss = new BinaryServerFormatterSinkProvider { TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low };
                BinaryClientFormatterSinkProvider sc = new BinaryClientFormatterSinkProvider();

                ChannelServices.RegisterChannel(new IpcChannel(new Hashtable {{LookupTables.Ei(), IpcEndpoint.GetEndpointName()}, {LookupTables.EJ(), account.ToString()}}, sc, ss), false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteServiceHost), LookupTables.Ej(), WellKnownObjectMode.SingleCall);
                SetSessionCount(0);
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

        private static void SetServerRunning(bool c)
        {
            serverRunning = c;
        }

        internal static uint SessionCount()
        {
            return sessionCount;
        }

        internal static void SetSessionCount(uint c)
        {
            sessionCount = c;
        }

        public static LicenseChecker OutputSink()
        {
            return outputSink;
        }

        public static void SetOutputSink(LicenseChecker c)
        {
            outputSink = c;
        }

        internal static void AddEntryHandler(EntryHandler c)
        {
            EntryHandler current = entryHandler;
            EntryHandler previous;
            do
            {
                previous = current;
                EntryHandler combined = (EntryHandler) Delegate.Combine(previous, c);
                current = Interlocked.CompareExchange(ref entryHandler, combined, previous);
            } while (current != previous);
        }

        internal static void RemoveEntryHandler(EntryHandler c)
        {
            EntryHandler current = entryHandler;
            EntryHandler previous;
            do
            {
                previous = current;
                EntryHandler reduced = (EntryHandler) Delegate.Remove(previous, c);
                current = Interlocked.CompareExchange(ref entryHandler, reduced, previous);
            } while (current != previous);
        }

        internal static void LogInfo(string c)
        {
            LogInfo(c, true);
        }

        internal static void LogInfo(string c, bool d)
        {
            Log(c, LogLevel.Info, d);
        }

        internal static void LogDebug(string c)
        {
            LogDebug(c, true);
        }

        internal static void LogDebug(string c, bool d)
        {
            Log(c, LogLevel.Debug, d);
        }

        internal static void LogError(string c)
        {
            LogError(c, true);
        }

        internal static void LogError(string c, bool d)
        {
            Log(c, LogLevel.Error, d);
        }

        internal static void Log(string c, LogLevel d, bool e)
        {
            lock (entries)
            {
                LogEntry entry = new LogEntry(c, d, e);
                entries.Add(entry);

                if (entryHandler != null)
                    entryHandler(entry);

                if (entries.Count > (SettingsStore2.C() > 0 ? (int) SettingsStore2.C() : 1100))
                    entries.RemoveRange(0, Math.Min(100, entries.Count));
            }
        }

        public static List<LogEntry> TakeEntries()
        {
            lock (entries)
            {
                List<LogEntry> c = new List<LogEntry>(entries);
                entries.Clear();

                return c;
            }
        }

        internal delegate void EntryHandler(LogEntry c);
    }
}
