using System;
using LumiSoft.Net.MIME;

namespace Connector.Core
{
    /// <summary>
    /// Makes the field object of a parsed header field: Content-Type and Content-Disposition get their
    /// parsed classes, every other field is unstructured.
    /// </summary>
    public class HeaderParser
    {
        /// <summary>
        /// Parses one header field from its source text (folded lines and line end included).
        /// </summary>
        internal MIME_h Parse(string field)
        {
            string name = field.Split(':')[0].Trim();
            if (string.Equals(name, HeaderFieldNames.ContentType, StringComparison.OrdinalIgnoreCase)) {
                return new ContentType(string.Empty).Load(field);
            }
            if (string.Equals(name, HeaderFieldNames.ContentDisposition, StringComparison.OrdinalIgnoreCase)) {
                return new ContentDisposition(string.Empty).Load(field);
            }

            return MIME_h_Unstructured.Parse(field);
        }
    }
}
