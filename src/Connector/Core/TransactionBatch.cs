using System.Collections;
using System.Collections.Generic;
using App.Views;

namespace Connector.Core
{
    /// <summary>
    /// POP3 mailmessage collection.
    /// </summary>
    public class TransactionBatch : IEnumerable, System.IDisposable
    {
        private Pop3Client client = null;

        private bool disposed = false;

        /// <summary>
        /// Kept in listing order, so index i holds the message with sequence number i + 1. Dispose
        /// sets this to null.
        /// </summary>
        private List<RemoteMessage> messages = null;

        internal TransactionBatch(Pop3Client client)
        {
            this.client = client;
            this.messages = new List<RemoteMessage>();
        }

        public void Dispose()
        {
            if (this.disposed == true)
            {
                return;
            }

            // Marked first so that a repeated Dispose returns early. Each message is then released
            // and throws ObjectDisposedException from then on.
            this.disposed = true;
            foreach (RemoteMessage message in this.messages)
            {
                message.Release();
            }

            this.messages = null;
        }

        internal void AddMessage(int size)
        {
            // Sequence numbers come from list position, so calls must follow the server listing:
            // the third call creates message 3.
            this.messages.Add(new RemoteMessage(this.client, messages.Count + 1, size));
        }

        /// <summary>
        /// Gets a enumerator that can be used to iterate through the POP3 mailmessages collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (this.disposed == true)
            {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }

            return this.messages.GetEnumerator();
        }

        /// <summary>
        /// Gets POP3 mailbox size in bytes.
        /// </summary>
        public long TotalLength()
        {
            if (this.disposed == true)
            {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }

            // Summed in a long because int sizes can exceed int.MaxValue together, for example two
            // messages of 1.5e9 bytes each.
            long total = 0;
            for (int i = 0; i < this.messages.Count; i++)
            {
                total += this.messages[i].Length();
            }

            return total;
        }

        /// <summary>
        /// Gets number of messages in this mailbox.
        /// </summary>
        public int Count()
        {
            if (this.disposed == true)
            {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }

            return messages.Count;
        }

        /// <summary>
        /// Gets the specified messages.
        /// </summary>
        public RemoteMessage this[int index]
        {
            get
            {
                if (this.disposed == true)
                {
                    throw new System.ObjectDisposedException(this.GetType().Name);
                }

                // The index is zero-based while GetSequenceNumber() is one-based, so
                // this[0].GetSequenceNumber() is 1.
                if (index < 0 || index >= messages.Count)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                return messages[index];
            }
        }

        /// <summary>
        /// Gets the specified message or null if message with specified uid doesn't exist in mailbox.
        /// <para>This method throws exception, if POP3 server doesn't support unique ids.</para>
        /// </summary>
        /// <param name="uid">Message UID.</param>
        public RemoteMessage this[string uid]
        {
            get
            {
                if (this.disposed == true)
                {
                    throw new System.ObjectDisposedException(this.GetType().Name);
                }

                if (client.HasUids() == false)
                {
                    throw new System.NotSupportedException();
                }

                // A linear search with an ordinal, case-sensitive comparison. The first match
                // wins, and null means no match.
                for (int i = 0; i < this.messages.Count; i++)
                {
                    if (this.messages[i].GetUid() == uid)
                    {
                        return this.messages[i];
                    }
                }

                return null;
            }
        }
    }
}
