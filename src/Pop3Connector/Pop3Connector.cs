/*
 * Declares log severity levels and server connection security options.
 */
namespace Pop3Connector
{
    public enum LogLevel
    {
        /// <summary>
        /// Higher values mean higher severity, so level &gt;= Info excludes both debug levels.
        /// </summary>
        DebugFine = 10,
        Debug = 20,
        Info = 30,
        Important = 35,
        Error = 40,
        Fatal = 50
    }

    [System.Serializable()]
    public enum ServerSettingsSecurity
    {
        No_security = 0,
        SSL = 1,
        TLS = 2,
        TLS_if_supported = 3
    }
}
