using System.IO;
using App.MailRules;

namespace Connector.Core
{
    /// <summary>
    /// Stream copy, line reading and value encoding rules shared by the MIME classes.
    /// </summary>
    public static class ValueRules
    {
        /// <summary>
        /// Copies source to target until the end of source.
        /// </summary>
        /// <param name="source">Stream to read.</param>
        /// <param name="target">Stream to write.</param>
        /// <param name="blockSize">Size of each read.</param>
        /// <returns>Returns the number of bytes copied.</returns>
        public static long CopyStream(Stream source, Stream target, int blockSize)
        {
            byte[] buffer = new byte[blockSize];
            long total = 0;
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0) {
                target.Write(buffer, 0, count);
                total += count;
            }

            return total;
        }

        /// <summary>
        /// Gets if the value must be quoted: it is empty or not an RFC 2045 token (it holds white space,
        /// control or not ASCII characters or one of ()&lt;&gt;@,;:\"/[]?=).
        /// </summary>
        public static bool RequiresQuoting(string value)
        {
            if (value.Length == 0) {
                return true;
            }
            foreach (char c in value) {
                if (c <= ' ' || c >= 127 || "()<>@,;:\\\"/[]?=".IndexOf(c) >= 0) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decodes the text of an RFC 2047 "Q" encoded word: =XX is the byte XX, '_' is a space.
        /// </summary>
        public static byte[] DecodeQEncoded(byte[] qText)
        {
            return Unhex(qText, true);
        }

        /// <summary>
        /// Decodes =XX hex escapes (an '=' not followed by two hex digits stays as it is); with
        /// underscores, '_' becomes a space.
        /// </summary>
        internal static byte[] Unhex(byte[] text, bool underscores)
        {
            MemoryStream retVal = new MemoryStream();
            for (int i = 0; i < text.Length; i++) {
                int high = i + 2 < text.Length ? Hex(text[i + 1]) : -1;
                int low = high < 0 ? -1 : Hex(text[i + 2]);
                if (text[i] == '=' && low >= 0) {
                    retVal.WriteByte((byte)(high * 16 + low));
                    i += 2;
                }
                else {
                    retVal.WriteByte(underscores && text[i] == '_' ? (byte)' ' : text[i]);
                }
            }

            return retVal.ToArray();
        }

        private static int Hex(byte b)
        {
            return "0123456789ABCDEF".IndexOf(char.ToUpperInvariant((char)b));
        }

        /// <summary>
        /// Reads one line, decoded with the stream's Encoding and without its CR/LF.
        /// </summary>
        /// <param name="stream">Stream to read.</param>
        /// <param name="buffer">Line buffer of the reader.</param>
        /// <param name="count">Bytes read, line end included; 0 at the end of the stream.</param>
        internal static string ReadLine(ForwardingStream stream, ByteBuffer buffer, out int count)
        {
            using (ForwardingStream.ReplyReader reader = new ForwardingStream.ReplyReader(buffer, ReportLevel.Detailed)) {
                stream.ReadLine(reader, false);
                if (reader.GetError() != null) {
                    throw reader.GetError();
                }
                count = reader.GetBytesRead();

                return reader.GetLine();
            }
        }
    }
}
