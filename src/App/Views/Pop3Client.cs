using System;
using System.IO;
using App.Dialogs;
using App.MailRules;
using Connector.Core;
using Lookup;

namespace App.Views
{
    /// <summary>
    /// POP3 client: greeting, USER/PASS, the message list with unique ids, and QUIT on
    /// disconnect. RETR, TOP and DELE run through <see cref="RemoteMessage"/>.
    /// </summary>
    public class Pop3Client : TcpClientConnection
    {
        private TransactionBatch batch;
        private bool hasUids;

        /// <summary>
        /// Logs in with USER and PASS.
        /// </summary>
        public void Authenticate(string user, string password)
        {
            this.Command("USER " + user);
            // The password is written but not logged.
            this.LogWrite(this.Stream.WriteLine("PASS " + password), "PASS ***");
            this.Check(this.ReadLine());
        }

        /// <summary>
        /// Gets the messages in listing order, with their unique ids when the server gives them.
        /// </summary>
        public TransactionBatch GetMessages()
        {
            if (batch == null)
            {
                TransactionBatch list = new TransactionBatch(this);
                this.Command("LIST");
                foreach (string line in this.ReadList())
                {
                    list.AddMessage(int.Parse(line.Split(' ')[1]));
                }
                // UIDL is optional in POP3; a server without it answers -ERR.
                this.Send("UIDL");
                hasUids = IsOk(this.ReadLine());
                if (hasUids)
                {
                    foreach (string line in this.ReadList())
                    {
                        string[] parts = line.Split(' ');
                        list[int.Parse(parts[0]) - 1].SetUid(parts[1]);
                    }
                }
                batch = list;
            }

            return batch;
        }

        /// <summary>
        /// Sends QUIT, which commits the deletions, and disconnects.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (this.IsConnected)
                {
                    this.Command("QUIT");
                }
            }
            finally
            {
                if (batch != null)
                {
                    batch.Dispose();
                    batch = null;
                }
                base.Disconnect();
            }
        }

        protected override void OnBeforeCallback()
        {
            this.Check(this.ReadLine());
        }

        // What RemoteMessage calls: log a written command, log a read, log an error, the current
        // stream (replaced after TLS), and whether the server gave unique ids.
        internal void LogCommand(long size, string text)
        {
            this.LogWrite(size, text);
        }

        internal void LogReply(long size, string text)
        {
            this.LogRead(size, text);
        }

        internal void LogFailure(string text, Exception x)
        {
            this.LogError(text, x);
        }

        internal ForwardingStream GetStream()
        {
            return this.Stream;
        }

        internal bool HasUids()
        {
            return hasUids;
        }

        private void Command(string line)
        {
            this.Send(line);
            this.Check(this.ReadLine());
        }

        // A reply whose first word is not +OK becomes a ReplyException.
        private void Check(string reply)
        {
            if (!IsOk(reply))
            {
                throw new ReplyException(reply);
            }
        }

        private static bool IsOk(string reply)
        {
            return string.Equals(reply.Split(new char[]{' '}, 2)[0], LookupTables.StringAt771(), StringComparison.InvariantCultureIgnoreCase);
        }

        // Reads the lines of a multi-line reply up to the lone ".".
        private string[] ReadList()
        {
            MemoryStream data = new MemoryStream();
            ForwardingStream.BodyCopier copier = new ForwardingStream.BodyCopier(data, long.MaxValue, ReportLevel.Compact);
            this.Stream.ReadPeriodTerminated(copier, false);
            if (copier.GetError() != null)
            {
                throw copier.GetError();
            }

            return this.Stream.Encoding.GetString(data.ToArray()).Split(new string[]{LookupTables.ao()}, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
