/*
 * Models one message of a POP3 mailbox by its sequence number, size, uid and deletion flag, and
 * runs server commands for it through three nested senders. TextSender marks the message for
 * deletion, StreamSender copies the whole message, and RangeSender copies the header plus a number
 * of body lines into a caller's stream. Each sender writes one command on the client's stream,
 * reads the status line, for reads copies the following data, then moves to Both and raises
 * completed. The blocking methods start a sender and wait on a ManualResetEvent. Release, called
 * from TransactionBatch.Dispose, ends the object's use.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

using App.MailRules;
using App.Views;
using Lookup;

namespace Connector.Core
{
    /// <summary>
    /// POP3 message.
    /// </summary>
    public class RemoteMessage
    {
        /// <summary>
        /// One-based position in the mailbox; TransactionBatch.AddMessage passes Count + 1, and
        /// every sender puts it into its command text.
        /// </summary>
        private int sequenceNumber = 1;

        /// <summary>
        /// Copied into each sender by its Start method, which uses it for the stream and for
        /// logging; Release sets it to null.
        /// </summary>
        private Pop3Client client;

        /// <summary>
        /// Size in bytes given at construction; Length returns it and TransactionBatch.TotalLength
        /// adds these values up.
        /// </summary>
        private int size;

        /// <summary>
        /// Set to true by TextSender when the server accepts the command, or by
        /// SetMarkedForDeletion; while true, every read method throws InvalidOperationException.
        /// </summary>
        private bool markedForDeletion = false;

        /// <summary>
        /// Set only by Release. After that, every public method of this class except IsDisposed
        /// throws ObjectDisposedException.
        /// </summary>
        private bool disposed = false;

        private string uid = LookupTables.c();

        /// <summary>
        /// Only TransactionBatch creates messages in the shown code, one per AddMessage call, in
        /// mailbox order.
        /// </summary>
        internal RemoteMessage(Pop3Client client, int sequenceNumber, int size)
        {
            this.client = client;
            this.sequenceNumber = sequenceNumber;
            this.size = size;
        }

        /// <summary>
        /// Deletes this message from POP3 mailbox.
        /// </summary>
        /// <param name="timeout">Operation timeout in milliseconds. Value -1 means to wait infinite.</param>
        public void MarkForDeletion(int timeout = -1)
        {
            // The disposed check comes first because IsMarkedForDeletion itself throws on a
            // disposed message.
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // A message that is already marked returns quietly here, while StartMarkForDeletion throws
            // for it. Repeating this call therefore does nothing more.
            if (this.IsMarkedForDeletion())
            {
                return;
            }

            // The using block disposes the sender on every exit path, including the timeout throw,
            // which stops later callbacks from changing its state.
            using (TextSender query = new TextSender())
            {
                // Signalled either by the completed handler or directly below when Start reports
                // there is nothing to wait for.
                ManualResetEvent done = new ManualResetEvent(false);
                try
                {
                    // The handler must be added before the command starts, because the reply can
                    // arrive on another thread before StartMarkForDeletion returns.
                    query.AddCompleted(delegate
                    {
                        done.Set();
                    }
                    );
                    // A false return means the sender already reached Both without raising
                    // completed, so the event is set here instead; the two paths never both fire
                    // for one run.
                    if (this.StartMarkForDeletion(query) == false)
                    {
                        done.Set();
                    }

                    // A timeout of -1 waits without limit. On timeout the using block disposes the
                    // query, which clears completed and client, so a late reply raises nothing
                    // and is only read.
                    if (done.WaitOne(timeout) == false)
                    {
                        // The timeout surfaces as InvalidOperationException; the server may still
                        // apply the command after this point.
                        throw new InvalidOperationException(LookupTables.aQ());
                    }

                    // Close releases the wait handle on the normal path; the finally block
                    // disposes it again when an exception skips this line.
                    done.Close();
                    // GetLastError is valid here because completion means the sender is in Both. A
                    // ReplyException carries the server's status line.
                    if (query.GetLastError() != null)
                    {
                        throw query.GetLastError();
                    }
                }
                finally
                {
                    if (done != null)
                    {
                        done.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Starts deleting this message from Pop3 mailbox.
        /// If method returns false, then there is no need to wait for operation completion what
        /// means that you must not subscribe to the completed handler and operation status check is not needed.
        /// </summary>
        /// <param name="query">Asynchronous operation object.</param>
        /// <returns>Returns true if the operation is started, false when there is no need to wait.</returns>
        public bool StartMarkForDeletion(TextSender query)
        {
            // Same guard order as the other Start methods: disposed, already marked, null query,
            // then query state.
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Unlike MarkForDeletion, a message that is already marked is an error here.
            if (this.IsMarkedForDeletion())
            {
                // Unlike MarkForDeletion, a message that is already marked is rejected here rather
                // than ignored.
                throw new InvalidOperationException(LookupTables.aq());
            }

            if (query == null)
            {
                throw new ArgumentNullException(LookupTables.aR());
            }

            // A sender is accepted only while its state is Incoming. Start moves it to Outgoing
            // and then Both, and Dispose moves it to None, so a sender that has already run or
            // been disposed is refused here.
            if (query.GetDirection() != Direction.Incoming)
            {
                throw new ArgumentException(LookupTables.ar(), LookupTables.aR());
            }

            // Returns true only when the command is still running and completed will be raised
            // later.
            return query.Start(this);
        }

        /// <summary>
        /// Gets message header as string.
        /// </summary>
        public string ReadHeaderText()
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            // Decodes with Encoding.Default, so non-ASCII header bytes can come out differently
            // from one platform to another; ReadHeaderBytes gives the raw bytes.
            return Encoding.Default.GetString(this.ReadHeaderBytes());
        }

        /// <summary>
        /// Gets message header as byte[].
        /// </summary>
        public byte[] ReadHeaderBytes()
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            MemoryStream buffer = new MemoryStream();
            // Zero body lines makes ReadTopTo fetch only the header. The whole header is buffered
            // in memory before the array is copied out.
            this.ReadTopTo(buffer, 0);

            return buffer.ToArray();
        }

        /// <summary>
        /// Gets message header by writing it to the specified stream.
        /// </summary>
        /// <param name="stream">Stream where data is written.</param>
        public void ReadHeaderTo(Stream stream)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (stream == null)
            {
                // The stream is checked before the deletion flag, so a null stream on a marked
                // message reports ArgumentNullException.
                throw new ArgumentNullException(LookupTables.@as());
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            this.ReadTopTo(stream, 0);
        }

        /// <summary>
        /// Gets message data as byte[].
        /// </summary>
        public byte[] ReadAllBytes()
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            MemoryStream buffer = new MemoryStream();
            // ReadAllTo repeats the disposed and deletion checks; the full message is held in
            // memory, then copied again by ToArray.
            this.ReadAllTo(buffer);

            return buffer.ToArray();
        }

        /// <summary>
        /// Gets message data by writing data to the specified stream.
        /// </summary>
        /// <param name="stream">Stream where data is written.</param>
        public void ReadAllTo(Stream stream)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.@as());
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            // The sender writes into the caller's stream as data arrives. Its Dispose only drops
            // its reference and does not close that stream.
            using (StreamSender query = new StreamSender(stream))
            {
                ManualResetEvent done = new ManualResetEvent(false);
                try
                {
                    // Added before StartReadAll for the same reason as in MarkForDeletion:
                    // completion can happen on another thread before the start call returns.
                    query.AddCompleted(delegate
                    {
                        done.Set();
                    }
                    );
                    // A false return means the run ended during Start, usually with an error
                    // stored in the query, and completed will not be raised.
                    if (this.StartReadAll(query) == false)
                    {
                        done.Set();
                    }

                    // Unlike MarkForDeletion, this waits without a timeout.
                    done.WaitOne();
                    done.Close();
                    // On a server refusal the error is a ReplyException; any bytes already written
                    // to the caller's stream stay there.
                    if (query.GetLastError() != null)
                    {
                        throw query.GetLastError();
                    }
                }
                finally
                {
                    if (done != null)
                    {
                        done.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Starts getting message data.
        /// <para>
        /// If method returns false, then there is no need to wait for operation completion what
        /// means that you must not subscribe to the completed handler and operation status check is not needed.
        /// </para>
        /// </summary>
        /// <param name="query">Asynchronous operation object.</param>
        /// <returns>Returns true if the operation is started, false when there is no need to wait.</returns>
        public bool StartReadAll(StreamSender query)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (this.IsMarkedForDeletion())
            {
                // Uses the same message text as StartMarkForDeletion, which differs from the one
                // the blocking read methods use for a marked message.
                throw new InvalidOperationException(LookupTables.aq());
            }

            if (query == null)
            {
                throw new ArgumentNullException(LookupTables.aR());
            }

            if (query.GetDirection() != Direction.Incoming)
            {
                throw new ArgumentException(LookupTables.ar(), LookupTables.aR());
            }

            // Returns true while the retrieve command is still in progress.
            return query.Start(this);
        }

        /// <summary>
        /// Gets message header and specified number of message body lines as byte[].
        /// </summary>
        /// <param name="bodyLines">Number of message body lines to get.</param>
        public byte[] ReadTopBytes(int bodyLines)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Zero is allowed and means header only; RangeSender's constructor repeats this range
            // check.
            if (bodyLines < 0)
            {
                throw new ArgumentException(LookupTables.aT());
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            MemoryStream buffer = new MemoryStream();
            // Buffers the header and the requested body lines in memory. For example,
            // ReadTopBytes(5) returns the header plus up to five body lines.
            this.ReadTopTo(buffer, bodyLines);

            return buffer.ToArray();
        }

        /// <summary>
        /// Gets message header and specified number of body lines to the specified stream.
        /// </summary>
        /// <param name="stream">Stream where data is written.</param>
        /// <param name="bodyLines">Number of message body lines to get.</param>
        public void ReadTopTo(Stream stream, int bodyLines)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.@as());
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aS());
            }

            // The sender's constructor checks bodyLines again, so a negative count fails even if
            // this method's check is bypassed.
            using (RangeSender query = new RangeSender(stream, bodyLines))
            {
                ManualResetEvent done = new ManualResetEvent(false);
                try
                {
                    query.AddCompleted(delegate
                    {
                        done.Set();
                    }
                    );
                    if (this.StartReadTop(query) == false)
                    {
                        done.Set();
                    }

                    // Like ReadAllTo, this has no timeout, so a server that never finishes its
                    // reply blocks the caller.
                    done.WaitOne();
                    done.Close();
                    if (query.GetLastError() != null)
                    {
                        throw query.GetLastError();
                    }
                }
                finally
                {
                    if (done != null)
                    {
                        done.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Starts getting specified number of message body lines.
        /// <para>
        /// If method returns false, then there is no need to wait for operation completion what
        /// means that you must not subscribe to the completed handler and operation status check is not needed.
        /// </para>
        /// </summary>
        /// <param name="query">Asynchronous operation object.</param>
        /// <returns>Returns true if the operation is started, false when there is no need to wait.</returns>
        public bool StartReadTop(RangeSender query)
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (this.IsMarkedForDeletion())
            {
                throw new InvalidOperationException(LookupTables.aq());
            }

            if (query == null)
            {
                throw new ArgumentNullException(LookupTables.aR());
            }

            if (query.GetDirection() != Direction.Incoming)
            {
                throw new ArgumentException(LookupTables.ar(), LookupTables.aR());
            }

            // Returns true while the top command is still in progress.
            return query.Start(this);
        }

        /// <summary>
        /// Can be called more than once; only the first call has an effect. Senders started before
        /// this keep their own copy of the client.
        /// </summary>
        internal void Release()
        {
            if (this.disposed == true)
            {
                return;
            }

            disposed = true;
            client = null;
        }

        /// <summary>
        /// Replaces the value GetUid reports; the shown code does not check it for null or
        /// duplicates.
        /// </summary>
        internal void SetUid(string value)
        {
            this.uid = value;
        }

        /// <summary>
        /// Also accepts false, which is the only shown way to clear the flag after a successful
        /// deletion command.
        /// </summary>
        internal void SetMarkedForDeletion(bool value)
        {
            this.markedForDeletion = value;
        }

        /// <summary>
        /// Gets if this object has been disposed.
        /// </summary>
        public bool IsDisposed()
        {
            return disposed;
        }

        /// <summary>
        /// Gets sequence number of this message. First message has sequence number 1.
        /// </summary>
        public int GetSequenceNumber()
        {
            // Senders call this while building their command, so a message released before Start
            // fails with ObjectDisposedException.
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            return sequenceNumber;
        }

        /// <summary>
        /// Gets unique id assigned to this message by the POP3 server.
        /// If the server doesn't support unique ids, then this method throws exception.
        /// </summary>
        public string GetUid()
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // The disposed check must come first because Release sets client to null.
            if (this.client.HasUids() == false)
            {
                throw new NotSupportedException(LookupTables.at());
            }

            // uid keeps its initial value until SetUid is called.
            return this.uid;
        }

        /// <summary>
        /// Gets message size in bytes.
        /// </summary>
        public int Length()
        {
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            return size;
        }

        /// <summary>
        /// Gets if this message is marked for deletion.
        /// </summary>
        public bool IsMarkedForDeletion()
        {
            // Every blocking read and start method calls this after its own disposed check.
            if (this.IsDisposed())
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            return this.markedForDeletion;
        }

        /// <summary>
        /// Runs one command against the owner's sequence number. It marks the message for deletion when
        /// the first word of the reply matches LookupTables.StringAt771(). The state moves to
        /// Outgoing, then to Both when the command finishes or fails, and to None on Dispose.
        /// </summary>
        public class TextSender : IDisposable, IStatusReporter
        {
            /// <summary>
            /// Moves Outgoing, then Both when the run ends, and None on Dispose. Once None,
            /// SetState ignores every further change.
            /// </summary>
            private Direction state;

            /// <summary>
            /// Guards state and started together so that Start and a completion on another thread
            /// agree on which side signals the end.
            /// </summary>
            private object syncRoot = new object();

            /// <summary>
            /// Holds the exception from whichever step failed; GetLastError hands it out only in
            /// the Both state.
            /// </summary>
            private Exception error;

            /// <summary>
            /// Needed so the reply handler can set the owner's deletion flag directly.
            /// </summary>
            private RemoteMessage message;

            /// <summary>
            /// Copied from the owner at Start and set to null by Dispose; the catch in
            /// OnCommandSent checks it for null.
            /// </summary>
            private Pop3Client client;

            /// <summary>
            /// Set under the lock once Start has finished its synchronous part. Until then,
            /// reaching Both does not raise completed.
            /// </summary>
            private bool started = false;

            /// <summary>
            /// Updated without locks by AddCompleted and RemoveCompleted; Dispose sets it to null
            /// so a late completion raises nothing.
            /// </summary>
            private EventHandler<SignalArgs<TextSender>> completed;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public TextSender()
            {
            }

            /// <summary>
            /// Releases all resources used by this object.
            /// </summary>
            public void Dispose()
            {
                // Calling Dispose again does nothing. Dispose does not cancel the write or read
                // already in progress on the client stream.
                if (state == Direction.None)
                {
                    return;
                }

                // None is set before the fields are cleared, so a callback running at the same
                // time can no longer change the state or raise completed.
                this.SetState(Direction.None);
                this.error = null;
                this.message = null;
                this.client = null;
                this.completed = null;
            }

            /// <summary>
            /// Reached only through StartMarkForDeletion, which has already checked the message and
            /// the sender's state.
            /// </summary>
            internal bool Start(RemoteMessage owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException(LookupTables.au());
                }

                this.message = owner;
                this.client = owner.client;
                // Outgoing is set before the write starts, so a completion that arrives quickly is
                // never overwritten.
                this.SetState(Direction.Outgoing);

                try
                {
                    // The command text is LookupTables.GetString770() plus the decimal sequence
                    // number plus LookupTables.ao(). client.LogCommand receives the byte count and the same
                    // text without the ao() part.
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(LookupTables.GetString770() + owner.GetSequenceNumber().ToString() + LookupTables.ao());
                    this.client.LogCommand(buffer.Length, LookupTables.GetString770() + owner.GetSequenceNumber().ToString());
                    // Returns at once; OnCommandSent runs when the write completes, possibly on
                    // another thread.
                    this.client.GetStream().BeginWrite(buffer, 0, buffer.Length, this.OnCommandSent, null);
                }
                catch (Exception x)
                {
                    // A failure during the synchronous part reaches Both while started is still
                    // false, so completed is not raised and Start returns false.
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }

                // If the whole run ended on another thread before this lock, state is already Both
                // and this returns false, so the caller signals the end itself. Otherwise
                // completed will be raised later, because started is now true.
                lock (this.syncRoot)
                {
                    started = true;

                    return state == Direction.Outgoing;
                }
            }

            /// <summary>
            /// Handlers run while syncRoot is held, so the final lock in Start waits until they
            /// return.
            /// </summary>
            private void SetState(Direction value)
            {
                if (state == Direction.None)
                {
                    return;
                }

                lock (this.syncRoot)
                {
                    state = value;

                    if (state == Direction.Both && started == true)
                    {
                        this.RaiseCompleted();
                    }
                }
            }

            private void OnCommandSent(System.IAsyncResult result)
            {
                try
                {
                    // EndWrite rethrows any write failure into the catch below, which ends the run
                    // with that error.
                    this.client.GetStream().EndWrite(result);

                    // The status line is read into an 8000-byte buffer with a Detailed report
                    // level.
                    ForwardingStream.ReplyReader reply = new ForwardingStream.ReplyReader(new ByteBuffer(8000), ReportLevel.Detailed);
                    reply.AddCompleted(new EventHandler<SignalArgs<ForwardingStream.ReplyReader>>(delegate
                    {
                        this.OnReplyRead(reply);
                    }
                    ));

                    // OnReplyRead runs either from the reader's completed handler or directly here
                    // when ReadLine returns true.
                    if (this.client.GetStream().ReadLine(reply, true))
                    {
                        this.OnReplyRead(reply);
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    // After a timeout Dispose has cleared client, and a late callback only ends.
                    if (this.client != null)
                    {
                        this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    }
                    this.SetState(Direction.Both);
                }
            }

            private void OnReplyRead(ForwardingStream.ReplyReader reply)
            {
                try
                {
                    // A read failure is stored as the run's error and ends the run without
                    // touching the deletion flag.
                    if (reply.GetError() != null)
                    {
                        this.error = reply.GetError();
                        this.client.LogFailure(LookupTables.GetString471() + reply.GetError().Message, reply.GetError());
                        this.SetState(Direction.Both);
                    }
                    else
                    {
                        this.client.LogReply(reply.GetBytesRead(), reply.GetLine());
                        // Only the first word is compared, ignoring case. For example, Split with
                        // a count of 2 turns the line "w1 w2 w3" into "w1" and "w2 w3", and only
                        // "w1" is checked.
                        if (string.Equals(reply.GetLine().Split(new char[]{' '}, 2)[0], LookupTables.StringAt771(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // markedForDeletion is set before the state change, so a waiter woken by
                            // completed already sees the message as marked.
                            message.markedForDeletion = true;
                            this.SetState(Direction.Both);
                        }
                        else
                        {
                            // Any other first word ends the run with a ReplyException built from
                            // the whole line, which splits it into a status code and text.
                            this.error = new ReplyException(reply.GetLine());
                            this.SetState(Direction.Both);
                        }
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    if (this.client != null)
                    {
                        this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    }
                    this.SetState(Direction.Both);
                }

                // Runs after both the success and failure paths, so the reader is released however
                // the line was handled.
                reply.Dispose();
            }

            /// <summary>
            /// Gets query state.
            /// </summary>
            public Direction GetDirection()
            {
                return state;
            }

            /// <summary>
            /// Gets error or null if not error.
            /// </summary>
            public Exception GetLastError()
            {
                // Throws ObjectDisposedException after Dispose and InvalidOperationException while
                // the run is still going; a null result means success.
                if (state == Direction.None)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                else if (state != Direction.Both)
                {
                    throw new InvalidOperationException(LookupTables.StringAt772());
                }

                return this.error;
            }

            /// <summary>
            /// Adds a handler called when the asynchronous operation has completed.
            /// The handler is called only if the start method returns true.
            /// </summary>
            public void AddCompleted(EventHandler<SignalArgs<TextSender>> value)
            {
                // Compare-and-swap loop: if another thread changed completed between the read and
                // the swap, the combine is retried with the new value. Delegate.Combine with a
                // null list returns the handler alone.
                EventHandler<SignalArgs<TextSender>> current = completed;
                EventHandler<SignalArgs<TextSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<TextSender>> combined = (EventHandler<SignalArgs<TextSender>>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref completed, combined, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Removes a handler added by <see cref="AddCompleted"/>.
            /// </summary>
            public void RemoveCompleted(EventHandler<SignalArgs<TextSender>> value)
            {
                // Same retry loop as AddCompleted; Delegate.Remove removes the last matching
                // entry, so a handler added twice needs two removals.
                EventHandler<SignalArgs<TextSender>> current = completed;
                EventHandler<SignalArgs<TextSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<TextSender>> remaining = (EventHandler<SignalArgs<TextSender>>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref completed, remaining, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Called only from SetState, inside the lock, when the state becomes Both after Start
            /// has finished.
            /// </summary>
            private void RaiseCompleted()
            {
                if (this.completed != null)
                {
                    this.completed(this, new SignalArgs<TextSender>(this));
                }
            }
        }

        /// <summary>
        /// Runs the retrieve-all command for one message. When the status line's first word matches
        /// LookupTables.StringAt771(), it copies the following data into the caller's stream, and
        /// reaches Both only after that copy ends. Its state, locking and completed rules are the
        /// same as TextSender's.
        /// </summary>
        public class StreamSender : IDisposable, IStatusReporter
        {
            private Direction state;

            private object syncRoot = new object();

            private Exception error;

            private RemoteMessage message;

            private Pop3Client client;

            private bool started = false;

            /// <summary>
            /// Caller-owned target for the message data; Dispose only drops the reference.
            /// </summary>
            private Stream stream;

            private EventHandler<SignalArgs<StreamSender>> completed;

            /// <summary>
            /// Default constructor.
            /// </summary>
            /// <param name="stream">Stream where to store data.</param>
            public StreamSender(Stream stream)
            {
                // The stream is checked here, so a null target fails before any command is sent.
                if (stream == null)
                {
                    throw new ArgumentNullException(LookupTables.av());
                }

                this.stream = stream;
            }

            /// <summary>
            /// Releases all resources used by this object.
            /// </summary>
            public void Dispose()
            {
                if (state == Direction.None)
                {
                    return;
                }

                // As in TextSender, moving to None first stops late callbacks from changing the
                // state or raising completed.
                this.SetState(Direction.None);
                this.error = null;
                this.message = null;
                this.client = null;
                this.stream = null;
                this.completed = null;
            }

            internal bool Start(RemoteMessage owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException(LookupTables.au());
                }

                this.message = owner;
                // Unlike TextSender, this sender does not change the message's deletion flag.
                this.client = owner.client;
                this.SetState(Direction.Outgoing);

                try
                {
                    // Command text is LookupTables.StringAt773(), then the decimal sequence
                    // number, then LookupTables.ao(); the log gets the same text without the ao()
                    // part.
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(LookupTables.StringAt773() + owner.GetSequenceNumber().ToString() + LookupTables.ao());
                    this.client.LogCommand(buffer.Length, LookupTables.StringAt773() + owner.GetSequenceNumber().ToString());
                    this.client.GetStream().BeginWrite(buffer, 0, buffer.Length, this.OnCommandSent, null);
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }

                lock (this.syncRoot)
                {
                    started = true;

                    // Same rule as TextSender.Start: true only while the command is still running,
                    // and completed will then follow.
                    return this.state == Direction.Outgoing;
                }
            }

            private void SetState(Direction value)
            {
                if (state == Direction.None)
                {
                    return;
                }

                lock (this.syncRoot)
                {
                    state = value;

                    if (state == Direction.Both && started == true)
                    {
                        this.RaiseCompleted();
                    }
                }
            }

            private void OnCommandSent(System.IAsyncResult result)
            {
                try
                {
                    this.client.GetStream().EndWrite(result);

                    // The status line comes first; the message data is read only after OnReplyRead
                    // accepts it.
                    ForwardingStream.ReplyReader reply = new ForwardingStream.ReplyReader(new ByteBuffer(8000), ReportLevel.Detailed);
                    reply.AddCompleted(new EventHandler<SignalArgs<ForwardingStream.ReplyReader>>(delegate
                    {
                        this.OnReplyRead(reply);
                    }
                    ));

                    // OnReplyRead runs either from the completed handler or directly here when
                    // ReadLine returns true.
                    if (this.client.GetStream().ReadLine(reply, true))
                    {
                        this.OnReplyRead(reply);
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }
            }

            private void OnReplyRead(ForwardingStream.ReplyReader reply)
            {
                try
                {
                    if (reply.GetError() != null)
                    {
                        this.error = reply.GetError();
                        this.client.LogFailure(LookupTables.GetString471() + reply.GetError().Message, reply.GetError());
                        this.SetState(Direction.Both);
                    }
                    else
                    {
                        this.client.LogReply(reply.GetBytesRead(), reply.GetLine());
                        if (string.Equals(reply.GetLine().Split(new char[]{' '}, 2)[0], LookupTables.StringAt771(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Int64.MaxValue sets no practical cap on the bytes copied, so the
                            // message size is not enforced here.
                            ForwardingStream.BodyCopier copier = new ForwardingStream.BodyCopier(this.stream, Int64.MaxValue, ReportLevel.Compact);
                            copier.AddCompleted(new EventHandler<SignalArgs<ForwardingStream.BodyCopier>>(delegate
                            {
                                this.OnBodyCopied(copier);
                            }
                            ));

                            // OnBodyCopied runs either from the copier's completed handler or
                            // directly here when ReadPeriodTerminated returns true.
                            if (this.client.GetStream().ReadPeriodTerminated(copier, true))
                            {
                                this.OnBodyCopied(copier);
                            }
                        }
                        else
                        {
                            // On a refusal no data is read and the caller's stream is left
                            // untouched.
                            this.error = new ReplyException(reply.GetLine());
                            this.SetState(Direction.Both);
                        }
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }

                // The line reader is released once the status line has been handled, even while
                // the copier may still be running.
                reply.Dispose();
            }

            private void OnBodyCopied(ForwardingStream.BodyCopier copier)
            {
                try
                {
                    // A copy failure ends the run with that error; bytes already written stay in
                    // the caller's stream.
                    if (copier.GetError() != null)
                    {
                        this.error = copier.GetError();
                        this.client.LogFailure(LookupTables.GetString471() + copier.GetError().Message, copier.GetError());
                        this.SetState(Direction.Both);
                    }
                    else
                    {
                        // The log entry gets the copied byte count and a summary text built around
                        // that count.
                        this.client.LogReply(copier.GetBytesCopied(), LookupTables.StringAt774() + copier.GetBytesCopied().ToString() + LookupTables.StringAt775());
                        this.SetState(Direction.Both);
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }
            }

            /// <summary>
            /// Gets query state.
            /// </summary>
            public Direction GetDirection()
            {
                return state;
            }

            /// <summary>
            /// Gets error or null if not error.
            /// </summary>
            public Exception GetLastError()
            {
                // Valid only in Both; a null result means the whole message was copied.
                if (state == Direction.None)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                else if (state != Direction.Both)
                {
                    throw new InvalidOperationException(LookupTables.StringAt772());
                }

                return error;
            }

            /// <summary>
            /// Adds a handler called when the asynchronous operation has completed.
            /// The handler is called only if the start method returns true.
            /// </summary>
            public void AddCompleted(EventHandler<SignalArgs<StreamSender>> value)
            {
                // Same compare-and-swap retry as TextSender.AddCompleted.
                EventHandler<SignalArgs<StreamSender>> current = completed;
                EventHandler<SignalArgs<StreamSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<StreamSender>> combined = (EventHandler<SignalArgs<StreamSender>>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref completed, combined, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Removes a handler added by <see cref="AddCompleted"/>.
            /// </summary>
            public void RemoveCompleted(EventHandler<SignalArgs<StreamSender>> value)
            {
                // Same retry loop; Delegate.Remove takes out the last matching entry.
                EventHandler<SignalArgs<StreamSender>> current = completed;
                EventHandler<SignalArgs<StreamSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<StreamSender>> remaining = (EventHandler<SignalArgs<StreamSender>>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref completed, remaining, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Called only from SetState under the lock, once the state becomes Both after Start
            /// has finished.
            /// </summary>
            private void RaiseCompleted()
            {
                if (this.completed != null)
                {
                    this.completed(this, new SignalArgs<StreamSender>(this));
                }
            }
        }

        /// <summary>
        /// Runs the top command for one message, asking for the header plus bodyLines body lines.
        /// It follows the same sequence as StreamSender: send the command, read the status line,
        /// copy the following data into the caller's stream, then reach Both.
        /// </summary>
        public class RangeSender : IDisposable, IStatusReporter
        {
            private Direction state;

            private object syncRoot = new object();

            private Exception error;

            private RemoteMessage message;

            private Pop3Client client;

            private bool started = false;

            private Stream stream;

            /// <summary>
            /// Zero or more, as the constructor enforces; zero asks for the header alone.
            /// </summary>
            private int bodyLines;

            private EventHandler<SignalArgs<RangeSender>> completed;

            /// <summary>
            /// Default constructor.
            /// </summary>
            /// <param name="stream">Stream where to store data.</param>
            /// <param name="bodyLines">Number of message body lines to get.</param>
            public RangeSender(Stream stream, int bodyLines)
            {
                if (stream == null)
                {
                    throw new ArgumentNullException(LookupTables.av());
                }
                else if (bodyLines < 0)
                {
                    // Reports the bodyLines argument name, unlike RemoteMessage.ReadTopBytes,
                    // whose ArgumentException has no parameter name.
                    throw new ArgumentException(LookupTables.aT(), LookupTables.StringAt776());
                }

                this.stream = stream;
                this.bodyLines = bodyLines;
            }

            /// <summary>
            /// Releases all resources used by this object.
            /// </summary>
            public void Dispose()
            {
                if (state == Direction.None)
                {
                    return;
                }

                // As in the other senders, moving to None first makes later callbacks leave the
                // state unchanged.
                this.SetState(Direction.None);
                this.error = null;
                this.message = null;
                this.client = null;
                this.stream = null;
                this.completed = null;
            }

            internal bool Start(RemoteMessage owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException(LookupTables.au());
                }

                this.message = owner;
                this.client = owner.client;
                this.SetState(Direction.Outgoing);

                try
                {
                    // For sequence number 3 and bodyLines 0, the text is
                    // LookupTables.StringAt777() + "3" + LookupTables.aO() + "0" +
                    // LookupTables.ao(); the logged form leaves out the final ao() part.
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(LookupTables.StringAt777() + owner.GetSequenceNumber().ToString() + LookupTables.aO() + bodyLines.ToString() + LookupTables.ao());
                    this.client.LogCommand(buffer.Length, LookupTables.StringAt777() + owner.GetSequenceNumber().ToString() + LookupTables.aO() + bodyLines.ToString());
                    this.client.GetStream().BeginWrite(buffer, 0, buffer.Length, this.OnCommandSent, null);
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }

                lock (syncRoot)
                {
                    started = true;

                    // True only while the command is still running; a synchronous failure gives
                    // false, and completed is not raised.
                    return state == Direction.Outgoing;
                }
            }

            private void SetState(Direction value)
            {
                if (state == Direction.None)
                {
                    return;
                }

                lock (this.syncRoot)
                {
                    state = value;

                    if (state == Direction.Both && started == true)
                    {
                        this.RaiseCompleted();
                    }
                }
            }

            private void OnCommandSent(System.IAsyncResult result)
            {
                try
                {
                    this.client.GetStream().EndWrite(result);

                    // The status line is read first, into an 8000-byte buffer, before any header
                    // or body data.
                    ForwardingStream.ReplyReader reply = new ForwardingStream.ReplyReader(new ByteBuffer(8000), ReportLevel.Detailed);
                    reply.AddCompleted(new EventHandler<SignalArgs<ForwardingStream.ReplyReader>>(delegate
                    {
                        this.OnReplyRead(reply);
                    }
                    ));

                    // OnReplyRead runs either from the completed handler or directly here when
                    // ReadLine returns true.
                    if (this.client.GetStream().ReadLine(reply, true))
                    {
                        this.OnReplyRead(reply);
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }
            }

            private void OnReplyRead(ForwardingStream.ReplyReader reply)
            {
                try
                {
                    if (reply.GetError() != null)
                    {
                        this.error = reply.GetError();
                        this.client.LogFailure(LookupTables.GetString471() + reply.GetError().Message, reply.GetError());
                        this.SetState(Direction.Both);
                    }
                    else
                    {
                        this.client.LogReply(reply.GetBytesRead(), reply.GetLine());
                        // The same first-word comparison as the other senders decides whether the
                        // data that follows is copied.
                        if (string.Equals(reply.GetLine().Split(new char[]{' '}, 2)[0], LookupTables.StringAt771(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // No byte limit is applied beyond Int64.MaxValue; how much arrives
                            // depends on the server's reply to the line count.
                            ForwardingStream.BodyCopier copier = new ForwardingStream.BodyCopier(this.stream, Int64.MaxValue, ReportLevel.Compact);
                            copier.AddCompleted(new EventHandler<SignalArgs<ForwardingStream.BodyCopier>>(delegate
                            {
                                this.OnBodyCopied(copier);
                            }
                            ));

                            // OnBodyCopied runs either from the copier's completed handler or
                            // directly here when ReadPeriodTerminated returns true.
                            if (this.client.GetStream().ReadPeriodTerminated(copier, true))
                            {
                                this.OnBodyCopied(copier);
                            }
                        }
                        else
                        {
                            // A refusal ends the run with a ReplyException and leaves the caller's
                            // stream untouched.
                            this.error = new ReplyException(reply.GetLine());
                            this.SetState(Direction.Both);
                        }
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }

                // Released once the status line has been handled, whether the copy started or not.
                reply.Dispose();
            }

            private void OnBodyCopied(ForwardingStream.BodyCopier copier)
            {
                try
                {
                    if (copier.GetError() != null)
                    {
                        this.error = copier.GetError();
                        this.client.LogFailure(LookupTables.GetString471() + copier.GetError().Message, copier.GetError());
                        this.SetState(Direction.Both);
                    }
                    else
                    {
                        // Logs the copied byte count, then ends the run with a null error.
                        this.client.LogReply(copier.GetBytesCopied(), LookupTables.StringAt774() + copier.GetBytesCopied().ToString() + LookupTables.StringAt775());
                        this.SetState(Direction.Both);
                    }
                }
                catch (Exception x)
                {
                    this.error = x;
                    this.client.LogFailure(LookupTables.GetString471() + x.Message, x);
                    this.SetState(Direction.Both);
                }
            }

            /// <summary>
            /// Gets query state.
            /// </summary>
            public Direction GetDirection()
            {
                // Not guarded; returns None after Dispose.
                return state;
            }

            /// <summary>
            /// Gets error or null if not error.
            /// </summary>
            public Exception GetLastError()
            {
                // Valid only in Both; a null result means the header and the requested lines were
                // copied.
                if (state == Direction.None)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                else if (state != Direction.Both)
                {
                    throw new InvalidOperationException(LookupTables.StringAt772());
                }

                return error;
            }

            /// <summary>
            /// Adds a handler called when the asynchronous operation has completed.
            /// The handler is called only if the start method returns true.
            /// </summary>
            public void AddCompleted(EventHandler<SignalArgs<RangeSender>> value)
            {
                // Same compare-and-swap retry as the other senders' AddCompleted.
                EventHandler<SignalArgs<RangeSender>> current = completed;
                EventHandler<SignalArgs<RangeSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<RangeSender>> combined = (EventHandler<SignalArgs<RangeSender>>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref completed, combined, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Removes a handler added by <see cref="AddCompleted"/>.
            /// </summary>
            public void RemoveCompleted(EventHandler<SignalArgs<RangeSender>> value)
            {
                // Same retry loop; Delegate.Remove takes out the last matching entry.
                EventHandler<SignalArgs<RangeSender>> current = completed;
                EventHandler<SignalArgs<RangeSender>> previous;

                do
                {
                    previous = current;
                    EventHandler<SignalArgs<RangeSender>> remaining = (EventHandler<SignalArgs<RangeSender>>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref completed, remaining, previous);
                }
                while ((object)current != (object)previous);
            }

            /// <summary>
            /// Called only from SetState under the lock, once the state becomes Both after Start
            /// has finished.
            /// </summary>
            private void RaiseCompleted()
            {
                if (this.completed != null)
                {
                    this.completed(this, new SignalArgs<RangeSender>(this));
                }
            }
        }
    }
}
