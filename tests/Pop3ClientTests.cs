/*
 * Tests Pop3Client against ScriptedPeer servers on the loopback address. The first test runs a
 * full session of login, listing, retrieval, deletion and quit; the second covers a refused
 * greeting, a silent server, a wrong password, a missing UIDL command and a failed retrieval.
 * Server maps each exact command line to a canned reply, and the peer's Received list shows which
 * commands the client sent and in what order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using App.Views;
using Connector.Core;
using Lookup;
using Xunit;

namespace App.Tests
{
    public class Pop3ClientTests
    {
        /// <summary>
        /// Multi-line replies end with a lone '.' line and carry a dot-stuffed '..dot' line; any
        /// command not listed, including a wrong PASS, gets the same -ERR reply.
        /// </summary>
        private static string Server(string line)
        {
            switch (line)
            {
                case "USER u": return "+OK";
                case "PASS p": return "+OK logged in";
                case "LIST": return "+OK 2 messages\r\n1 20\r\n2 30\r\n.";
                case "UIDL": return "+OK\r\n1 uid-a\r\n2 uid-b\r\n.";
                case "RETR 2": return "+OK\r\nSubject: x\r\n\r\n..dot\r\nbody\r\n.";
                case "TOP 2 1": return "+OK\r\nSubject: x\r\n\r\n..dot\r\n.";
                case "DELE 1": return "+OK";
                case "QUIT": return "+OK bye";
            }
            return "-ERR no such message";
        }

        [Fact]
        public void SessionListsRetrievesDeletesAndQuits()
        {
            using (ScriptedPeer peer = new ScriptedPeer("+OK ready", Server))
            {
                Pop3Client client = new Pop3Client();
                client.ConnectWithOptions("127.0.0.1", peer.Port, false, 5000);
                client.Authenticate("u", "p");
                TransactionBatch batch = client.GetMessages();

                Assert.Equal(2, batch.Count());
                // 50 is the sum of the LIST sizes, 20 + 30.
                Assert.Equal(50, batch.TotalLength());
                Assert.Equal("uid-b", batch[1].GetUid());
                // Indexing by position and by UIDL value must give the same RemoteMessage object.
                Assert.Same(batch[1], batch["uid-b"]);
                // The server's '..dot' is unstuffed to '.dot', and the closing '.' line is not
                // part of the data.
                Assert.Equal("Subject: x\r\n\r\n.dot\r\nbody\r\n", Encoding.ASCII.GetString(batch[1].ReadAllBytes()));
                Assert.Equal("Subject: x\r\n\r\n.dot\r\n", Encoding.ASCII.GetString(batch[1].ReadTopBytes(1)));
                RemoteMessage first = batch[0];
                first.MarkForDeletion();
                Assert.True(first.IsMarkedForDeletion());

                client.Disconnect();
                Assert.True(first.IsDisposed());
                Assert.Equal(new[] { "USER u", "PASS p", "LIST", "UIDL", "RETR 2", "TOP 2 1", "DELE 1", "QUIT" }, peer.Received());
            }
        }

        [Fact]
        public void ErrRepliesAndSilentServersFailTheSession()
        {
            // A refused greeting leaves the client unconnected, so it can connect again.
            using (ScriptedPeer busy = new ScriptedPeer("-ERR busy", Server))
            using (ScriptedPeer peer = new ScriptedPeer("+OK ready", Server))
            {
                Pop3Client client = new Pop3Client();
                Assert.Throws<ReplyException>(() => client.ConnectWithOptions("127.0.0.1", busy.Port, false, 5000));
                Assert.False(client.IsConnected);
                client.ConnectWithOptions("127.0.0.1", peer.Port, false, 5000);
                client.Dispose();
            }

            // A server that sends no greeting in time: the timeout is reported.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Pop3Client client = new Pop3Client();
                // The listener is started but never accepts or writes, so no greeting arrives
                // within the 300 ms given to ConnectWithOptions, and the message must equal
                // LookupTables.GetString757().
                InvalidOperationException timeout = Assert.Throws<InvalidOperationException>(() => client.ConnectWithOptions("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, false, 300));
                Assert.Equal(LookupTables.GetString757(), timeout.Message);
                Assert.False(client.IsConnected);
            }
            finally
            {
                silent.Stop();
            }

            // This peer answers UIDL with -ERR and otherwise replies as Server does.
            using (ScriptedPeer peer = new ScriptedPeer("+OK ready", line => line == "UIDL" ? "-ERR not supported" : Server(line)))
            {
                Pop3Client client = new Pop3Client();
                client.ConnectWithOptions("127.0.0.1", peer.Port, false, 5000);
                ReplyException login = Assert.Throws<ReplyException>(() => client.Authenticate("u", "wrong"));
                // The wrong password gets the catch-all reply, which ReplyException splits into
                // the '-ERR' status and the text after it.
                Assert.Equal("-ERR", login.GetStatusCode());
                Assert.Equal("no such message", login.GetStatusText());

                client.Authenticate("u", "p");
                TransactionBatch batch = client.GetMessages();
                // Without UIDL the messages have no unique ids.
                Assert.Throws<NotSupportedException>(() => batch[0].GetUid());
                // Server has no entry for retrieving message 1, so the catch-all -ERR line becomes
                // the exception message.
                ReplyException retr = Assert.Throws<ReplyException>(() => batch[0].ReadAllBytes());
                Assert.Equal("-ERR no such message", retr.Message);
                client.Dispose();
                // Dispose still sends QUIT.
                Assert.Contains("QUIT", peer.Received());
            }
        }
    }
}
