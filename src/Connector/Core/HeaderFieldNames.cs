/*
 * Collects header field names as compile-time constants in their usual mixed-case spelling, so
 * code that builds or looks up header fields shares a single spelling. Because they are const,
 * each value is copied into calling code at compile time, and changing one requires those callers
 * to be rebuilt.
 */
namespace Connector.Core
{
    /// <summary>
    /// Header field names (RFC 5322, RFC 2045).
    /// </summary>
    public static class HeaderFieldNames
    {
        public const string Subject = "Subject";
        public const string From = "From";
        public const string To = "To";
        public const string Cc = "Cc";
        public const string Sender = "Sender";
        public const string Keywords = "Keywords";
        public const string Date = "Date";
        public const string Comments = "Comments";
        public const string ContentID = "Content-ID";
        public const string ContentDescription = "Content-Description";
        public const string ContentLocation = "Content-Location";
        public const string ContentLanguage = "Content-Language";
        public const string ContentBase = "Content-Base";
        public const string ContentMD5 = "Content-MD5";
        public const string ContentTransferEncoding = "Content-Transfer-Encoding";
        public const string ContentType = "Content-Type";
        public const string ContentDisposition = "Content-Disposition";
    }
}
