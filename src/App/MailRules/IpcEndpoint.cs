/*
 * Builds the IPC address shared by Logger's server and RemoteLogClient from a port read from the
 * global SettingsStore2 store, defaulting to 9998.
 */
using App.Dialogs;
using Lookup;

namespace App.MailRules
{
    internal static class IpcEndpoint
    {
        internal const string ChannelName = "Pop3ConnectorCommunication";
        internal const string ProtocolName = "ipc";

        internal static int GetPort()
        {
            return SettingsStore2.GetGlobalStore().Get<int>(LookupTables.ED(), 9998);
        }

        internal static string GetChannelAddress()
        {
            return LookupTables.Ed() + GetEndpointName();
        }

        internal static string GetEndpointName()
        {
            // The port fills LookupTables.EE() as a format argument.
            return string.Format(LookupTables.EE(), GetPort());
        }
    }
}
