using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using App.Dialogs;
using App.MailRules;
using Connector.Core;

namespace App.Views
{
    /// <summary>
    /// SMTP client: greeting, EHLO/HELO with the server's options, STARTTLS, AUTH, the mail
    /// transaction, and QUIT on disconnect. A reply of another code than expected throws
    /// <see cref="ReplyException"/> with the reply line.
    /// </summary>
    public class SmtpClient : TcpClientConnection, IEventHost
    {
        private List<string> options = new List<string>();

        void IEventHost.SetEventSink(EventSink sink)
        {
            this.Logger = sink;
        }

        /// <summary>
        /// Connects and reads the greeting; see <see cref="TcpClientConnection.ConnectWithOptions"/>.
        /// </summary>
        public void Connect(string host, int port, bool ssl, int timeout)
        {
            this.ConnectWithOptions(host, port, ssl, timeout);
        }

        /// <summary>
        /// Sends EHLO, or HELO when the server refuses EHLO, and keeps the options it lists.
        /// </summary>
        public void SayHello(string hostName)
        {
            options.Clear();
            List<CodedLine> reply;
            try
            {
                reply = this.Command("EHLO " + hostName, 250);
            }
            catch (ReplyException)
            {
                reply = this.Command("HELO " + hostName, 250);
            }
            // The first line names the server; each further line is one option.
            for (int i = 1; i < reply.Count; i++)
            {
                options.Add(reply[i].Text);
            }
        }

        /// <summary>
        /// Gets if the last EHLO reply listed the keyword (a <see cref="ClientOptions"/> text).
        /// </summary>
        public bool SupportsOption(string keyword)
        {
            return this.GetOption(keyword) != null;
        }

        /// <summary>
        /// Sends STARTTLS and switches to TLS. The options are cleared: EHLO must be sent again.
        /// </summary>
        public void StartTls()
        {
            this.Command("STARTTLS", 220);
            this.SwitchToSecure();
            options.Clear();
        }

        /// <summary>
        /// Gets the credentials for <see cref="Authenticate"/>.
        /// </summary>
        public NetworkCredential CreateCredentials(string user, string password)
        {
            return new NetworkCredential(user, password);
        }

        /// <summary>
        /// Logs in with AUTH PLAIN, or LOGIN when the server's AUTH option does not offer PLAIN.
        /// </summary>
        public void Authenticate(NetworkCredential credentials)
        {
            string mechanisms = " " + this.GetOption(ClientOptions.Auth) + " ";
            if (mechanisms.IndexOf(" PLAIN ", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                this.Secret("AUTH PLAIN " + Base64("\0" + credentials.UserName + "\0" + credentials.Password), "AUTH PLAIN ***", 235);
            }
            else
            {
                this.Command("AUTH LOGIN", 334);
                this.Secret(Base64(credentials.UserName), "***", 334);
                this.Secret(Base64(credentials.Password), "***", 235);
            }
        }

        /// <summary>
        /// Starts a mail transaction from the address.
        /// </summary>
        public void MailFrom(string address)
        {
            this.Command("MAIL FROM:<" + address + ">", 250);
        }

        /// <summary>
        /// Adds a recipient.
        /// </summary>
        public void RcptTo(string address)
        {
            this.Command("RCPT TO:<" + address + ">", 250, 251);
        }

        /// <summary>
        /// Sends the message as DATA: CRLF line ends, lines that start with "." doubled, then the
        /// lone ".".
        /// </summary>
        public void SendMessage(Stream message)
        {
            this.Command("DATA", 354);
            MemoryStream data = new MemoryStream();
            int previous = '\n';
            int current;
            while ((current = message.ReadByte()) != -1)
            {
                if (current == '\n' && previous != '\r')
                {
                    data.WriteByte((byte)'\r');
                }
                if (current == '.' && previous == '\n')
                {
                    data.WriteByte((byte)'.');
                }
                data.WriteByte((byte)current);
                previous = current;
            }
            byte[] end = Encoding.ASCII.GetBytes(previous == '\n' ? ".\r\n" : "\r\n.\r\n");
            data.Write(end, 0, end.Length);
            this.Stream.Write(data.GetBuffer(), 0, (int)data.Length);
            this.Reply(250);
        }

        /// <summary>
        /// Sends QUIT and disconnects.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (this.IsConnected)
                {
                    this.Command("QUIT", 221);
                }
            }
            finally
            {
                base.Disconnect();
            }
        }

        protected override void OnBeforeCallback()
        {
            this.Reply(220);
        }

        private List<CodedLine> Command(string line, params int[] codes)
        {
            this.Send(line);

            return this.Reply(codes);
        }

        // Writes a line that holds credentials; the log shows only the given text.
        private void Secret(string line, string shown, int code)
        {
            this.LogWrite(this.Stream.WriteLine(line), shown);
            this.Reply(code);
        }

        // Reads the lines of a reply up to the one whose code is followed by a space.
        private List<CodedLine> Reply(params int[] codes)
        {
            List<CodedLine> reply = new List<CodedLine>();
            string text;
            do
            {
                text = this.ReadLine();
                reply.Add(CodedLine.Parse(text));
            }
            while (!reply[reply.Count - 1].Spaced);
            if (Array.IndexOf(codes, reply[reply.Count - 1].Code) < 0)
            {
                throw new ReplyException(text);
            }

            return reply;
        }

        private string GetOption(string keyword)
        {
            foreach (string option in options)
            {
                if (option.Split(' ')[0].Equals(keyword, StringComparison.OrdinalIgnoreCase))
                {
                    return option;
                }
            }

            return null;
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
