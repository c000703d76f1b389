using System;
using System.IO;
using System.Text;
using Connector.Core;

namespace App.MailRules
{
    /// <summary>
    /// Buffered, line-oriented stream over a socket, SSL or memory stream. Reads that the buffer
    /// can serve don't touch the source.
    /// </summary>
    public class ForwardingStream : Stream
    {
        private const int BufferSize = 32000;

        private Stream source;
        private bool isOwner;
        private Encoding encoding = Encoding.UTF8;
        private DateTime lastActivity = DateTime.Now;
        private readonly byte[] buffer = new byte[BufferSize];
        private int offset;
        private int count;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="source">Stream to wrap.</param>
        /// <param name="owner">Specifies if disposing this stream closes the source.</param>
        public ForwardingStream(Stream source, bool owner)
        {
            if (source == null)
            {
                throw new ArgumentNullException(Lookup.LookupTables.av());
            }

            this.source = source;
            this.isOwner = owner;
        }

        /// <summary>
        /// Gets the wrapped stream.
        /// </summary>
        public Stream SourceStream
        {
            get { return source; }
        }

        /// <summary>
        /// Gets or sets if disposing this stream closes the source.
        /// </summary>
        public bool IsOwner
        {
            get { return isOwner; }
            set { isOwner = value; }
        }

        /// <summary>
        /// Gets or sets the encoding of text lines.
        /// </summary>
        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        /// <summary>
        /// Gets the time of the last read or write.
        /// </summary>
        public DateTime LastActivity
        {
            get { return lastActivity; }
        }

        /// <summary>
        /// Gets the buffer size, the block size for copies out of this stream.
        /// </summary>
        public int GetBufferSize()
        {
            return BufferSize;
        }

        /// <summary>
        /// Writes the line and CRLF.
        /// </summary>
        /// <returns>Returns the number of bytes written.</returns>
        public int WriteLine(string line)
        {
            byte[] data = encoding.GetBytes(line + Lookup.LookupTables.ao());
            Write(data, 0, data.Length);

            return data.Length;
        }

        /// <summary>
        /// Reads one line. Returns true when the read finished at once; false when it goes on
        /// and the reader's completion handler will be raised.
        /// </summary>
        public bool ReadLine(ReplyReader op, bool async)
        {
            return Run(op, async);
        }

        /// <summary>
        /// Copies a period-terminated body. Returns true when the copy finished at once; false
        /// when it goes on and the copier's completion handler will be raised.
        /// </summary>
        public bool ReadPeriodTerminated(BodyCopier op, bool async)
        {
            return Run(op, async);
        }

        private bool Run(LineOperation op, bool async)
        {
            try
            {
                while (!op.Consume(this))
                {
                    if (async)
                    {
                        source.BeginRead(buffer, 0, buffer.Length, OnFilled, op);
                        return false;
                    }
                    if (Fill(source.Read(buffer, 0, buffer.Length)))
                    {
                        op.SetEnd();
                    }
                }
            }
            catch (Exception x)
            {
                op.SetError(x);
            }

            return true;
        }

        private void OnFilled(IAsyncResult result)
        {
            LineOperation op = (LineOperation)result.AsyncState;
            try
            {
                if (Fill(source.EndRead(result)))
                {
                    op.SetEnd();
                }
                if (!Run(op, true))
                {
                    return;
                }
            }
            catch (Exception x)
            {
                op.SetError(x);
            }
            op.Raise();
        }

        // Takes n new bytes at the buffer start; true at the end of the source.
        private bool Fill(int n)
        {
            offset = 0;
            count = n;
            lastActivity = DateTime.Now;

            return n == 0;
        }

        // Moves buffered bytes up to and including the next LF into line; true once LF is found.
        private bool TakeLine(MemoryStream line)
        {
            int i = Array.IndexOf(buffer, (byte)10, offset, count);
            int n = i < 0 ? count : i - offset + 1;
            line.Write(buffer, offset, n);
            offset += n;
            count -= n;

            return i >= 0;
        }

        #region Stream

        public override bool CanRead
        {
            get { return source.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return source.CanWrite; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] data, int index, int size)
        {
            if (count == 0 && Fill(source.Read(buffer, 0, buffer.Length)))
            {
                return 0;
            }
            int n = Math.Min(size, count);
            Array.Copy(buffer, offset, data, index, n);
            offset += n;
            count -= n;

            return n;
        }

        public override void Write(byte[] data, int index, int size)
        {
            source.Write(data, index, size);
            lastActivity = DateTime.Now;
        }

        public override IAsyncResult BeginWrite(byte[] data, int index, int size, AsyncCallback callback, object state)
        {
            lastActivity = DateTime.Now;

            return source.BeginWrite(data, index, size, callback, state);
        }

        public override void EndWrite(IAsyncResult result)
        {
            source.EndWrite(result);
            lastActivity = DateTime.Now;
        }

        public override void Flush()
        {
            source.Flush();
        }

        public override long Seek(long position, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && isOwner)
            {
                source.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// A read that takes whole lines out of the stream's buffer.
        /// </summary>
        public abstract class LineOperation
        {
            private Exception error;

            /// <summary>
            /// Takes what it needs out of the buffer; true when done.
            /// </summary>
            internal abstract bool Consume(ForwardingStream stream);

            /// <summary>
            /// The source has ended.
            /// </summary>
            internal abstract void SetEnd();

            /// <summary>
            /// Raises the completion handler.
            /// </summary>
            internal abstract void Raise();

            internal void SetError(Exception x)
            {
                error = x;
            }

            /// <summary>
            /// Gets the error, or null.
            /// </summary>
            public Exception GetError()
            {
                return error;
            }
        }

        /// <summary>
        /// Reads one CRLF line.
        /// </summary>
        public class ReplyReader : LineOperation, IDisposable
        {
            private MemoryStream data = new MemoryStream();
            private bool ended;
            private string text;
            private EventHandler<SignalArgs<ReplyReader>> completed;

            /// <summary>
            /// Default constructor.
            /// </summary>
            /// <param name="line">Line buffer.</param>
            /// <param name="level">Report level.</param>
            public ReplyReader(ByteBuffer line, ReportLevel level)
            {
            }

            /// <summary>
            /// Adds the completion handler.
            /// </summary>
            public void AddCompleted(EventHandler<SignalArgs<ReplyReader>> handler)
            {
                completed += handler;
            }

            /// <summary>
            /// Gets the bytes read, CRLF included; 0 when the remote side has closed.
            /// </summary>
            public int GetBytesRead()
            {
                return (int)data.Length;
            }

            /// <summary>
            /// Gets the line without CRLF.
            /// </summary>
            public string GetLine()
            {
                return text;
            }

            internal override bool Consume(ForwardingStream stream)
            {
                if (!ended && !stream.TakeLine(data))
                {
                    return false;
                }
                byte[] bytes = data.ToArray();
                int n = bytes.Length;
                while (n > 0 && (bytes[n - 1] == 10 || bytes[n - 1] == 13))
                {
                    n--;
                }
                text = stream.Encoding.GetString(bytes, 0, n);

                return true;
            }

            internal override void SetEnd()
            {
                ended = true;
            }

            internal override void Raise()
            {
                if (completed != null)
                {
                    completed(this, new SignalArgs<ReplyReader>(this));
                }
            }

            public void Dispose()
            {
                data.Dispose();
            }
        }

        /// <summary>
        /// Copies a period-terminated multi-line body into a target stream, removing the dot
        /// stuffing. The terminating line is not copied.
        /// </summary>
        public class BodyCopier : LineOperation
        {
            private Stream target;
            private long maxCount;
            private ReportLevel level;
            private long copied;
            private bool ended;
            private MemoryStream line = new MemoryStream();
            private EventHandler<SignalArgs<BodyCopier>> completed;

            /// <summary>
            /// Default constructor.
            /// </summary>
            /// <param name="target">Stream that receives the body.</param>
            /// <param name="maxCount">Most bytes to copy. Past it, Compact drops the rest and
            /// Detailed reports an error.</param>
            /// <param name="level">Report level.</param>
            public BodyCopier(Stream target, long maxCount, ReportLevel level)
            {
                this.target = target;
                this.maxCount = maxCount;
                this.level = level;
            }

            /// <summary>
            /// Adds the completion handler.
            /// </summary>
            public void AddCompleted(EventHandler<SignalArgs<BodyCopier>> handler)
            {
                completed += handler;
            }

            /// <summary>
            /// Gets the bytes copied.
            /// </summary>
            public long GetBytesCopied()
            {
                return copied;
            }

            internal override bool Consume(ForwardingStream stream)
            {
                while (!ended && stream.TakeLine(line))
                {
                    byte[] bytes = line.ToArray();
                    line.SetLength(0);
                    int start = 0;
                    if (bytes.Length > 0 && bytes[0] == (byte)'.')
                    {
                        if (bytes.Length <= 3 && (bytes.Length == 1 || bytes[1] == 13 || bytes[1] == 10))
                        {
                            if (copied > maxCount && level == ReportLevel.Detailed)
                            {
                                throw new InternalBufferOverflowException();
                            }
                            return true;
                        }
                        start = 1;
                    }
                    int n = (int)Math.Min(bytes.Length - start, Math.Max(0, maxCount - copied));
                    target.Write(bytes, start, n);
                    copied += bytes.Length - start;
                }
                if (ended)
                {
                    throw new EndOfStreamException();
                }

                return false;
            }

            internal override void SetEnd()
            {
                ended = true;
            }

            internal override void Raise()
            {
                if (completed != null)
                {
                    completed(this, new SignalArgs<BodyCopier>(this));
                }
            }
        }
    }
}
