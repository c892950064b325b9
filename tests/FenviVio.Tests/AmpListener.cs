/*
 * Accepts one loopback TCP connection and splits what arrives on a background thread into frames,
 * each ending at '!', which tests read back or wait on. The lock on the frames list also guards
 * the client field and the writes from Send, so the test thread and the reader thread take turns
 * on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FenviVio.Tests
{
    /// <summary>
    /// A TCP listener on 127.0.0.1 that the test holds in the amplifier's place: it collects the
    /// frames the program sends and sends the frames the test gives it.
    /// </summary>
    internal sealed class AmpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reports once Start has run.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> frames = new List<string>();
        private TcpClient client;
        private volatile bool disposed;

        internal AmpListener()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Serve()
        {
            // Stopping the listener in Dispose ends a waiting accept or read with an exception,
            // and the empty catch below then ends the thread.
            try
            {
                TcpClient c = listener.AcceptTcpClient();
                lock (frames) client = c;
                var frame = new StringBuilder();
                var buffer = new byte[256];
                // A frame split across two reads stays in the builder until its '!' arrives;
                // "=s1@ivol:-250!=svercpu:01005!" arriving in one read yields two frames.
                while (!disposed)
                {
                    int n;
                    // Mono ends a blocking read that a signal interrupts with an IOException; the
                    // connection is still there, so the read is made again.
                    try { n = c.GetStream().Read(buffer, 0, buffer.Length); }
                    catch (IOException) { if (disposed) break; continue; }
                    // Zero bytes means the peer closed the connection.
                    if (n <= 0) break;
                    for (int i = 0; i < n; i++)
                    {
                        frame.Append((char)buffer[i]);
                        if (buffer[i] == '!')
                        {
                            lock (frames) frames.Add(frame.ToString());
                            frame.Clear();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns a copy, so callers can search it while the reader thread keeps adding.
        /// </summary>
        internal List<string> Frames { get { lock (frames) return new List<string>(frames); } }

        internal void Clear() { lock (frames) frames.Clear(); }

        /// <summary>
        /// Checks a fresh copy of the frames every 50 ms until the condition holds or the time runs
        /// out, ten seconds by default.
        /// </summary>
        internal bool WaitFor(Func<List<string>, bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (condition(Frames)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        internal bool WaitForFrame(string frame) { return WaitFor(f => f.Contains(frame)); }

        internal void Send(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (frames) client.GetStream().Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            // Set before the listener stops, so a read that fails after this ends the loop instead
            // of being retried.
            disposed = true;
            listener.Stop();
            lock (frames) if (client != null) client.Close();
        }
    }
}
