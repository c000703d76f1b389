using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.MailRules;
using LumiSoft.Net.MIME;

namespace Connector.Core
{
    /// <summary>
    /// Ordered list of the header fields of an entity.
    /// </summary>
    public class HeaderList
    {
        private HeaderParser parser;
        private List<MIME_h> fields = new List<MIME_h>();
        private bool changed;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="parser">Makes the field objects of parsed header fields.</param>
        public HeaderList(HeaderParser parser)
        {
            this.parser = parser;
        }

        /// <summary>
        /// Gets the first field with the specified name (case-insensitive), or null if there is none.
        /// </summary>
        public MIME_h GetFirst(string name)
        {
            return fields.Find(field => IsNamed(field, name));
        }

        /// <summary>
        /// Removes every field with the specified name.
        /// </summary>
        public void Remove(string name)
        {
            if (fields.RemoveAll(field => IsNamed(field, name)) > 0) {
                changed = true;
            }
        }

        /// <summary>
        /// Appends the field to the end of the list.
        /// </summary>
        public void Add(MIME_h field)
        {
            if (field == null) {
                throw new ArgumentNullException("field");
            }

            fields.Add(field);
            changed = true;
        }

        /// <summary>
        /// Puts the field in the place of the first field with the same name, which must exist.
        /// </summary>
        public void Replace(MIME_h field)
        {
            fields[fields.FindIndex(f => IsNamed(f, field.Name.Trim()))] = field;
            changed = true;
        }

        /// <summary>
        /// Writes every field, each with its line end. The blank line after them is the caller's.
        /// </summary>
        /// <param name="stream">Stream where to store the fields.</param>
        /// <param name="options">Word encoder for not ASCII values; null means no encoding.</param>
        /// <param name="encoding">Encoding of the written text; null means UTF-8.</param>
        /// <param name="reEncode">If true every field is rebuilt from its value, which removes folding; otherwise parsed fields keep their source.</param>
        public void Store(Stream stream, EncodingOptions options, Encoding encoding, bool reEncode)
        {
            foreach (MIME_h field in fields) {
                byte[] data = (encoding ?? Encoding.UTF8).GetBytes(field.ToString(options, encoding, reEncode));
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Reads header lines up to the blank line (or the end of the stream), joins folded lines into
        /// fields and leaves the stream at the first byte of the body. Each field keeps its source text
        /// with CRLF line ends.
        /// </summary>
        /// <param name="stream">Stream to read from.</param>
        /// <param name="encoding">Encoding of the header text.</param>
        public void Parse(ForwardingStream stream, Encoding encoding)
        {
            stream.Encoding = encoding;
            ByteBuffer buffer = new ByteBuffer(32000);
            StringBuilder field = new StringBuilder();
            while (true) {
                int count;
                string line = ValueRules.ReadLine(stream, buffer, out count);
                // A line that starts with white space continues the field before it.
                if (field.Length > 0 && line.Length > 0 && (line[0] == ' ' || line[0] == '\t')) {
                    field.Append(line + "\r\n");
                    continue;
                }
                if (field.Length > 0) {
                    fields.Add(parser.Parse(field.ToString()));
                    field.Length = 0;
                }
                if (line.Length == 0) {
                    break;
                }
                field.Append(line + "\r\n");
            }
            changed = false;
        }

        /// <summary>
        /// Gets if fields were added, removed or replaced, or any field was modified.
        /// </summary>
        public bool IsChanged()
        {
            return changed || fields.Exists(field => field.IsModified);
        }

        private static bool IsNamed(MIME_h field, string name)
        {
            return string.Equals(field.Name.Trim(), name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
