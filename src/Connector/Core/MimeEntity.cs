using System;
using System.IO;
using System.Text;
using App.Dialogs;
using App.MailRules;
using App.Views;
using LumiSoft.Net.MIME;

namespace Connector.Core
{
    /// <summary>
    /// Represents a MIME entity.
    /// </summary>
    /// <remarks>
    /// <para>Every <see cref="MimeEntity"/> has headers <see cref="HeaderList"/> and body
    /// <see cref="BodyPart"/>.</para>
    /// </remarks>
    public class MimeEntity : IDisposable
    {
        #region Members

        private bool m_IsDisposed = false;
        /// <summary>
        /// Null for a top-level entity, and also null after Dispose.
        /// </summary>
        private MimeEntity m_pParent = null;
        /// <summary>
        /// Created in the constructor and set to null only by Dispose.
        /// </summary>
        private HeaderList m_pHeader = null;
        /// <summary>
        /// Null until SetBody or Parse assigns it. The default constructor leaves it empty.
        /// </summary>
        private BodyPart m_pBody = null;
        /// <summary>
        /// Used only by Parse to build the body from the incoming stream.
        /// </summary>
        private ContentParserRegistry m_EntityFactory = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MimeEntity()
        {
            m_pHeader = new HeaderList(new HeaderParser());
            m_EntityFactory = new ContentParserRegistry();
        }

        #endregion

        #region method Dispose

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // Only Dispose takes this lock. It makes checking and setting the flag one step, so
            // concurrent calls run the cleanup once. The getters and setters read m_IsDisposed
            // without it.
            lock (this)
            {
                // A second or later call returns here, so Dispose may be called any number of
                // times.
                if (m_IsDisposed)
                {
                    return;
                }

                m_IsDisposed = true;
                // Only the header list and parent are released. m_pBody keeps its reference, and
                // GetBody and SetBody do not check the flag.
                m_pHeader = null;
                m_pParent = null;
            }
        }

        #endregion


        #region Global Methods

        #region method FromText

        /// <summary>
        /// Creates new entity with plain text body.
        /// </summary>
        /// <param name="text">Text content.</param>
        /// <param name="textEncoding">Text content encoding.</param>
        /// <param name="charset">Charset name.</param>
        /// <returns>Returns created entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>text</b>,<b>textEncoding</b> or <b>charset</b> is null reference.</exception>
        public static MimeEntity FromText(string text, Encoding textEncoding , string charset)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (textEncoding == null)
            {
                throw new ArgumentNullException("textEncoding");
            }

            if (charset == null)
            {
                throw new ArgumentNullException("charset");
            }

            // The new entity has a header list but no body until SetBody below.
            MimeEntity retVal = new MimeEntity();
            TextContent bContent = new TextContent(Providers.TextProviders.Plain);
            retVal.SetBody(bContent);

            // Text is set after the body is attached, the same order FromStream uses for its data.
            // SetText writes textEncoding's own name as the charset parameter.
            bContent.SetText(TransferEncodings.QuotedPrintable, textEncoding, text);


            return retVal;
        }

        #endregion

        #region method FromEncodedText

        /// <summary>
        /// Creates new entity with encoded plain text body.
        /// </summary>
        /// <param name="text">Text content.</param>
        /// <param name="textEncoding">Text content encoding.</param>
        /// <param name="charset">Charset name.</param>
        /// <returns>Returns created entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>text</b>,<b>textEncoding</b> or <b>charset</b> is null reference.</exception>
        public static MimeEntity FromEncodedText(string text, Encoding textEncoding, string charset)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (textEncoding == null)
            {
                throw new ArgumentNullException("textEncoding");
            }

            if (charset == null)
            {
                throw new ArgumentNullException("charset");
            }

            MimeEntity retVal = new MimeEntity();
            // Differs from FromText in the transfer encoding: base64 instead of quoted-printable.
            TextContent bContent = new TextContent(Providers.TextProviders.PlainEncoded);
            retVal.SetBody(bContent);

            bContent.SetText(TransferEncodings.Base64, textEncoding, text);


            return retVal;
        }

        #endregion

        #region method FromFile

        /// <summary>
        /// Creating new entity based on file.
        /// </summary>
        /// <param name="file">File to hold.</param>
        /// <returns>Returns created entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>file</b> is null reference.</exception>
        public static MimeEntity FromFile(string file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            using (Stream f = File.OpenRead(file))
            {
                // The stream is closed as soon as FromStream returns. Anything the body keeps of
                // it cannot be read after this using block.
                return MimeEntity.FromStream(Path.GetFileName(file), f);
            }
        }

        /// <summary>
        /// Creating new entity based on file.
        /// </summary>
        /// <param name="file">File to hold.</param>
        /// <param name="name">File name.</param>
        /// <returns>Returns created entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>file</b> is null reference.</exception>
        public static MimeEntity FromFileNamed(string name, string file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            using (Stream f = File.OpenRead(file))
            {
                // A null or empty name falls back to the file's own name. Either way FromStream
                // reduces it to the last path segment.
                return MimeEntity.FromStream(String.IsNullOrEmpty(name) ? Path.GetFileName(file) : name, f);
            }
        }

        /// <summary>
        /// Creating new entity.
        /// </summary>
        /// <param name="name">File name.</param>
        /// <param name="fileStream">File stream.</param>
        /// <returns>Returns created entity.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>name</b> or <b>fileStream</b> is null reference.</exception>
        public static MimeEntity FromStream(string name, Stream fileStream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (fileStream == null)
            {
                throw new ArgumentNullException("file");
            }

            // Measured from the current position, not from the start, so a stream that is already
            // partly read reports only what remains. For example, Length 1000 at Position 200
            // gives 800. Unseekable streams give -1. Taking the value before SetData keeps it
            // independent of whatever SetData does to the position.
            long length = fileStream.CanSeek ? fileStream.Length - fileStream.Position : -1;
            MimeEntity retVal = new MimeEntity();
            BinaryBody content = new BinaryBody(Providers.StreamProviders.Default);
            // In every factory here, the body is attached to the entity before its data or text is
            // set.
            retVal.SetBody(content);
            content.LoadAs(fileStream, TransferEncodings.Base64);

            // A Content-Type field must exist once the body is attached, since GetContentType
            // returns null when there is none. Path.GetFileName keeps only the last segment, so
            // "C:\dir\a.txt" becomes "a.txt".
            retVal.GetContentType().Param_Name = Path.GetFileName(name);

            ContentDisposition disposition = new ContentDisposition(FormatKeys.Attachment);
            // The same bare name as in Content-Type, so both headers agree.
            disposition.SetFileName(Path.GetFileName(name));
            // May be -1 for an unseekable stream.
            disposition.SetSize(length);
            retVal.SetContentDisposition(disposition);

            return retVal;
        }

        #endregion


        #region method Save

        /// <summary>
        /// Stores entity to specified file.
        /// </summary>
        /// <param name="file">Target file.</param>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>file</b> is null reference.</exception>
        /// <exception cref="ArgumentException">Is raised when <b>file</b> value is not valid.</exception>
        public void Save(string file, EncodingOptions options, Encoding headerEncoding)
        {
            Save(file, options, headerEncoding, false);
        }

        /// <summary>
        /// Stores entity to specified file.
        /// </summary>
        /// <param name="file">Target file.</param>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <param name="unfoldHeaders">If true all folding will be removed from headers.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>file</b> is null reference.</exception>
        /// <exception cref="ArgumentException">Is raised when <b>file</b> value is not valid.</exception>
        public void Save(string file, EncodingOptions options, Encoding headerEncoding , bool unfoldHeaders)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Only the exact empty string is rejected. Whitespace or invalid paths reach
            // File.Create and fail there.
            if (file == string.Empty)
            {
                throw new ArgumentException("Argument 'file' not specified.");
            }

            // File.Create overwrites an existing file. A failure while writing leaves a truncated
            // file behind.
            using (FileStream strm = File.Create(file))
            {
                WriteTo(strm, options, headerEncoding, unfoldHeaders);
            }
        }

        #endregion

        #region method WriteTo

        /// <summary>
        /// Stores entity to specified stream.
        /// </summary>
        /// <param name="storeStream">Target stream where to store entity.</param>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>storeStream</b> is null reference.</exception>
        public void WriteTo(Stream storeStream, EncodingOptions options, Encoding headerEncoding)
        {
            WriteTo(storeStream, options, headerEncoding, false);
        }

        /// <summary>
        /// Stores entity to specified stream.
        /// </summary>
        /// <param name="storeStream">Target stream where to store entity.</param>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <param name="unfoldHeaders">If true all folding will be removed from headers.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>storeStream</b> is null reference.</exception>
        public void WriteTo(Stream storeStream, EncodingOptions options, Encoding headerEncoding , bool unfoldHeaders)
        {
            if (storeStream == null)
            {
                throw new ArgumentNullException("storeStream");
            }

            // Headers first, then the blank line, then the body. A body is required here, because
            // m_pBody is used without a null check.
            m_pHeader.Store(storeStream, options, headerEncoding, unfoldHeaders);
            // The empty CRLF line is what separates the header block from the body in the written
            // output. Removing it would make the body read as more header fields.
            storeStream.Write(new byte[] { (byte)'\r', (byte)'\n' }, 0, 2);
            m_pBody.WriteContent(storeStream, options, headerEncoding, unfoldHeaders);
        }

        #endregion

        #region method ToText

        /// <summary>
        /// Stores entity to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Passes null options and a null header encoding straight through to the header and
            // body writers.
            return ToText(null, null);
        }

        /// <summary>
        /// Stores entity to string.
        /// </summary>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <returns></returns>
        public string ToText(EncodingOptions options, Encoding headerEncoding)
        {
            return ToText(options, headerEncoding, false);
        }

        /// <summary>
        /// Stores entity to string.
        /// </summary>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <param name="unfoldHeaders">If true all folding will be removed from headers.</param>
        /// <returns></returns>
        public string ToText(EncodingOptions options, Encoding headerEncoding , bool unfoldHeaders)
        {
            using (MemoryStream strm = new MemoryStream())
            {
                WriteTo(strm, options, headerEncoding, unfoldHeaders);

                // The bytes are decoded as UTF-8 whatever headerEncoding was used to write them.
                return Encoding.UTF8.GetString(strm.ToArray());
            }
        }

        #endregion

        #region method ToBytes

        /// <summary>
        /// Stores entity to byte[].
        /// </summary>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <returns></returns>
        public byte[] ToBytes(EncodingOptions options, Encoding headerEncoding)
        {
            return ToBytes(options, headerEncoding, false);
        }

        /// <summary>
        /// Stores entity to byte[].
        /// </summary>
        /// <param name="options">Encoding options.</param>
        /// <param name="headerEncoding">Encoding to use for not ASCII header values.</param>
        /// <param name="unfoldHeaders">If true all folding will be removed from headers.</param>
        /// <returns></returns>
        public byte[] ToBytes(EncodingOptions options, Encoding headerEncoding , bool unfoldHeaders)
        {
            using (MemoryStream strm = new MemoryStream())
            {
                WriteTo(strm, options, headerEncoding, unfoldHeaders);

                // Returns a copy of everything written, header, separator line and body together.
                return strm.ToArray();
            }
        }

        #endregion

        #endregion

        #region method WriteBody

        /// <summary>
        /// Extracts entity body data to specified stream.
        /// </summary>
        /// <param name="storeStream">Target stream where to store body data.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>storeStream</b> is null reference.</exception>
        /// <exception cref="InvalidOperationException">Is raised when there is no body or the body doesn't support this method.</exception>
        public void WriteBody(Stream storeStream)
        {
            if (storeStream == null)
            {
                throw new ArgumentNullException("storeStream");
            }

            if (GetBody() == null)
            {
                throw new InvalidOperationException("There isn't Data to extract.");
            }

            // Any body type other than StreamContent is refused, even when a body exists.
            if (!(GetBody() is StreamContent))
            {
                throw new InvalidOperationException("Method ExtractData isn't supported on current Body data, Body must be MimeDataEntity.");
            }

            // Only the stream from GetDecodedStream is closed here. storeStream stays open for the
            // caller.
            using (Stream strm = ((StreamContent)GetBody()).GetDecodedStream())
            {
                ValueRules.CopyStream(strm, storeStream, 64000);
            }
        }

        #endregion

        #region method SaveBody

        /// <summary>
        /// Extracts entity body data to specified file.
        /// </summary>
        /// <param name="file">Target file where to store body data.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>file</b> is null reference.</exception>
        /// <exception cref="ArgumentException">Is raised when argument <b>file</b> value is invalid.</exception>
        /// <exception cref="InvalidOperationException">Is raised when there is no body or the body doesn't support this method.</exception>
        public void SaveBody(string file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            if (file == string.Empty)
            {
                // As in Save, only the exact empty string is caught here.
                throw new ArgumentException("Argument 'file' not specified.");
            }

            if (GetBody() == null)
            {
                throw new InvalidOperationException("There isn't Data to extract.");
            }

            if (!(GetBody() is StreamContent))
            {
                throw new InvalidOperationException("Method ExtractData isn't supported on current Body data, Body must be MimeDataEntity.");
            }

            StreamContent defaultContent = (StreamContent)GetBody();

            // Extract file
            using (Stream storeStream = File.Create(file))
            {
                // The target file already exists at this point. If decoding throws, it is left
                // empty or partly written.
                using (Stream encStream = defaultContent.GetDecodedStream())
                {
                    ValueRules.CopyStream(encStream, storeStream, 64000);
                }
            }
        }

        #endregion

        #region method GetBodyBytes

        /// <summary>
        /// Extracts entity body data to byte[].
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Is raised when there is no body or the body doesn't support this method.</exception>
        public byte[] GetBodyBytes()
        {
            if (GetBody() == null)
            {
                throw new InvalidOperationException("There isn't Data to extract.");
            }

            if (!(GetBody() is StreamContent))
            {
                throw new InvalidOperationException("Method ExtractData isn't supported on current Body data, Body must be MimeDataEntity.");
            }

            StreamContent defaultContent = (StreamContent)GetBody();

            // Extract file
            using (MemoryStream storeStream = new MemoryStream())
            {
                using (Stream encStream = defaultContent.GetDecodedStream())
                {
                    ValueRules.CopyStream(encStream, storeStream, 64000);
                }

                // Read after the inner using has closed the source, so every decoded byte has been
                // written.
                return storeStream.ToArray();
            }
        }

        #endregion

        #region method Parse

        /// <summary>
        /// Reads and parses MIME entity from specified stream.
        /// </summary>
        /// <param name="stream">Stream from where to read and parse MIME entity.</param>
        /// <param name="headerEncoding">Header data encoding(MIME encoding doesn't use this encoding).</param>
        /// <param name="defaultContentType">Default content type if not specified.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>stream</b>,<b>headerEncoding</b> or <b>defaultContentType</b> is null reference.</exception>
        protected internal void Parse(ForwardingStream stream, Encoding headerEncoding, ContentType defaultContentType)
        {
            // Header fields are parsed first, and then the factory builds the body from the same
            // forward stream. The body therefore starts wherever header parsing stopped. Swapping
            // the two steps would hand the header block to the body parser.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (headerEncoding == null)
            {
                throw new ArgumentNullException("headerEncoding");
            }

            if (defaultContentType == null)
            {
                throw new ArgumentNullException("defaultContentType");
            }

            // Parse header fields
            m_pHeader.Parse(stream, headerEncoding);

            // Create body
            m_pBody = m_EntityFactory.Parse(this, stream, defaultContentType);
            // Passes false, where SetBody passes true, so a parsed body is attached differently
            // from one supplied by a caller.
            m_pBody.Attach(this, false);
        }

        #endregion


        #region Utility methods

        /// <summary>
        /// No disposal check. The parent link is replaced as given, including with null.
        /// </summary>
        internal void SetParent(MimeEntity parent)
        {
            m_pParent = parent;
        }

        #endregion


        #region Properties implementation

        #region method IsDisposed

        /// <summary>
        /// Gets if this entity is disposed.
        /// </summary>
        public bool IsDisposed()
        {
            return m_IsDisposed;
        }

        #endregion

        #region method IsChanged

        /// <summary>
        /// Gets if this entity has been changed.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public bool IsChanged()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // A change is reported when the header list reports one or when the body's IsModified
            // returns true. A body must be set or parsed first, because m_pBody is dereferenced
            // unconditionally.
            return m_pHeader.IsChanged() || m_pBody.IsModified();
        }

        #endregion

        #region method GetParent

        /// <summary>
        /// Gets parent entity of this entity. This value is null if this entity is top-level entity.
        /// </summary>
        public MimeEntity GetParent()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            return m_pParent;
        }

        #endregion

        #region method GetHeaders

        /// <summary>
        /// Gets message-header fields of this entity.
        /// </summary>
        public HeaderList GetHeaders()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            return m_pHeader;
        }

        #endregion

        #region method ContentId

        /// <summary>
        /// Gets content ID. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentId()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentID);
            if (hField != null)
            {
                // Only the first field of this name is read, and later duplicates are ignored. A
                // field of a type other than MIME_h_Unstructured makes this cast throw
                // InvalidCastException, unlike the TextException from GetContentType.
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets content ID. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentId(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // Only null removes the field. An empty string is stored as a field with an empty
            // value.
            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentID);
            }
            else
            {
                // An existing field is updated in place, so its position in the header is kept.
                // Only the first field of this name changes, and any duplicates stay.
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentID);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentID, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentDescription

        /// <summary>
        /// Gets content description. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentDescription()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentDescription);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets content description. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentDescription(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentDescription);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentDescription);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentDescription, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentLocation

        /// <summary>
        /// Gets content location. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentLocation()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentLocation);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets content location. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentLocation(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentLocation);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentLocation);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentLocation, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentMd5

        /// <summary>
        /// Gets content MD5 value. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentMd5()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentMD5);
            if (hField != null)
            {
                // Surrounding whitespace is trimmed on read only. SetContentMd5 stores the value
                // as given.
                return ((MIME_h_Unstructured)hField).Value.Trim();
            }

            return null;
        }

        /// <summary>
        /// Sets content MD5 value. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentMd5(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentMD5);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentMD5);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentMD5, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentTransferEncoding

        /// <summary>
        /// Gets content transfer encoding. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentTransferEncoding()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentTransferEncoding);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value.Trim();
            }

            return null;
        }

        /// <summary>
        /// Sets content transfer encoding. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentTransferEncoding(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentTransferEncoding);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentTransferEncoding);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentTransferEncoding, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentType

        /// <summary>
        /// Gets parsed 'Content-Type:' header field. This value is null if no 'Content-Type' header.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        /// <exception cref="TextException">Is raised when header field is not a content type field.</exception>
        public ContentType GetContentType()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h field = m_pHeader.GetFirst(HeaderFieldNames.ContentType);
            if (field != null)
            {
                // A Content-Type field that is not held as a ContentType object raises
                // TextException instead of returning null.
                if (!(field is ContentType))
                {
                    throw new TextException(StringResources.ContentHeaderGetFailed);
                }

                return (ContentType)field;
            }

            return null;
        }

        /// <summary>
        /// Sets 'Content-Type:' header field. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentType(ContentType value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentType);
            }
            else
            {
                // Add is used only when no Content-Type field exists yet, and Replace only when
                // one does.
                if (m_pHeader.GetFirst(HeaderFieldNames.ContentType) == null)
                {
                    m_pHeader.Add(value);
                }
                else
                {
                    m_pHeader.Replace(value);
                }
            }
        }

        #endregion

        #region method ContentBase

        /// <summary>
        /// Gets content base. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentBase()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentBase);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets content base. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentBase(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentBase);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentBase);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentBase, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentLanguage

        /// <summary>
        /// Gets content language. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetContentLanguage()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentLanguage);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets content language. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentLanguage(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentLanguage);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.ContentLanguage);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.ContentLanguage, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method Subject

        /// <summary>
        /// Gets email subject. Returns null if subject missing.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetSubject()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Subject);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets email subject. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetSubject(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.Subject);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Subject);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.Subject, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method ContentDisposition

        /// <summary>
        /// Gets parsed 'Content-Disposition:' header. This value is null if not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        /// <exception cref="TextException">Is raised when header field is not a content disposition field.</exception>
        public ContentDisposition GetContentDisposition()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h field = m_pHeader.GetFirst(HeaderFieldNames.ContentDisposition);
            if (field != null)
            {
                // A Content-Disposition field held as some other header type raises TextException
                // rather than returning null.
                if (!(field is ContentDisposition))
                {
                    throw new TextException(StringResources.DispositionHeaderGetFailed);
                }

                return (ContentDisposition)field;
            }

            return null;
        }

        /// <summary>
        /// Sets 'Content-Disposition:' header. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetContentDisposition(ContentDisposition value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.ContentDisposition);
            }
            else
            {
                // Same pattern as SetContentType: Add when the field is absent, Replace when it is
                // present.
                if (m_pHeader.GetFirst(HeaderFieldNames.ContentDisposition) == null)
                {
                    m_pHeader.Add(value);
                }
                else
                {
                    m_pHeader.Replace(value);
                }
            }
        }

        #endregion

        #region method Sender

        /// <summary>
        /// Gets Sender header field value. Value null means not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetSender()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Sender);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets Sender header field value. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetSender(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.Sender);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Sender);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.Sender, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method Date

        /// <summary>
        /// Gets date header field value. Value null means not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetDate()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Date);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets date header field value. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetDate(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.Date);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Date);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.Date, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method Comments

        /// <summary>
        /// Gets Comments header field value. Value null means not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetComments()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Comments);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets Comments header field value. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetComments(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.Comments);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Comments);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.Comments, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method Keywords

        /// <summary>
        /// Gets Keywords header field value. Value null means not specified.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public string GetKeywords()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Keywords);
            if (hField != null)
            {
                return ((MIME_h_Unstructured)hField).Value;
            }

            return null;
        }

        /// <summary>
        /// Sets Keywords header field value. Value null removes the header field.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Is raised when this method is accessed and this object has been disposed.</exception>
        public void SetKeywords(string value)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (value == null)
            {
                m_pHeader.Remove(HeaderFieldNames.Keywords);
            }
            else
            {
                MIME_h hField = m_pHeader.GetFirst(HeaderFieldNames.Keywords);
                if (hField == null)
                {
                    hField = new MIME_h_Unstructured(HeaderFieldNames.Keywords, value);
                    m_pHeader.Add(hField);
                }
                else
                {
                    ((MIME_h_Unstructured)hField).Value = value;
                }
            }
        }

        #endregion

        #region method Body

        /// <summary>
        /// Gets entity body. This value is null if entity body is missing.
        /// </summary>
        public BodyPart GetBody()
        {
            return m_pBody;
        }

        /// <summary>
        /// Sets entity body.
        /// </summary>
        /// <exception cref="ArgumentNullException">Is raised when <b>value</b> is null reference.</exception>
        public void SetBody(BodyPart value)
        {
            if (value == null)
            {
                // The exception names the parameter "Body", not "value".
                throw new ArgumentNullException("Body");
            }

            m_pBody = value;
            // The previous body, if any, is neither detached nor disposed here. Passing true here
            // differs from Parse, which passes false.
            m_pBody.Attach(this, true);
        }

        #endregion

        #endregion
    }
}
