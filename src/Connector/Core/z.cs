namespace Connector.Core
{
    /// <summary>
    /// Content-Transfer-Encoding values (RFC 2045 6.1), lower case.
    /// </summary>
    public static class z
    {
        public const string Bw = "7bit";
        public const string Bx = "quoted-printable";
        public const string BY = "base64";
        public const string By = "8bit";
        public const string BX = "binary";
    }
}
