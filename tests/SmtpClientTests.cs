/*
 * Runs SmtpClient and ConnectionTestForm against loopback servers and checks the exact lines they
 * send. Most tests use a ScriptedPeer, which is built from a greeting and a function that maps
 * each received line to a reply. Its Received() lists the lines in order, so each assertion fixes
 * both the commands and their sequence. One test writes its own TcpListener server for the
 * STARTTLS upgrade, which checks both the switch to TLS and that Disconnect closes the socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Linq;
using System.Threading;
using App.Dialogs;
using App.MailRules;
using App.Views;
using Connector.Core;
using Lookup;
using Pop3Connector;
using Xunit;

namespace App.Tests
{
    public class SmtpClientTests
    {
        [Fact]
        public void SessionGreetsLogsInAndSendsDotStuffedData()
        {
            // Set by the DATA command and cleared by the lone "." line; while true, body lines get
            // a null reply.
            bool inData = false;
            Func<string, string> server = line =>
            {
                if (inData)
                {
                    // Only the bare "." ends the body; a stuffed ".." line keeps inData true.
                    inData = line != ".";
                    return inData ? null : "250 queued";
                }
                // A multiline reply with hyphen continuations, offering STARTTLS but not 8BITMIME,
                // which the two SupportsOption assertions below rely on.
                if (line.StartsWith("EHLO")) return "250-mx.test hello\r\n250-SIZE 1000\r\n250-AUTH CRAM-MD5 LOGIN\r\n250 STARTTLS";
                // AUTH LOGIN exchange: the command and the first base64 line each get a 334
                // prompt, and the second base64 line gets 235.
                if (line == "AUTH LOGIN" || line == "dQ==") return "334 next";
                if (line == "cA==") return "235 ok";
                if (line == "DATA") { inData = true; return "354 go"; }
                if (line == "QUIT") return "221 bye";
                return "250 ok";
            };
            // The greeting is multiline as well, so Connect must read past the "220-" continuation
            // line.
            using (ScriptedPeer peer = new ScriptedPeer("220-mx.test\r\n220 ready", server))
            {
                using (SmtpClient client = new SmtpClient())
                {
                    client.Connect("127.0.0.1", peer.Port, false, 5000);
                    client.SayHello("me");
                    Assert.True(client.SupportsOption(ClientOptions.StartTls));
                    Assert.False(client.SupportsOption(ClientOptions.EightBitMime));
                    // CRAM-MD5 is listed first, yet the expected transcript shows AUTH LOGIN being
                    // used.
                    client.Authenticate(client.CreateCredentials("u", "p"));
                    client.MailFrom("a@x.test");
                    client.RcptTo("b@y.test");
                    // The body mixes LF and CRLF and has lines that start with a dot. The
                    // transcript shows each line sent separately with every leading dot doubled
                    // and a final "." added after "end".
                    client.SendMessage(new MemoryStream(Encoding.ASCII.GetBytes("Subject: s\r\n\r\n.one\nx\n.\r\nend")));
                }
                // QUIT is never called directly, so it comes from disposing the client.
                Assert.Equal(new[] { "EHLO me", "AUTH LOGIN", "dQ==", "cA==", "MAIL FROM:<a@x.test>", "RCPT TO:<b@y.test>", "DATA",
                    "Subject: s", "", "..one", "x", "..", "end", ".", "QUIT" }, peer.Received());
            }
        }

        [Fact]
        public void RefusedRepliesThrowAndEhloFallsBackToHelo()
        {
            Func<string, string> server = line =>
            {
                // A 502 to EHLO makes SayHello retry with HELO, which is why element 1 of Received
                // is "HELO me".
                if (line.StartsWith("EHLO")) return "502 not implemented";
                if (line.StartsWith("AUTH")) return "535 5.7.8 bad credentials";
                if (line.StartsWith("RCPT")) return "550-no such\r\n550 user";
                return "250 ok";
            };
            using (ScriptedPeer peer = new ScriptedPeer("220 ready", server))
            using (SmtpClient client = new SmtpClient())
            {
                client.Connect("127.0.0.1", peer.Port, false, 5000);
                client.SayHello("me");
                Assert.Equal("HELO me", peer.Received()[1]);
                // After a HELO fallback no options are known, so StartTls counts as unsupported.
                Assert.False(client.SupportsOption(ClientOptions.StartTls));
                // The exception message is the server's reply line unchanged.
                Assert.Equal("535 5.7.8 bad credentials", Assert.Throws<ReplyException>(() => client.Authenticate(client.CreateCredentials("u", "p"))).Message);
                // For a multiline reply, only the last line "550 user" becomes the message.
                Assert.Equal("550 user", Assert.Throws<ReplyException>(() => client.RcptTo("b@y.test")).Message);
            }
        }

        [Fact]
        public void StartTlsSwitchesToTlsAndDisconnectClosesTheConnection()
        {
            // localhost.pfx: a self-made certificate for CN=localhost, without a password.
            X509Certificate2 certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx"), "");
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string afterQuit = null;
            Thread server = new Thread(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    Stream stream = peer.GetStream();
                    StreamReader plain = new StreamReader(stream);
                    // Writing text.Length + 2 bytes is right only because ASCII encodes one byte
                    // per character.
                    Action<Stream, string> write = (s, text) => s.Write(Encoding.ASCII.GetBytes(text + "\r\n"), 0, text.Length + 2);
                    write(stream, "220 ready");
                    // Consumes EHLO; the next ReadLine consumes STARTTLS before the 220 that
                    // starts the handshake.
                    plain.ReadLine();
                    write(stream, "250-mx.test\r\n250 STARTTLS");
                    plain.ReadLine();
                    write(stream, "220 go ahead");
                    // The TLS handshake runs on the same socket once the 220 reply is sent.
                    SslStream tls = new SslStream(stream);
                    tls.AuthenticateAsServer(certificate);
                    StreamReader reader = new StreamReader(tls);
                    // Reads QUIT, which must already arrive over TLS.
                    reader.ReadLine();
                    write(tls, "221 bye");
                    // With the timeout set, an open connection throws instead of blocking. A
                    // closed one makes ReadLine return null, which is recorded as "closed".
                    peer.ReceiveTimeout = 5000;
                    try
                    {
                        afterQuit = reader.ReadLine() ?? "closed";
                    }
                    catch (Exception)
                    {
                        afterQuit = "left open";
                    }
                }
            });
            server.Start();

            using (SmtpClient client = new SmtpClient())
            {
                // Accepts only the exact server certificate by comparing hashes.
                client.CertificateValidator = (sender, cert, chain, errors) => cert.GetCertHashString() == certificate.GetCertHashString();
                client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, false, 5000);
                client.SayHello("me");
                client.StartTls();
                Assert.True(client.IsSecure);
                client.Disconnect();
            }
            // Bounds the wait so a stuck server thread fails the test instead of hanging it.
            Assert.True(server.Join(10000));
            listener.Stop();
            Assert.Equal("closed", afterQuit);
        }

        [Fact]
        public void ConnectionTestFormLogsEachStepAFailedLoginAndAServerEvent()
        {
            TestHome.Use();
            Func<string, string> server = line =>
            {
                if (line.StartsWith("EHLO")) return "250-mx.test\r\n250 AUTH PLAIN";
                if (line.StartsWith("AUTH")) return "535 5.7.8 bad credentials";
                return "221 bye";
            };
            ConnectionSettings settings = default(ConnectionSettings);
            settings.SetServer("127.0.0.1");
            // TLS_if_supported, and this EHLO reply offers no STARTTLS, so the transcript goes
            // straight to AUTH.
            settings.SetSecurity(ServerSettingsSecurity.TLS_if_supported);
            settings.SetUserName("u");
            settings.SetPassword("p");
            ScriptedPeer peer = new ScriptedPeer("220 ready", server);
            settings.SetPort((uint)peer.Port);
            using (ConnectionTestForm form = new ConnectionTestForm(settings))
            {
                // Called like an event handler, with null sender and arguments.
                form.RunTest(null, null);
                string[] log = form.Controls.Find(LookupTables.LogBoxName(), true)[0].Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // Four step lines come before the error line: start, server with port and
                // security, hello and login.
                Assert.Equal(new[] { "TestStartText", "127.0.0.1:" + peer.Port + " TLS_if_supported", "HelloText", "LoginText" }, log.Take(4));
                Assert.StartsWith("ErrorText" + typeof(ReplyException).FullName + ": 535 5.7.8 bad credentials", log[4]);
                // EHLO uses the machine's host name, AUTH PLAIN puts the credentials in its
                // initial response, and QUIT is still sent after the failed login.
                Assert.Equal(new[] { "EHLO " + Dns.GetHostName(), "AUTH PLAIN AHUAcA==", "QUIT" }, peer.Received());

                // With the peer gone, the second run cannot connect, and the log shows the server
                // event text.
                peer.Dispose();
                form.RunTest(null, null);
                Assert.Contains(LookupTables.ServerEventText(), form.Controls.Find(LookupTables.LogBoxName(), true)[0].Text);
            }

            // A server that offers STARTTLS in its greeting reply is asked for it.
            using (ScriptedPeer tls = new ScriptedPeer("220 ready", line => line.StartsWith("EHLO") ? "250-mx.test\r\n250 STARTTLS" : line == "STARTTLS" ? "454 not now" : "221 bye"))
            {
                // Reuses the same settings, with only the port changed.
                settings.SetPort((uint)tls.Port);
                using (ConnectionTestForm form = new ConnectionTestForm(settings))
                {
                    form.RunTest(null, null);
                    // STARTTLS is sent right after EHLO; its 454 refusal does not stop the run
                    // from finishing.
                    Assert.Equal("STARTTLS", tls.Received()[1]);
                }
            }
        }
    }
}
