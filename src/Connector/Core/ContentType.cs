namespace Connector.Core
{
    /// <summary>
    /// Content-Type header field: media type "type/subtype" and parameters (RFC 2045 5).
    /// </summary>
    public class ContentType : ParameterHeader
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="mediaType">Media type, e.g. text/plain.</param>
        public ContentType(string mediaType) : base(HeaderFieldNames.ContentType, mediaType)
        {
        }

        /// <summary>
        /// Gets the media type "type/subtype".
        /// </summary>
        public string GetMediaType()
        {
            return GetValue();
        }

        /// <summary>
        /// Gets the charset parameter, null if none.
        /// </summary>
        public string GetCharset()
        {
            return GetParameter("charset");
        }

        /// <summary>
        /// Sets the charset parameter.
        /// </summary>
        public void SetCharset(string charset)
        {
            SetParameter("charset", charset);
        }

        /// <summary>
        /// Sets the name parameter.
        /// </summary>
        public string Param_Name
        {
            set { SetParameter("name", value); }
        }
    }
}
