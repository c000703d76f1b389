using System;
using System.IO;
using System.Text;
using App.MailRules;
using Connector.Core;

namespace App.Dialogs
{
    /// <summary>
    /// Quoted-printable codec (RFC 2045 6.7): reading decodes the source line by line, writing
    /// encodes into the source. A CRLF in the written data is a hard line break; any other byte
    /// that is not printable ASCII is encoded, so decoding gives back the same bytes.
    /// </summary>
    public class ReadWriteStream : ReadOnlyStream
    {
        private ForwardingStream source;
        private ByteBuffer lines = new ByteBuffer(32000);
        private byte[] decoded = new byte[0];
        private int position;
        private MemoryStream line = new MemoryStream();

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="source">Encoded data to read, or where to write it.</param>
        /// <param name="access">Read to decode, ReadWrite to encode.</param>
        public ReadWriteStream(ForwardingStream source, FileAccess access) : base(source, access)
        {
            // Encoded lines are ASCII; Latin-1 keeps any other byte as it is.
            source.Encoding = Encoding.GetEncoding(28591);
            this.source = source;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (position == decoded.Length) {
                int read;
                string text = ValueRules.ReadLine(source, lines, out read);
                if (read == 0) {
                    return 0;
                }
                bool lineBreak = read > text.Length;
                // Trailing white space was added in transport. A final '=' is a soft line break.
                text = text.TrimEnd(' ', '\t');
                bool soft = text.EndsWith("=");
                byte[] data = ValueRules.Unhex(source.Encoding.GetBytes(soft ? text.Substring(0, text.Length - 1) : text), false);
                decoded = new byte[data.Length + (lineBreak && !soft ? 2 : 0)];
                data.CopyTo(decoded, 0);
                if (decoded.Length > data.Length) {
                    decoded[data.Length] = (byte)'\r';
                    decoded[data.Length + 1] = (byte)'\n';
                }
                position = 0;
            }
            int n = Math.Min(count, decoded.Length - position);
            Array.Copy(decoded, position, buffer, offset, n);
            position += n;

            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++) {
                if (buffer[i] == '\n' && line.Length > 0 && line.GetBuffer()[line.Length - 1] == '\r') {
                    line.SetLength(line.Length - 1);
                    WriteLine(true);
                }
                else {
                    line.WriteByte(buffer[i]);
                }
            }
        }

        /// <summary>
        /// Encodes the data written since the last line break, with no line break after it.
        /// </summary>
        public override void Flush()
        {
            WriteLine(false);
            base.Flush();
        }

        // Encodes the pending line; soft line breaks keep encoded lines within 76 characters.
        private void WriteLine(bool lineBreak)
        {
            byte[] data = line.ToArray();
            line.SetLength(0);
            StringBuilder retVal = new StringBuilder();
            int length = 0;
            for (int i = 0; i < data.Length; i++) {
                byte b = data[i];
                bool plain = (b > 32 && b < 127 && b != '=') || ((b == ' ' || b == '\t') && i < data.Length - 1);
                string text = plain ? ((char)b).ToString() : "=" + b.ToString("X2");
                if (length + text.Length > 75) {
                    retVal.Append("=\r\n");
                    length = 0;
                }
                retVal.Append(text);
                length += text.Length;
            }
            if (lineBreak) {
                retVal.Append("\r\n");
            }
            byte[] encoded = Encoding.ASCII.GetBytes(retVal.ToString());
            base.Write(encoded, 0, encoded.Length);
        }
    }
}
