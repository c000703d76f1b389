namespace App.Dialogs
{
    /// <summary>
    /// Found by AccountForm before the global namespace AppSettings, which holds the licence check.
    /// </summary>
    internal static class AppSettings
    {
        /// <summary>
        /// Default SMTP port.
        /// </summary>
        public const int DefaultSmtpPort = 25;
    }
}
