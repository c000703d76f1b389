// TEMPORARY compile scaffold for the network area: replace each type with the real one and delete this file.
using System;
using System.Net;
using System.Security.Principal;
namespace App.MailRules
{
    public class EventSink
    {
        public void SetErrorHandler(EventHandler<ErrorEventArgs> h) { throw new NotImplementedException(); }
        public void AddRead(string id, GenericIdentity u, long size, string text, IPEndPoint l, IPEndPoint r) { throw new NotImplementedException(); }
        public void AddWrite(string id, GenericIdentity u, long size, string text, IPEndPoint l, IPEndPoint r) { throw new NotImplementedException(); }
        public void AddText(string id, GenericIdentity u, string text, IPEndPoint l, IPEndPoint r) { throw new NotImplementedException(); }
        public void AddException(string id, GenericIdentity u, string text, IPEndPoint l, IPEndPoint r, Exception x) { throw new NotImplementedException(); }
    }
    public class ErrorEventArgs : EventArgs
    {
        public Exception GetError() { throw new NotImplementedException(); }
    }
}
namespace App.Views
{
    public interface IEventHost
    {
        void SetEventSink(App.MailRules.EventSink sink);
    }
    public class Pop3Client : App.Dialogs.TcpClientConnection
    {
        internal void a(long size, string text) { throw new NotImplementedException(); }
        internal void A(long size, string text) { throw new NotImplementedException(); }
        internal void A(string text, Exception x) { throw new NotImplementedException(); }
        internal App.MailRules.ForwardingStream e() { throw new NotImplementedException(); }
        internal bool I() { throw new NotImplementedException(); }
        // Engine-facing API (issue 7 calls these; keep the names and signatures):
        public void Authenticate(string user, string password) { throw new NotImplementedException(); } // USER/PASS
        public Connector.Core.TransactionBatch GetMessages() { throw new NotImplementedException(); }   // UIDL + LIST
    }
    public class SmtpClient : App.Dialogs.TcpClientConnection, IEventHost
    {
        void IEventHost.SetEventSink(App.MailRules.EventSink sink) { throw new NotImplementedException(); }
        public void Connect(string host, int port, bool ssl, int timeout) { throw new NotImplementedException(); }
        public bool SupportsOption(string keyword) { throw new NotImplementedException(); }
        public void SayHello(string host) { throw new NotImplementedException(); }
        public void StartTls() { throw new NotImplementedException(); }
        public object CreateCredentials(string user, string password) { throw new NotImplementedException(); }
        public void Authenticate(object credentials) { throw new NotImplementedException(); }
        // Engine-facing API (issue 7 calls these; keep the names and signatures):
        public void MailFrom(string address) { throw new NotImplementedException(); }
        public void RcptTo(string address) { throw new NotImplementedException(); }
        public void SendMessage(System.IO.Stream message) { throw new NotImplementedException(); } // DATA, dot-stuffed
    }
}
namespace Connector.Core
{
    public class LineFormatException : Exception
    {
        public LineFormatException(string m) : base(m) { }
    }
}
