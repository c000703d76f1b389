/*
 * Holds the SMTP delivery settings as one serializable struct: server, port, security mode, user
 * name, password, timeout and whether copies are kept. Every field has a plain getter and setter
 * with no checks, so null or empty strings and a zero port or timeout are stored as given. Being a
 * struct, default(ConnectionSettings) starts with null strings, zeroes and false, and each
 * assignment copies the whole value.
 */
using System;
using Pop3Connector;

namespace App.Dialogs
{
    /// <summary>
    /// SMTP delivery settings; a value type that crosses IPC by value.
    /// </summary>
    [Serializable]
    public struct ConnectionSettings
    {
        private string server;
        private uint port;
        private ServerSettingsSecurity security;
        private string userName;
        private string password;
        private uint timeout;
        private bool keepCopies;

        public string GetServer() => server;

        public void SetServer(string value) => server = value;

        public uint GetPort() => port;

        public void SetPort(uint value) => port = value;

        public ServerSettingsSecurity GetSecurity() => security;

        public void SetSecurity(ServerSettingsSecurity value) => security = value;

        public string GetUserName() => userName;

        public void SetUserName(string value) => userName = value;

        public string GetPassword() => password;

        public void SetPassword(string value) => password = value;

        /// <summary>
        /// In seconds.
        /// </summary>
        public uint GetTimeout() => timeout;

        public void SetTimeout(uint value) => timeout = value;

        public bool GetKeepCopies() => keepCopies;

        public void SetKeepCopies(bool value) => keepCopies = value;
    }
}
