using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.MailRules;
using Connector.Core;
using Lookup;

namespace App.Dialogs
{
    /// <summary>
    /// Multipart body (RFC 2046 5.1): the entities between the boundary lines of its content type.
    /// The text before the first and after the last boundary line is kept, so an unmodified body is
    /// written back as it was read. The multipart subtypes derive from it.
    /// </summary>
    public class MultipartBody : BodyPart
    {
        private EntityCollection parts = new EntityCollection();
        private byte[] preamble = new byte[0];
        private byte[] epilogue;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="contentType">Content type; its boundary parameter separates the parts.</param>
        public MultipartBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new MultipartBody(contentType));
        }

        /// <summary>
        /// The Parse of every multipart body: create makes the body for the owner's content type (or
        /// the default one), and the rest of the stream is split into its parts.
        /// </summary>
        protected static BodyPart Load(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream, Func<ContentType, MultipartBody> create)
        {
            if (owner == null) {
                throw new ArgumentNullException(LookupTables.au());
            }
            if (defaultContentType == null) {
                throw new ArgumentNullException(LookupTables.aV());
            }
            if (stream == null) {
                throw new ArgumentNullException(LookupTables.av());
            }

            MultipartBody body = create(owner.GetContentType() ?? defaultContentType);
            MemoryStream data = new MemoryStream();
            ValueRules.CopyStream(stream, data, stream.GetBufferSize());
            body.Split(owner, data.ToArray(), stream.Encoding);

            return body;
        }

        /// <summary>
        /// Gets the media type of a part that has no Content-Type field.
        /// </summary>
        protected virtual string GetPartType()
        {
            return Providers.TextProviders.Plain;
        }

        /// <summary>
        /// Gets the parts of this body.
        /// </summary>
        public EntityCollection GetParts()
        {
            return parts;
        }

        // A boundary line is "--" boundary at a line start, "--" more on the closing one, then only
        // white space. The line break before a boundary line belongs to it, not to the part before.
        private void Split(MimeEntity owner, byte[] data, Encoding headerEncoding)
        {
            string delimiter = "--" + ContentType().GetParameter("boundary");
            int start = -1;
            for (int line = 0; delimiter.Length > 2 && line < data.Length && epilogue == null; ) {
                int next = Array.IndexOf(data, (byte)'\n', line) + 1;
                next = next == 0 ? data.Length : next;
                string text = Encoding.GetEncoding(28591).GetString(data, line, next - line).TrimEnd();
                if (text == delimiter || text == delimiter + "--") {
                    int end = line > 0 && data[line - 1] == '\n' ? (line > 1 && data[line - 2] == '\r' ? line - 2 : line - 1) : line;
                    if (start < 0) {
                        preamble = Copy(data, 0, line);
                    }
                    else {
                        AddPart(owner, Copy(data, start, Math.Max(start, end)), headerEncoding);
                    }
                    if (text != delimiter) {
                        epilogue = Copy(data, line + text.Length, data.Length);
                    }
                    start = next;
                }
                line = next;
            }
            if (start < 0) {
                preamble = data;
            }
            else if (epilogue == null) {
                AddPart(owner, Copy(data, start, data.Length), headerEncoding);
            }
            parts.SetChanged(false);
        }

        private void AddPart(MimeEntity owner, byte[] data, Encoding headerEncoding)
        {
            MimeEntity part = new MimeEntity();
            part.Parse(new ForwardingStream(new MemoryStream(data), true), headerEncoding, new ContentType(GetPartType()));
            part.SetParent(owner);
            parts.Add(part);
        }

        private static byte[] Copy(byte[] data, int start, int end)
        {
            byte[] retVal = new byte[end - start];
            Array.Copy(data, start, retVal, 0, retVal.Length);

            return retVal;
        }

        protected internal override void WriteContent(Stream stream, EncodingOptions options, Encoding charset, bool unfoldHeaders)
        {
            string boundary = ContentType().GetParameter("boundary");
            stream.Write(preamble, 0, preamble.Length);
            foreach (MimeEntity part in parts) {
                Write(stream, "--" + boundary + "\r\n");
                part.WriteTo(stream, options, charset, unfoldHeaders);
                Write(stream, "\r\n");
            }
            if (parts.Count() > 0 || epilogue != null) {
                Write(stream, "--" + boundary + "--");
            }
            if (epilogue != null) {
                stream.Write(epilogue, 0, epilogue.Length);
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Gets if any part has been changed since it was parsed, or parts were added or removed.
        /// </summary>
        public override bool IsModified()
        {
            return parts.HasChanges();
        }
    }
}
