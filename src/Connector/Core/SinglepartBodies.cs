using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Connector.Core;
using App.Dialogs;
using App.MailRules;
using App.Views;
using Lookup;

namespace Connector.Core {
    public class ContentParserRegistry {
        private Dictionary<string, Type> contentTypes;

        public ContentParserRegistry() {
            // Keys match case-insensitively. Add throws on two keys that are equal under this
            // comparer, so such a pair fails the constructor.
            contentTypes = new Dictionary<string, Type>(StringComparer.CurrentCultureIgnoreCase);
            contentTypes.Add(LookupTables.aw(), typeof(App.Views.ApplicationPkcs7MimeBody));
            contentTypes.Add(LookupTables.aX(), typeof(App.Dialogs.MessageRfc822Body));
            contentTypes.Add(LookupTables.ax(), typeof(App.Dialogs.MultipartAlternativeBody));
            contentTypes.Add(LookupTables.aY(), typeof(App.Views.MultipartDigestBody));
            contentTypes.Add(LookupTables.ay(), typeof(App.Views.MultipartEncryptedBody));
            contentTypes.Add(LookupTables.aZ(), typeof(App.Views.MultipartFormDataBody));
            contentTypes.Add(LookupTables.az(), typeof(App.Views.MultipartMixedBody));
            contentTypes.Add(LookupTables.BA(), typeof(App.Views.MultipartParallelBody));
            contentTypes.Add(LookupTables.Ba(), typeof(App.Views.MultipartRelatedBody));
            contentTypes.Add(LookupTables.BB(), typeof(App.Views.MultipartReportBody));
            contentTypes.Add(LookupTables.Bb(), typeof(App.Views.MultipartSignedBody));
            contentTypes.Add(LookupTables.BC(), typeof(App.Views.MessageDeliveryStatusBody));
        }

        /// <summary>
        /// Maps the content type to an entity class, then calls that class's static Parse by
        /// reflection. Each mapped type must declare or inherit a non-public static method with
        /// that name, taking (owner, defaultContentType, stream) in that order. If none is found,
        /// GetMethod returns null and the call fails. More than one overload by that name makes
        /// GetMethod throw. Exceptions from the parser reach the caller wrapped in
        /// TargetInvocationException.
        /// </summary>
        public BodyPart Parse(MimeEntity owner, ForwardingStream stream, ContentType defaultContentType) {
            // Check owner argument
            if (owner == null) {
                throw new ArgumentNullException(LookupTables.au());
            }

            // Check stream argument
            if (stream == null) {
                throw new ArgumentNullException(LookupTables.av());
            }

            // Check defaultContentType argument
            if (defaultContentType == null) {
                throw new ArgumentNullException(LookupTables.aV());
            }

            // Get stream content type
            string contentType = defaultContentType.GetMediaType();
            // Falls back in two steps. The default type is used when the owner has no content
            // type. A fixed value is used when reading the owner's content type throws.
            try 
            {
                if (owner.GetContentType() != null) {
                    contentType = owner.GetContentType().GetMediaType();
                }
            } 
            catch 
            {
                contentType = LookupTables.Bc();
            }

            // Get Type that describes entity
            Type entityType = null;
            // An exact full content type match wins over the media-type fallback below.
            if (contentTypes.ContainsKey(contentType)) {
                entityType = contentTypes[contentType];
            }
            else {
                // With no '/', the whole string is taken as the media type. It is lowercased, so
                // the values compared below must be lower case to match.
                string mediaType = contentType.Split('/')[0].ToLowerInvariant();
                if (mediaType == LookupTables.BD()) {
                    entityType = typeof(App.Views.BinaryBody);
                }
                else if (mediaType == LookupTables.Bd()) {
                    entityType = typeof(App.Views.AudioBody);
                }
                else if (mediaType == LookupTables.BE()) {
                    entityType = typeof(App.Views.ImageBody);
                }
                else if (mediaType == LookupTables.Be()) {
                    entityType = typeof(App.Views.MessageBody);
                }
                else if (mediaType == LookupTables.BF()) {
                    entityType = typeof(App.Dialogs.MultipartBody);
                }
                else if (mediaType == LookupTables.n()) {
                    entityType = typeof(App.Views.TextContent);
                }
                else if (mediaType == LookupTables.Bf()) {
                    entityType = typeof(App.Views.PlainContent);
                }
                else {
                    // Any media type not listed falls through to GenericContent, so every content
                    // type resolves to some entity class.
                    entityType = typeof(App.Views.GenericContent);
                }
            }
            
            // Parse stream and return constructed entity
            return (BodyPart)entityType.GetMethod(LookupTables.BG(), (System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy)).Invoke(null, new object[] { owner, defaultContentType, stream });
        }
    }
}

namespace App.Dialogs
{
    /// <summary>
    /// This class represents simple mime entity what data is stored to stream.
    /// </summary>
    public abstract class StreamContent : BodyPart
    {
        private bool modified;
        private Stream data;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="contentType">Content type.</param>
        public StreamContent(ContentType contentType) : base(contentType)
        {
            if (contentType == null) {
                throw new ArgumentNullException(LookupTables.aU());
            }

            // Each entity starts with its own empty buffer. Parsers fill it through
            // GetRawStream().
            data = new MemoryStream();
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        ~StreamContent()
        {
            // Closing the buffer only when the entity is collected keeps its memory alive until
            // then.
            if (data != null)
            {        
                data.Close();
            }
        }

        #region function Attach

        /// <summary>
		/// Attaches this entity to the specified owner.
        /// </summary>     
		/// <param name="owner">Owner entity.</param>
		/// <param name="setContentType">If true, the owner's content type is set to this entity's media type.</param>
        internal override void Attach(MimeEntity owner, bool setContentType)
        {
            // The base attach runs first so that base.Owner() below already returns the new owner.
            base.Attach(owner, setContentType);

            if (setContentType)
            {     
                // If content-type header is missing or stored content-type doesn't equal media type header value
                if (base.Owner().GetContentType() == null || !string.Equals(base.Owner().GetContentType().GetMediaType(), base.MediaType(), StringComparison.InvariantCultureIgnoreCase))
                {
                    base.Owner().SetContentType(new ContentType(base.MediaType()));
                }
            }
        }

        #endregion

        #region Writer

        /// <summary>
        /// Writes entity data to the specified stream.
        /// </summary>
        /// <param name="stream">Stream where to write data.</param>
        /// <param name="options">Header encoding options.</param>
        /// <param name="encoding">Header text encoding.</param>
        /// <param name="unfoldHeaders">If true all folding will be removed from headers.</param>
        protected internal override void WriteContent(Stream stream, EncodingOptions options, System.Text.Encoding encoding, bool unfoldHeaders)
        {
            if (stream == null) {
                throw new ArgumentNullException(LookupTables.av());
            }

            // write data
            ValueRules.CopyStream(GetEncodedStream(), stream, 84000);
        }

        #endregion

        #region function SetData

        /// <summary>
        /// Sets whether the entity is marked as modified.
        /// </summary>
        /// <param name="value">Modified flag.</param>
        protected void SetModified(bool value)
        {
            modified = value;
        }

        /// <summary>
        /// Gets entity raw data.
        /// </summary>
        /// <exception cref="InvalidOperationException">Is raied when this entity isn't bounded to mime parser.</exception>  
        public Stream GetEncodedStream()
        {
            if (base.Owner() == null)
            {
                throw new InvalidOperationException(LookupTables.StringAt778());
            }

            // Rewound on every call, and the live buffer is returned, not a copy. Writing to it
            // changes the entity without setting the modified flag.
            data.Position = 0;

            return data;
        }

        /// <summary>
        /// Sets entity raw data. After set entity will be marked as modified, so that new data will be used to generate entity bytes.
        /// </summary>
        /// <param name="transferEncoding">Transfer-Encoding used for encoding raw data.</param>
        /// <param name="stream">Stream what contains data.</param>
        /// <exception cref="ArgumentException">Is raised when <b>transferEncoding</b> is empty string.</exception>
        /// <exception cref="ArgumentNullException">Is raised when <b>stream</b> or <b>transferEncoding</b> is null reference.</exception>
        public void SetContent(string transferEncoding, Stream stream)
        {
            if (transferEncoding == null) {
                throw new ArgumentNullException(LookupTables.StringAt788());
            }
            if (transferEncoding == string.Empty) {
                throw new ArgumentException(LookupTables.StringAt789());
            }
            if (stream == null) {
                throw new ArgumentNullException(LookupTables.av());
            }
            // Entity must be bounded to message before calling this method.
            if (base.Owner() == null)
            {
                throw new InvalidOperationException(LookupTables.StringAt778());
            }

            // If content-type header is missing or doesn't equal the media type.
            if(base.Owner().GetContentType() == null || !string.Equals(base.Owner().GetContentType().GetMediaType(),base.MediaType(),StringComparison.InvariantCultureIgnoreCase)){
                base.Owner().SetContentType(new ContentType(base.MediaType()));
            }

            // The value stored here is what GetDecodedStream() reads back to choose the decoder.
            base.Owner().SetContentTransferEncoding(transferEncoding);
            // Truncate first so no bytes from a longer previous content are left after the new
            // data.
            data.SetLength(0);
            
            ValueRules.CopyStream(stream, data, 84000);

            // Set only after the copy has finished, so a failed copy does not mark the entity
            // modified.
            modified = true;
        }

        #endregion

        #region function GetDataStream

        /// <summary> 
		/// Gets entity data decoded according to its transfer encoding.
        /// </summary>
        /// <returns>Returns decoding stream.</returns>
        /// <exception cref="NotSupportedException">Is raised when entity transfer encoding isn't supported.</exception>
        /// <exception cref="InvalidOperationException">Is raised when this entity isn't bounded to mime parser.</exception>
        public Stream GetDecodedStream()
        {
            // Entity must be bounded to message before calling this method.
            if (base.Owner() == null)
            {
                throw new InvalidOperationException(LookupTables.StringAt778());
            }

			string transferEncoding = global::Connector.Core.TransferEncodings.SevenBit;
            if (base.Owner().GetContentTransferEncoding() != null) {
                // Lowercased because the checks below use ordinal ==. The header's casing does not
                // matter, as long as the constants compared against are lower case.
                transferEncoding = base.Owner().GetContentTransferEncoding().ToLowerInvariant();
            }
            // Every returned stream reads the live buffer from the start. Any later call that
            // moves data.Position affects a stream that is still open.
            data.Position = 0;
			if (transferEncoding == global::Connector.Core.TransferEncodings.QuotedPrintable)
            {
                return new ReadWriteStream(new ForwardingStream(data,false), FileAccess.Read);
            }
            if (transferEncoding == global::Connector.Core.TransferEncodings.Base64)
            {
				CompressedStream decoder = new CompressedStream(data,false,true,FileAccess.Read);
                decoder.SetIgnoreInvalid(true);
                return decoder;
            }
			if (transferEncoding == global::Connector.Core.TransferEncodings.EightBit)
            {
                return new ReadOnlyStream(data,FileAccess.Read);
            }
			if (transferEncoding == global::Connector.Core.TransferEncodings.Binary)
            {
                return new ReadOnlyStream(data,FileAccess.Read);
            }
			if (transferEncoding == global::Connector.Core.TransferEncodings.SevenBit)
            {
                return new ReadOnlyStream(data,FileAccess.Read);
            }

            // The message uses the header value in its original case, not the lowercased copy.
            throw new NotSupportedException(LookupTables.StringAt790() + base.Owner().GetContentTransferEncoding() + LookupTables.aN());
        }

        /// <summary>
        /// Sets entity data, encoding it with the specified transfer encoding.
        /// After set, entity will be marked as modified, so that new data will be used to generate entity bytes.
        /// </summary>
        /// <param name="stream">Stream what contains data.</param> 
        /// <param name="transferEncoding">Content transfer encoding.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>stream</b> or <b>transferEncoding</b> is null reference.</exception>
        /// <exception cref="NotSupportedException">Is raised when the transfer encoding isn't supported.</exception>
        public void LoadAs(Stream stream, string transferEncoding)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.av());
            }
            if (transferEncoding == null)
            {
                throw new ArgumentNullException(LookupTables.Bm());
            }

            // Matching is case-insensitive here, and the caller's spelling is stored unchanged.
            // GetDecodedStream() lowercases it on read.
            if (string.Equals(transferEncoding, global::Connector.Core.TransferEncodings.QuotedPrintable, StringComparison.InvariantCultureIgnoreCase))
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    ReadWriteStream encoder = new ReadWriteStream(new ForwardingStream(buffer,false),FileAccess.ReadWrite);
                    ValueRules.CopyStream(stream, encoder, 84000);
                    // Flush before rewinding, so encoded bytes still held by the encoder reach
                    // buffer before SetContent copies it.
                    encoder.Flush();
                    
                    // Rewind so SetContent copies the encoded bytes from the first byte.
                    buffer.Position = 0;

                    SetContent(transferEncoding,buffer);
                }
            }
            else if (string.Equals(transferEncoding, global::Connector.Core.TransferEncodings.Base64, StringComparison.InvariantCultureIgnoreCase))
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    CompressedStream encoder = new CompressedStream(buffer,false,true,FileAccess.ReadWrite);
                    ValueRules.CopyStream(stream, encoder, 84000);
                    encoder.Finish();

                    buffer.Position = 0;

                    SetContent(transferEncoding,buffer);
                }
            }
            else if (string.Equals(transferEncoding, global::Connector.Core.TransferEncodings.EightBit, StringComparison.InvariantCultureIgnoreCase))
            {
                SetContent(transferEncoding,stream);
            }
            else if (string.Equals(transferEncoding, global::Connector.Core.TransferEncodings.Binary, StringComparison.InvariantCultureIgnoreCase))
            {
                SetContent(transferEncoding,stream);
            }
            else if (string.Equals(transferEncoding, global::Connector.Core.TransferEncodings.SevenBit, StringComparison.InvariantCultureIgnoreCase))
            {
                SetContent(transferEncoding,stream);
            }
            else
            {
                // Thrown before SetContent is called, so the entity's data and headers stay
                // untouched.
                throw new NotSupportedException(LookupTables.StringAt790() + transferEncoding + LookupTables.aN());
            }
        }

        /// <summary>
        /// Sets entity data from the specified file. 
        /// </summary>
        /// <param name="fileName">File name from which to read data.</param>
        /// <param name="transferEncoding">Content transfer encoding.</param>
        public void LoadFileAs(string fileName, string transferEncoding)
        {
            // An empty name is not checked here. File.OpenRead throws ArgumentException for it,
            // and the using block closes the file even when LoadAs throws.
            if (fileName == null) {
                throw new ArgumentNullException(LookupTables.Bn());
            }

            using (FileStream file = File.OpenRead(fileName)) {
                LoadAs(file, transferEncoding);
            }
        }

        /// <summary>
        /// Copies decoded entity data to the specified stream. 
        /// </summary>
        /// <param name="stream">Stream where to store data.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>stream</b> is null reference.</exception>
        public void CopyTo(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.av());
            }

            // The decoding stream is disposed once the copy is done.
            using (Stream source = GetDecodedStream())
            {
                ValueRules.CopyStream(source, stream, 64000);
            }
        }

        /// <summary>
        /// Stores decoded entity data to the specified file.
        /// </summary>
        /// <param name="fileName">File where to store data.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>fileName</b> arg is null reference.</exception>
        /// <exception cref="ArgumentException">Is raised when <b>fileName</b> arg is empty string.</exception>
        public void SaveToFile(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(LookupTables.Bp());
            }
            if (fileName == string.Empty)
            {
                throw new ArgumentException(LookupTables.BQ());
            }

            // File.Create truncates an existing file before GetDecodedStream() is called. An unsupported
            // transfer encoding therefore leaves an empty file behind.
            using (FileStream file = File.Create(fileName))
            {
                using (Stream source = GetDecodedStream())
                {
                    ValueRules.CopyStream(source, file, 64000);
                }
            }
        }

        #endregion


        #region Properties Implementation

        /// <summary>
        /// Gets if message is modified since it has been loaded.
        /// </summary>
        public override bool IsModified()
        {
            // Returns the modified flag. It is false after parsing and becomes true after
            // SetContent succeeds.
            return modified;
        }

        /// <summary>
        /// Gets entity data size (octets).
        /// </summary>
        public int GetEncodedSize()
        {
            // Length of the stored, still-encoded bytes, not the decoded size. The cast to int
            // wraps for buffers over int.MaxValue bytes.
            return (int)data.Length;
        }
        
		/// <summary>
		/// Gets entity raw content data as stored.
		/// </summary>
		/// <returns>Returns data bytes.</returns>
		/// <exception cref="InvalidOperationException">Is raised when this entity isn't bounded to mime parser.</exception>
		public byte[] GetBytes()
        {
			MemoryStream buffer = new MemoryStream();
			// Copies the stored, still-encoded bytes. GetEncodedStream() throws when the entity isn't bound.
			ValueRules.CopyStream(GetEncodedStream(), buffer, 84000);
			return buffer.ToArray();
		}

		/// <summary>
		/// Gets data decoded according to its transfer encoding. 
		/// </summary>
		/// <returns>Returns decoded data bytes.</returns>
		public byte[] GetDecodedBytes()
        {
			MemoryStream buffer = new MemoryStream();
			ValueRules.CopyStream(GetDecodedStream(), buffer, 84000);
			return buffer.ToArray();
		}

        /// <summary>
        /// Gets data stream.
        /// </summary>
        protected Stream GetRawStream()
        {
            // Unlike GetEncodedStream(), this does not check for a bound owner or rewind. That lets the
            // static Parse methods fill a new entity before it is attached.
            return data;
        }
        #endregion
    }
}

namespace App.Views
{
	/// <summary>
	/// Text MIME entity.
	/// </summary>
	public class TextContent : StreamContent
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="contentType">Content-type header value.</param>
		public TextContent(string contentType) : base(new ContentType(contentType))
		{
        }

		/// <summary>
        /// Parses text entity from the specified source.
		/// </summary>
		/// <param name="owner">Owner of this entity.</param>
		/// <param name="defaultContentType">Current entity default content-type.</param>
		/// <param name="stream">Stream from where to parse entity.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>owner</b> or <b>stream</b> or <b>defaultContentType</b> is null reference.</exception>
		protected static BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // Check owner argument
            if (owner == null)
            {
                throw new ArgumentNullException(LookupTables.au());
            }

            // Check defaultContentType argument
            if (defaultContentType == null)
            {
                throw new ArgumentNullException(LookupTables.aV());
            }

            // Check stream argument
            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.av());
            }

            // Create new entity
            TextContent entity = null;
            // Content-Type header exists
            if(owner.GetContentType() != null){				
                // The owner's header wins. The default type is used only when the owner has none.
                entity = new TextContent(owner.GetContentType().GetMediaType());	
            }
            // default Content-Type used
            else{
                entity = new TextContent(defaultContentType.GetMediaType());
            }
            
            // Parse stream and return entity
            ValueRules.CopyStream(stream, entity.GetRawStream(), stream.GetBufferSize());
            // A freshly parsed entity reports unmodified, so its data is taken as it was read.
            entity.SetModified(false);

            return entity;
        }

        /// <summary>
        /// Sets text entity text data.
        /// </summary>
        /// <param name="transferEncoding">Content transfer encoding.</param>
		/// <param name="charset">Text charset any .NET  Encoding is valid.</param>
		/// <param name="text">Text to set.</param>		
		/// <exception cref="ArgumentNullException">Is raised when <b>transferEncoding</b>, <b>charset</b> or <b>text</b> is null reference.</exception>
		/// <exception cref="InvalidOperationException">Is raised when this entity isn't bounded to mime parser.</exception>
		public void SetText(string transferEncoding, System.Text.Encoding charset, string text)
        {
            // The text is encoded with charset before LoadAs, and the charset parameter is written
            // afterwards. SetContent guarantees a content-type header exists by then. If the
            // header is replaced there, any earlier charset is dropped and this write restores
            // one.
            if (transferEncoding == null) {
                throw new ArgumentNullException(LookupTables.Bm());
            }
            if (charset == null) {
                throw new ArgumentNullException(LookupTables.Bh());
            }
            if (text == null) {
                throw new ArgumentNullException(LookupTables.n());
            }
            // Entity must be bounded to message before calling this method.
            if (Owner() == null)
            {
				throw new InvalidOperationException(LookupTables.StringAt778());
            }

            // Store text to data buffer
            LoadAs(new MemoryStream(charset.GetBytes(text)),transferEncoding);

            // Update Content-Type header charset
            Owner().GetContentType().SetCharset(charset.WebName);
        }

		#region function GetText

		/// <summary>
        /// Gets entity text data.
        /// </summary>
        /// <returns>Returns entity text data.</returns>
        /// <exception cref="InvalidOperationException">Is raised when this entity isn't bounded to mime parser.</exception>
        public string GetText()
        {
            // Decodes the transfer encoding first, then reads the bytes in the header's charset.
            // An unknown charset name makes GetEncoding throw here.
            return GetCharset().GetString(GetDecodedBytes());
        }

		#endregion

		#region function GetCharset

        /// <summary>
        /// Gets the text encoding declared by the content-type header charset.
        /// </summary>
        /// <returns>Returns text encoding.</returns>
        public System.Text.Encoding GetCharset()
        {
            ContentType contentType = Owner().GetContentType();

            // If no charset, default is US-ASCII
            if(contentType == null || string.IsNullOrEmpty(contentType.GetCharset())){
                // With no charset, bytes above 127 decode as '?' under ASCIIEncoding.
                return System.Text.Encoding.ASCII;
            }

            string charset = contentType.GetCharset();
            if(charset.ToLower().StartsWith(LookupTables.StringAt1096())){
                // Substring(2) drops exactly two characters, so the prefix checked above must be
                // two characters long for the rest to be an encoding name.
                return System.Text.Encoding.GetEncoding(charset.Substring(2));
            }
            else if(string.Equals(charset,LookupTables.StringAt1097(),StringComparison.InvariantCultureIgnoreCase)){
                return System.Text.Encoding.GetEncoding(LookupTables.StringAt1098());
            }
            else if(string.Equals(charset,LookupTables.StringAt1099(),StringComparison.InvariantCultureIgnoreCase)){
                return System.Text.Encoding.GetEncoding(LookupTables.DS());
            }
            else if(string.Equals(charset,LookupTables.StringAt1100(),StringComparison.InvariantCultureIgnoreCase)){
                return System.Text.Encoding.GetEncoding(LookupTables.StringAt1101());
            }
            else{
                return System.Text.Encoding.GetEncoding(charset);
            }
        }
		#endregion
	}
}

namespace App.Views
{
	/// <summary>
	/// This class represents an entity of an unknown media type.
	/// </summary>
	public class GenericContent : StreamContent
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="contentType">Content type.</param>
		public GenericContent(string contentType) : base(new ContentType(contentType))
		{	
		 }

		#region static method Parse

		/// <summary>
        /// Parses entity from the specified source.
		/// </summary>
		/// <param name="owner">Owner of this entity.</param>
		/// <param name="defaultContentType">Current entity default content-type.</param>
		/// <param name="stream">Stream from where to parse entity.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>owner</b> or <b>stream</b> or <b>defaultContentType</b> is null reference.</exception>
		protected static BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // Check owner argument
            if (owner == null)
            {
                throw new ArgumentNullException(LookupTables.au());
            }

            // Check defaultContentType argument
            if (defaultContentType == null)
            {
                throw new ArgumentNullException(LookupTables.aV());
            }

            // Check stream argument
            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.av());
            }

            // Create new entity
			string contentType = null;
			// Any failure reading the owner's content type, including a missing header, gives the
			// fixed value. Unlike the text and plain parsers, defaultContentType is not used here.
			try{
				contentType = owner.GetContentType().GetMediaType();
			}
			catch{
				contentType = LookupTables.StringAt1102();
			}
			GenericContent entity = new GenericContent(contentType);

            // Parse stream and return entity.
            ValueRules.CopyStream(stream, entity.GetRawStream(), stream.GetBufferSize());

            return entity;
        }
        #endregion 
	}
}

namespace App.Views
{
	/// <summary>
	/// This class represents a MIME entity whose data is kept as is.
	/// </summary>
	public class PlainContent : StreamContent
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="contentType">Content type.</param>
		public PlainContent(string contentType) : base(new ContentType(contentType))
		{
        }

		/// <summary>
		/// Parses entity from the specified source.
		/// </summary>
		/// <param name="owner">Owner of this entity.</param>
		/// <param name="defaultContentType">Current entity default content-type.</param>
		/// <param name="stream">Stream from where to parse entity.</param>
		/// <exception cref="ArgumentNullException">Is raised when <b>owner</b> or <b>stream</b> or <b>defaultContentType</b> is null reference.</exception>
		protected static BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // Check owner argument
            if (owner == null)
            {
                throw new ArgumentNullException(LookupTables.au());
            }

            // Check defaultContentType argument
            if (defaultContentType == null)
            {
                throw new ArgumentNullException(LookupTables.aV());
            }

            // Check stream argument
            if (stream == null)
            {
                throw new ArgumentNullException(LookupTables.av());
            }

            // Create new entity
			PlainContent entity = null;
            // Content-Type header exists
            if(owner.GetContentType() != null){				
                entity = new PlainContent(owner.GetContentType().GetMediaType());	
            }
            // default Content-Type used
            else{
                entity = new PlainContent(defaultContentType.GetMediaType());
            }
            
            // Parse stream and return entity.
            ValueRules.CopyStream(stream, entity.GetRawStream(), stream.GetBufferSize());            

            return entity;
        }
	}
}

namespace Connector.Core {
    public class FormatKeys {
        public FormatKeys() {
        }

        public static readonly string Inline = LookupTables.Bg();
        public static readonly string Attachment = LookupTables.BH();
    }

    /// <summary>
    /// This class provides misc related MIME utility methods.
    /// </summary>
    public class EncodingOptions {
        #region Members

        private Visibility encodingMethod;
        private System.Text.Encoding charset;
        /// <summary>
        /// Folding is on unless SetSplitLongWords(false) is called.
        /// </summary>
        private bool splitLongWords = true;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="encodingMethod">Encoding method.</param>
        /// <param name="charset">Charset used for encoding.</param>
        public EncodingOptions(Visibility encodingMethod, System.Text.Encoding charset) {
            // Only charset is validated. encodingMethod is stored as given.
            if (charset == null) {
                throw new ArgumentNullException(LookupTables.Bh());
            }

            this.encodingMethod = encodingMethod;
            this.charset = charset;
        }

        #region Properties Implementation

        /// <summary>
		/// Gets if long lines must be folded.
        /// </summary>
		public bool GetSplitLongWords() {                     
            return splitLongWords;
        }

		/// <summary>
		/// Sets if long lines must be folded.
		/// </summary>
		public void SetSplitLongWords(bool value) {          
            splitLongWords = value;
        }
        
        #endregion

        #region function Encode
              
        /// <summary>
		/// Encodes word using RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification.
        /// If specified word won't encoded, then word returned as is.
        /// </summary>
        /// <param name="word">Word to encode.</param>
        public string EncodeText(string word) {
            if (RequiresEncoding(word)) {
                return EncodeWords(encodingMethod, charset, splitLongWords, word);
            }

            return word;
        }

        #endregion

        #region function Decode
              
        /// <summary>
		/// Decodes RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification encoded word.
        /// </summary>
        /// <param name="word">Word to decode.</param>
		public string DecodeText(string word) {
            if (word == null) {
                throw new ArgumentNullException(LookupTables.n());
            }

            return DecodeWords(word);
		}

        #endregion


        #region Static methods

        #region function IsNeedEncode

        /// <summary>
		/// Gets if specified text needs to be encoded according RFC 2047, all non US_ASCII(characters > 127). 
        /// </summary>
        /// <param name="text">Text to check.</param>
        public static bool RequiresEncoding(string text){
            if(text == null){
                throw new ArgumentNullException(LookupTables.n());
            }

            string value = text;
            for (int i = 0; i < value.Length; i++) {
                // Only characters above 127 count. An empty string returns false.
                if (value[i] > 127) {
                    return true;
                }
            }

            return false;
        }

		#endregion

		#region static function Encode

		/// <summary>
        /// Encodes word using RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification
        /// </summary>
		/// <param name="encodingMethod">Encoding method.</param>
		/// <param name="charset">Charset used for encoding.</param>
		/// <param name="split">If true then long words are splitted and interleaved with CRLF SPACE combinations.</param>
		/// <param name="word">Word to encode.</param>
		public static string EncodeWords(Visibility encodingMethod,System.Text.Encoding charset,bool split,string word){
            if(charset == null){
                throw new ArgumentNullException(LookupTables.Bh());
            }
            if(word == null){
                throw new ArgumentNullException(LookupTables.n());
            }

            // RFC 2047 3.
            // While there is no limit to the length of a multiple-line header field, 
            // each line of a header field that contains one or more 'encoded-word's is 
            // limited to 76 characters. 
            if(RequiresEncoding(word)){
                // We need to split long lines to RFC 2047 max 75 charachter lines
                System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
                
                // Folding enabld
                if(split){
                    // Splits by UTF-16 code units. For example, 70 characters become pieces of 30,
                    // 30 and 10. A piece never ends between the two halves of a surrogate pair: it
                    // ends before the pair instead.
                    for(int offset=0,count;offset < word.Length;offset += count){
                        count = System.Math.Min(30,word.Length - offset);
                        if(char.IsHighSurrogate(word[offset + count - 1]) && offset + count < word.Length){
                            count--;
                        }
                        parts.Add(word.Substring(offset,count));
                    }
                }
                // No folding
                else{
                    parts.Add(word);
                }

                // Encode folded parts
                System.Text.StringBuilder result = new System.Text.StringBuilder();
                for(int i=0;i<parts.Count;i++){
                    string part = parts[i];

                    // Encode to specified encoding
                    byte[] bytes = charset.GetBytes(part);

                    // BASE64
                    if(encodingMethod == Visibility.Private){
                        // Visibility.Private selects the ToBase64String form. Every other value
                        // takes the escaped form below.
                        result.Append(LookupTables.BI() + charset.WebName + LookupTables.Bi() + System.Convert.ToBase64String(bytes) + LookupTables.BJ());
                    }
                    // QuotedPrintable/Q	
                    else{
                        result.Append(LookupTables.BI() + charset.WebName + LookupTables.Bj());
                        int length = 0;
                        foreach(byte b in bytes){
                            string encoded = null;
                            // Encode all hex characters and base64 !allowed characters
                            // =, ?, _, SPACE
                            if(b > 127 || b == 61 || b == 63 || b == 95 || b == 32){
                                encoded = LookupTables.BK() + b.ToString(LookupTables.Bk());                                
                            }
                            // Characters that doesn't need encoding
                            else{
                                encoded = ((char)b).ToString();
                            }
                            result.Append(encoded);
                            length += encoded.Length;
                        }
                        result.Append(LookupTables.BJ());
                    }

                    // Folding is enabled and there are more lines, write CRLFSP
                    if(split && i < (parts.Count -1)){
                        result.Append(LookupTables.BL());                              
                    }
                }

                return result.ToString();
            }
            // No encoding required, return original word as is.
            else{
                // Text with no character above 127 is returned unchanged, even when split is true.
                return word;
            }
		}

		#endregion	
		
		#region static function Decode

        /// <summary>
		/// Decodes RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification encoded word. If specified word isn't RFC 2047
        /// encoded string, word is returned as is.
        /// </summary>
		/// <param name="word">Word to decode.</param>
		public static string DecodeWords(string word){
			if(word == null){
				throw new ArgumentNullException(LookupTables.Bl());
			}

			return ReplaceEncodedWords(word);
        }

        /// <summary>
        /// Decodes RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification encoded string and
        /// replaces encoded-words in string. If specified string isn't RFC 2047 encoded string, string is returned as is.
        /// </summary>
        /// <param name="text">RFC 2047 "Message Header Extensions for Non-ASCII Text" specfification encoded string.</param>
        /// <returns>Returns decoded string.</returns>
        public static string ReplaceEncodedWords(string text){
            // A new matcher per call, so concurrent calls never share input. The static Regex is
            // shared by all of them.
            EncodedWordMatcher matcher = new EncodedWordMatcher();
            
            if(text == null){
				throw new ArgumentNullException(LookupTables.Bl());
			}

            // ReplaceMatch looks ahead in input at each match's Index, and those indexes refer to
            // the original text. So input must hold the unreplaced string for the whole Replace
            // call, and is only overwritten with the result afterwards.
            matcher.input = text;
            matcher.input = EncodedWordRegex.Replace(matcher.input, new System.Text.RegularExpressions.MatchEvaluator(matcher.ReplaceMatch));

            return matcher.input;
        }
        #endregion
        #endregion

   
        
        #region class EncodedWordMatcher

        private sealed class EncodedWordMatcher {
            public string input;
		    #region  method ReplaceMatch
		    internal string ReplaceMatch(System.Text.RegularExpressions.Match match) {
				// Starts as the matched text, so an encoding value that is neither branch below
				// leaves the word as it was.
				string result = match.Value;

				try{
					// BASE64
					if(string.Equals(match.Groups[LookupTables.bC()].Value,LookupTables.bi(),StringComparison.InvariantCultureIgnoreCase)){
						result = EncodingHelper.DecodeBEncoded(System.Text.Encoding.GetEncoding(match.Groups[LookupTables.Bh()].Value),match.Groups[LookupTables.e()].Value);
					}
					// QuotedPrintable
					else if(string.Equals(match.Groups[LookupTables.bC()].Value,LookupTables.bJ(),StringComparison.InvariantCultureIgnoreCase)){
						// The encoded text is turned into bytes with the machine's default ANSI
						// code page before decoding. Non-ASCII characters inside it depend on that
						// code page.
						result = System.Text.Encoding.GetEncoding(match.Groups[LookupTables.Bh()].Value).GetString(ValueRules.DecodeQEncoded(System.Text.Encoding.Default.GetBytes(match.Groups[LookupTables.e()].Value)));
					}

					// RFC 2047 Next may follow multiple-words separated by CRLF SPACE, so we need to eatup LWSP(linear-white-space) that match regex MultipleEncodedWords group Separator. 
					System.Text.RegularExpressions.Match next = EncodedWordRegex.Match(input,match.Index + match.Length);
					// If there are next expression after this and seperator exists(regex group condition).
					if(next.Success && next.Index == (match.Index + match.Length)){
						// ignore LWSP separator
						// We need this ignore, because some mails folded headers has <0x20><0x20>...<0x20>CRLF instead of CRLF<0x20>..
					}
					// Copy Separator
					else{
						// The separator group is consumed as part of this match. It is put back
						// only when another encoded word does not start exactly where this match
						// ends. Two adjacent encoded words therefore join with no whitespace
						// between them, while an encoded word followed by plain text keeps its
						// whitespace.
						result += match.Groups[LookupTables.StringAt791()].Value;
					}

					return result;
				}
				// Decoding errors are ignored and the text is returned as is.
				catch{
					// If anything above throws, for example GetEncoding on an unknown charset
					// name, result still holds the matched text. The encoded word is then kept as
					// it was, and its separator is not appended.
					return result;	
				}
			}
		    #endregion
        }

        #endregion
        
        /// <summary>
        /// Compiled once and shared. Matching ignores case.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex EncodedWordRegex = new System.Text.RegularExpressions.Regex(LookupTables.BM(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);     
    }
}
