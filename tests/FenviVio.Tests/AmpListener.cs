using System;
using System.Collections.Generic;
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
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> frames = new List<string>();
        private TcpClient client;

        internal AmpListener()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Serve()
        {
            try
            {
                TcpClient c = listener.AcceptTcpClient();
                lock (frames) client = c;
                var frame = new StringBuilder();
                int b;
                while ((b = c.GetStream().ReadByte()) >= 0)
                {
                    frame.Append((char)b);
                    if (b == '!')
                    {
                        lock (frames) frames.Add(frame.ToString());
                        frame.Clear();
                    }
                }
            }
            catch (Exception) { }
        }

        internal List<string> Frames { get { lock (frames) return new List<string>(frames); } }

        internal void Clear() { lock (frames) frames.Clear(); }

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
            listener.Stop();
            lock (frames) if (client != null) client.Close();
        }
    }
}
