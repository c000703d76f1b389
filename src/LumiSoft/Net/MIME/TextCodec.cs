using System;

namespace LumiSoft.Net.MIME
{
    /// <summary>
    /// Header text helpers.
    /// </summary>
    public static class TextCodec
    {
        /// <summary>
        /// Unfolds a header value: removes every CRLF, so folded lines join at their leading white space
        /// and the field's own line end goes too (RFC 5322 2.2.3).
        /// </summary>
        /// <param name="value">Header value.</param>
        /// <returns>Returns unfolded value.</returns>
        public static string Unfold(string value)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }

            return value.Replace("\r\n", string.Empty);
        }
    }
}
