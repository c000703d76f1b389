// TEMPORARY compile scaffold for the application area: replace each type with the real one and delete this file.
using System;
using System.Collections.Generic;
namespace App.Dialogs
{
    [Serializable]
    public struct ConnectionSettings
    {
        public string GetServer() { throw new NotImplementedException(); }
        public void SetServer(string v) { throw new NotImplementedException(); }
        public uint GetPort() { throw new NotImplementedException(); }
        public void SetPort(uint v) { throw new NotImplementedException(); }
        public Pop3Connector.ServerSettingsSecurity GetSecurity() { throw new NotImplementedException(); }
        public void SetSecurity(Pop3Connector.ServerSettingsSecurity v) { throw new NotImplementedException(); }
        public string GetUserName() { throw new NotImplementedException(); }
        public void SetUserName(string v) { throw new NotImplementedException(); }
        public string GetPassword() { throw new NotImplementedException(); }
        public void SetPassword(string v) { throw new NotImplementedException(); }
        public uint GetTimeout() { throw new NotImplementedException(); }
        public void SetTimeout(uint v) { throw new NotImplementedException(); }
        public bool GetKeepCopies() { throw new NotImplementedException(); }
        public void SetKeepCopies(bool v) { throw new NotImplementedException(); }
    }
    class AppSettings
    {
        public const int EE = 25;
    }
}
namespace App.MailRules
{
    internal class SettingsStore
    {
        public T a<T>(string key, T def) { throw new NotImplementedException(); }
        public void A(string key, bool v) { throw new NotImplementedException(); }
        public void A(string key, string v) { throw new NotImplementedException(); }
        public void A(string key, uint v) { throw new NotImplementedException(); }
        public void A(string key, int v) { throw new NotImplementedException(); }
    }
    internal static class SettingsStore2
    {
        public static SettingsStore A() { throw new NotImplementedException(); }
        public static List<MailAccount> GetAccounts() { throw new NotImplementedException(); }
        public static List<MailAccount> b() { throw new NotImplementedException(); }
        public static void A(List<MailAccount> l) { throw new NotImplementedException(); }
        public static App.Dialogs.ConnectionSettings B() { throw new NotImplementedException(); }
        public static void A(App.Dialogs.ConnectionSettings s) { throw new NotImplementedException(); }
        public static uint C() { throw new NotImplementedException(); }
    }
    internal static class AppData
    {
        public static string b() { throw new NotImplementedException(); }
        public static string C() { throw new NotImplementedException(); }
        // Engine-facing (issue 7): the stored-messages folder, created on demand.
        public static string GetStoredFolder() { throw new NotImplementedException(); }
    }
    internal static class ImageResources
    {
        public static System.Drawing.Icon LoadIcon() { throw new NotImplementedException(); }
    }
}
namespace AppSettings
{
    internal static class LicenseValidator
    {
        public static bool b() { throw new NotImplementedException(); }
        public static bool A(string key, out string message) { throw new NotImplementedException(); }
        public static bool a(string key, out string message) { throw new NotImplementedException(); }
    }
    internal static class ProductInfo
    {
        public static string A() { throw new NotImplementedException(); }
    }
}
