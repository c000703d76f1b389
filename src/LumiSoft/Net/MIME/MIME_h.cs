using System.Text;
using Connector.Core;

namespace LumiSoft.Net.MIME
{
    /// <summary>
    /// This is base class for MIME header fields.
    /// </summary>
    public abstract class MIME_h
    {
        /// <summary>
        /// Gets this header field as string, line end included.
        /// </summary>
        /// <param name="wordEncoder">8-bit word encoder. Value null means no encoding.</param>
        /// <param name="parmetersCharset">Charset to use to encode 8-bit parameters. For example: file name.</param>
        /// <param name="reEncode">If true always generates new field text. Otherwise returns original source(eg. if parsed from source).</param>
        /// <returns>Returns this header field as string.</returns>
        public abstract string ToString(EncodingOptions wordEncoder, Encoding parmetersCharset, bool reEncode);

        /// <summary>
        /// Gets if this header field has been modified since it was parsed (or was never parsed).
        /// </summary>
        public abstract bool IsModified { get; }

        /// <summary>
        /// Gets header field name.
        /// </summary>
        public abstract string Name { get; }
    }
}
