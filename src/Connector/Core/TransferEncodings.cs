/*
 * Supplies the five transfer-encoding tokens as constants; an exact, case-sensitive comparison
 * matches them only against lower-case input.
 */
namespace Connector.Core
{
    /// <summary>
    /// Content-Transfer-Encoding values (RFC 2045 6.1), lower case.
    /// </summary>
    public static class TransferEncodings
    {
        public const string SevenBit = "7bit";
        public const string QuotedPrintable = "quoted-printable";
        public const string Base64 = "base64";
        public const string EightBit = "8bit";
        public const string Binary = "binary";
    }
}
