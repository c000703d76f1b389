using System;
using System.IO;
using System.Text;

namespace App.Dialogs
{
    /// <summary>
    /// Base64 codec (RFC 2045 6.8): reading decodes the source, skipping line breaks; writing encodes
    /// into the source, 76 characters a line when line breaks are on.
    /// </summary>
    public class CompressedStream : ReadOnlyStream
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

        private Stream source;
        private bool owner;
        private bool lineBreaks;
        private bool ignoreInvalid;
        private byte[] block = new byte[57];
        private int blockCount;
        private byte[] input = new byte[8000];
        private int bits;
        private int value;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="source">Encoded data to read, or where to write it.</param>
        /// <param name="owner">Specifies if disposing this stream closes the source.</param>
        /// <param name="lineBreaks">Specifies if written lines end with CRLF.</param>
        /// <param name="access">Read to decode, ReadWrite to encode.</param>
        public CompressedStream(Stream source, bool owner, bool lineBreaks, FileAccess access) : base(source, access)
        {
            this.source = source;
            this.owner = owner;
            this.lineBreaks = lineBreaks;
        }

        /// <summary>
        /// Sets if characters outside the base64 alphabet are skipped when decoding. Otherwise only
        /// white space and padding are, and any other character raises an error.
        /// </summary>
        public void SetIgnoreInvalid(bool ignoreInvalid)
        {
            this.ignoreInvalid = ignoreInvalid;
        }

        /// <summary>
        /// Finishes encoding: writes the last, padded line.
        /// </summary>
        public void Finish()
        {
            if (blockCount > 0) {
                WriteBlock();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Every character gives at most one byte, so reading count characters never overfills.
            int n = 0;
            while (n == 0) {
                int read = base.Read(input, 0, Math.Min(input.Length, count));
                if (read == 0) {
                    return 0;
                }
                for (int i = 0; i < read; i++) {
                    int digit = Alphabet.IndexOf((char)input[i]);
                    if (digit < 0) {
                        // Padding ends a quantum.
                        if (input[i] == '=') {
                            bits = 0;
                            value = 0;
                        }
                        else if (!ignoreInvalid && !char.IsWhiteSpace((char)input[i])) {
                            throw new InvalidDataException("Invalid base64 character '" + (char)input[i] + "'.");
                        }
                        continue;
                    }
                    value = (value << 6) | digit;
                    bits += 6;
                    if (bits >= 8) {
                        bits -= 8;
                        buffer[offset + n++] = (byte)(value >> bits);
                        value &= (1 << bits) - 1;
                    }
                }
            }

            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0) {
                int n = Math.Min(count, block.Length - blockCount);
                Array.Copy(buffer, offset, block, blockCount, n);
                blockCount += n;
                offset += n;
                count -= n;
                if (blockCount == block.Length) {
                    WriteBlock();
                }
            }
        }

        // Encodes the pending bytes as one line (57 bytes give 76 characters).
        private void WriteBlock()
        {
            byte[] line = Encoding.ASCII.GetBytes(Convert.ToBase64String(block, 0, blockCount) + (lineBreaks ? "\r\n" : string.Empty));
            base.Write(line, 0, line.Length);
            blockCount = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && owner) {
                source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
