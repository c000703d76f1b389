/*
 * Log record that holds a message, level, persist flag, creation time and a process-wide sequence
 * number; Logger stores these records and RemoteServiceHost hands them to other processes. Because
 * it derives from MarshalByRefObject, remote callers receive proxies, and each getter becomes a
 * cross-process call. Values are set only in the constructor. Entries order by timestamp, then
 * sequence, which is how the sort in RemoteLogClient.DrainLog lists them.
 */
using System;
using System.Collections.Generic;
using Lookup;
using Pop3Connector;

namespace App.MailRules
{
    public class LogEntry : MarshalByRefObject, IComparable<LogEntry>, IComparer<LogEntry>
    {
        private static int nextSequence;
        private string message;
        private bool persist;
        private int sequence;
        private LogLevel level;
        private DateTime timestamp;

        private LogEntry()
        {
        }

        /// <summary>
        /// A null lease means the runtime never collects the object while remote proxies still
        /// refer to it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public LogEntry(string message)
            : this(message, LogLevel.Info)
        {
        }

        public LogEntry(string message, LogLevel level)
            : this(message, level, true)
        {
        }

        public LogEntry(string message, LogLevel level, bool persist)
        {
            SetTimestamp(DateTime.Now);
            SetMessage(message);
            SetLevel(level);
            SetPersist(persist);
            // The static counter breaks ties between entries created in the same tick; it restarts
            // at 0 before it reaches int.MaxValue.
            SetSequence(nextSequence++);

            if (nextSequence == int.MaxValue)
                nextSequence = 0;
        }

        public DateTime Timestamp()
        {
            return timestamp;
        }

        private void SetTimestamp(DateTime value)
        {
            timestamp = value;
        }

        public string Message()
        {
            return message;
        }

        private void SetMessage(string value)
        {
            message = value;
        }

        public LogLevel Level()
        {
            return level;
        }

        private void SetLevel(LogLevel value)
        {
            level = value;
        }

        public bool Persist()
        {
            return persist;
        }

        private void SetPersist(bool value)
        {
            persist = value;
        }

        public int Sequence()
        {
            return sequence;
        }

        private void SetSequence(int value)
        {
            sequence = value;
        }

        public string TimeText()
        {
            return Timestamp().ToString(LookupTables.Ee());
        }

        public static string FormatTimestamp(DateTime time)
        {
            return time.ToString(LookupTables.EF());
        }

        public string FileStamp()
        {
            return FormatTimestamp(Timestamp());
        }

        public override string ToString()
        {
            // Info entries carry no level tag; other levels get the lowercased level name between
            // the LookupTables.s() and EC() pieces.
            string prefix = Level() != LogLevel.Info ? LookupTables.s() + Level().ToString().ToLower() + LookupTables.EC() : string.Empty;
            return TimeText() + LookupTables.Ef() + prefix + Message();
        }

        /// <summary>
        /// A null x sorts first, even when y is also null. Example: two entries with equal ticks
        /// and sequences 4 and 7 give a difference of -3, so the first sorts before the second.
        /// </summary>
        public int Compare(LogEntry x, LogEntry y)
        {
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            long difference = x.Timestamp().Ticks - y.Timestamp().Ticks;

            if (difference == 0)
                difference = x.Sequence() - y.Sequence();

            if (difference > 0)
                return 1;

            if (difference < 0)
                return -1;

            return 0;
        }

        public int CompareTo(LogEntry other)
        {
            return Compare(this, other);
        }
    }
}
