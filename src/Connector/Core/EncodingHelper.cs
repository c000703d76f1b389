using System;
using System.Text;

namespace Connector.Core
{
    /// <summary>
    /// RFC 2047 "B" encoded-word helper.
    /// </summary>
    public static class EncodingHelper
    {
        /// <summary>
        /// Decodes the text of a "B" encoded word: base64 to bytes, then the bytes in the charset.
        /// </summary>
        public static string DecodeBEncoded(Encoding charset, string base64Text)
        {
            return charset.GetString(Convert.FromBase64String(base64Text));
        }
    }
}
