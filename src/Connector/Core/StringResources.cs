namespace Connector.Core
{
    /// <summary>
    /// Exception messages of the MIME entity.
    /// </summary>
    public static class StringResources
    {
        public const string ContentHeaderGetFailed = "The 'Content-Type' header field is not a parsed content type field.";
        public const string DispositionHeaderGetFailed = "The 'Content-Disposition' header field is not a parsed content disposition field.";
    }
}
