/*
 * Runs a local TCP server for client tests. The listener takes a free loopback port, a background
 * thread accepts connections, and each connection gets its own background thread that sends the
 * greeting and replies to each line. The received list is shared by all session threads and
 * guarded by a lock on itself. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace App.Tests
{
    /// <summary>
    /// A scripted POP3 or SMTP peer on 127.0.0.1 for tests: sends the greeting, then answers each
    /// line it receives with what the handler returns (null: no answer). QUIT closes the session.
    /// </summary>
    internal sealed class ScriptedPeer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string greeting;
        private readonly Func<string, string> handler;
        private readonly List<string> received = new List<string>();

        public ScriptedPeer(string greeting, Func<string, string> handler)
        {
            this.greeting = greeting;
            this.handler = handler;
            listener.Start();
            // Background threads do not keep the test process alive if a session never ends.
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Gets the lines received so far, from all sessions.
        /// </summary>
        public List<string> Received()
        {
            lock (received)
            {
                // Returns a copy taken under the lock, so callers can enumerate it while sessions
                // still add lines.
                return new List<string>(received);
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; once Dispose stops the listener it throws,
                    // and the empty catch turns that into the end of the thread.
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    Write(stream, greeting);
                    string line;
                    // ReadLine returns null when the client closes its side, which ends the
                    // session.
                    while ((line = reader.ReadLine()) != null)
                    {
                        lock (received)
                        {
                            received.Add(line);
                        }
                        Write(stream, handler(line));
                        // The reply to QUIT is sent before the loop ends, and the using block then
                        // closes the connection.
                        if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                        {
                            break;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            if (text != null)
            {
                // Each reply gets a CRLF appended; multi-line handler replies already use CRLF
                // between their lines.
                byte[] data = Encoding.UTF8.GetBytes(text + "\r\n");
                stream.Write(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
