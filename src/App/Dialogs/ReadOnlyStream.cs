using System;
using System.IO;

namespace App.Dialogs
{
    /// <summary>
    /// Stream over a source stream that passes data through unchanged (the 7bit, 8bit and binary
    /// transfer encodings) and never closes the source, so that disposing it leaves the entity's data
    /// open. The transfer-encoding codecs derive from it.
    /// </summary>
    public class ReadOnlyStream : Stream
    {
        private Stream source;
        private FileAccess access;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="source">Source stream.</param>
        /// <param name="access">Access this stream allows.</param>
        public ReadOnlyStream(Stream source, FileAccess access)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            this.source = source;
            this.access = access;
        }

        public override bool CanRead
        {
            get { return (access & FileAccess.Read) != 0; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return (access & FileAccess.Write) != 0; }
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

        public override void Flush()
        {
            source.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return source.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            source.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
