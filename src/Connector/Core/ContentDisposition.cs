namespace Connector.Core
{
    /// <summary>
    /// Content-Disposition header field: disposition type and parameters (RFC 2183).
    /// </summary>
    public class ContentDisposition : ParameterHeader
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="type">Disposition type, e.g. attachment.</param>
        public ContentDisposition(string type) : base(HeaderFieldNames.ContentDisposition, type)
        {
        }

        /// <summary>
        /// Sets the filename parameter.
        /// </summary>
        public void SetFileName(string fileName)
        {
            SetParameter("filename", fileName);
        }

        /// <summary>
        /// Sets the size parameter in octets. A negative size (unknown) removes it.
        /// </summary>
        public void SetSize(long size)
        {
            SetParameter("size", size < 0 ? null : size.ToString());
        }
    }
}
