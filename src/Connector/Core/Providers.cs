namespace Connector.Core
{
    /// <summary>
    /// Media types of the bodies that the MimeEntity factory methods create.
    /// </summary>
    public static class Providers
    {
        /// <summary>
        /// Text bodies.
        /// </summary>
        public static class TextProviders
        {
            public const string Plain = "text/plain";
            public const string PlainEncoded = "text/plain";
        }

        /// <summary>
        /// Bodies made from a stream or a file.
        /// </summary>
        public static class StreamProviders
        {
            public const string Default = "application/octet-stream";
        }
    }
}
