// Stand-in for the amplifier/mixer that FenviVio controls. It is not the device: it listens on
// 127.0.0.1 at the port given on its command line, reads the program's frames "=s<ch>@<item>:<v>!"
// and "=g<ch>@<item>!" (no '@' without channels), keeps the value of every set item per channel,
// answers each get with "=s<ch>@<item>:<v>!" frames and "all" with every item it holds, runs a loop
// test when "looptest" is set, and while a VU rate (ivuratpc, ovuratpc, mvuratpc) is above zero
// sends ivu/ovu reports at that rate, computed from the levels it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AmpStandIn
{
    internal class Amplifier
    {
        private const int LOOP_TEST_MS = 3000;
        private const int LOOP_TEST_IN_PROGRESS = 1, LOOP_TEST_PASS = 2;

        // item -> channel ("" when set without channels) -> value
        private readonly SortedDictionary<string, SortedDictionary<string, string>> items = new SortedDictionary<string, SortedDictionary<string, string>>();
        private DateTime loopTestEnd = DateTime.MinValue;
        private readonly Random random = new Random();

        internal Amplifier()
        {
            Hold("", "verboot", "01002");
            Hold("", "vercpu", "02015");
            Hold("", "verdsp1", "01007");
            Hold("", "verdsp2", "01007");
            // Both amplifiers ready and enabled, fan on.
            Hold("", "staamp", (0x21000000 | 0x2100 | 0x8000).ToString());
            Hold("12", "looptest", LOOP_TEST_PASS.ToString());
            Hold("", "statempamp1", "41");
            Hold("", "statempamp2", "43");
            Hold("", "statempcodec", "38");
            Hold("", "netasgip", "127.0.0.1");
            Hold("", "netasgsubm", "255.0.0.0");
            Hold("", "netasggw", "0.0.0.0");
            Hold("", "netmacaddr", "02:00:00:00:00:01");
            Hold("", "dntasgip", "127.0.0.2");
            Hold("", "dntasgsubm", "255.0.0.0");
            Hold("", "dntasggw", "0.0.0.0");
            Hold("", "dntmacaddr", "02:00:00:00:00:02");
            Hold("", "dntname", "AmpStandIn");
            Hold("", "dntdefaultname", "AmpStandIn-0001");
            // Loop currents in tenths of an ampere: loop A, -, loop B, -.
            Hold("", "loopcur", "15,0,14,0");
            // Levels in tenths of a dB.
            Hold("1234567", "ivol", "-100");
            Hold("1234", "ovol", "-90");
            for (int i = 1; i <= 7; i++)
                Hold("1234", "oivol" + i.ToString("X"), "-200");
            Hold("1234567", "imute", "0");
            Hold("1234", "omute", "0");
        }

        private void Hold(string channels, string item, string value)
        {
            SortedDictionary<string, string> values;
            if (!items.TryGetValue(item, out values))
                items[item] = values = new SortedDictionary<string, string>();
            if (channels == "")
                values[""] = value;
            foreach (char c in channels)
                values[c.ToString().ToUpper()] = value;
        }

        internal int Rate(string item)
        {
            lock (items)
            {
                SortedDictionary<string, string> values;
                int rate;
                return items.TryGetValue(item, out values) && values.ContainsKey("") && int.TryParse(values[""], out rate) ? rate : 0;
            }
        }

        /// <summary>
        /// Handles one frame's payload (without '=' and '!') and returns the frames to send back.
        /// </summary>
        internal List<string> Handle(string payload)
        {
            var replies = new List<string>();
            if (payload.Length < 2)
                return replies;

            char command = payload[0];
            string rest = payload.Substring(1), channels = "";
            int at = rest.IndexOf('@');
            if (at >= 0)
            {
                channels = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
            }

            lock (items)
            {
                if (command == 's')
                {
                    int colon = rest.IndexOf(':');
                    if (colon < 0)
                        return replies;
                    string item = rest.Substring(0, colon).ToLower(), value = rest.Substring(colon + 1);
                    if (item == "looptest")
                    {
                        loopTestEnd = DateTime.Now.AddMilliseconds(LOOP_TEST_MS);
                        return replies;
                    }
                    Hold(channels, item, value);
                }
                else if (command == 'g')
                {
                    string item = rest.ToLower();
                    if (item == "all")
                    {
                        foreach (string name in items.Keys)
                            Reply(replies, name, "");
                    }
                    else
                        Reply(replies, item, channels);
                }
            }
            return replies;
        }

        private void Reply(List<string> replies, string item, string channels)
        {
            SortedDictionary<string, string> values;
            if (!items.TryGetValue(item, out values))
                return;
            foreach (var entry in values)
            {
                if (channels != "" && channels.IndexOf(entry.Key, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                string value = entry.Value;
                if (item == "looptest" && DateTime.Now < loopTestEnd)
                    value = LOOP_TEST_IN_PROGRESS.ToString();
                replies.Add("=s" + (entry.Key == "" ? "" : entry.Key + "@") + item + ":" + value + "!");
            }
        }

        private double Level(string item, string channel)
        {
            SortedDictionary<string, string> values;
            string value;
            int tenths;
            if (items.TryGetValue(item, out values) && values.TryGetValue(channel, out value) && int.TryParse(value, out tenths))
                return tenths <= -960 ? double.NegativeInfinity : tenths / 10.0;
            return 0;
        }

        private bool Muted(string item, string channel)
        {
            SortedDictionary<string, string> values;
            string value;
            return items.TryGetValue(item, out values) && values.TryGetValue(channel, out value) && value == "1";
        }

        // dB to a meter step 0..steps over -60..+6 dB, with a step of flicker.
        private int Step(double db, int steps)
        {
            if (double.IsNegativeInfinity(db) || db < -60)
                return 0;
            int step = (int)Math.Round((db + 60) * steps / 66.0) + random.Next(-1, 2);
            return Math.Max(0, Math.Min(steps, step));
        }

        private static char Digit(int step) { return step < 10 ? (char)('0' + step) : (char)('A' + step - 10); }

        private double InputLevel(int input)
        {
            string ch = input.ToString("X");
            return Muted("imute", ch) ? double.NegativeInfinity : Level("ivol", ch);
        }

        private double OutputLevel(int output)
        {
            string ch = output.ToString();
            if (Muted("omute", ch))
                return double.NegativeInfinity;
            double mix = double.NegativeInfinity;
            for (int i = 1; i <= 7; i++)
                mix = Math.Max(mix, InputLevel(i) + Level("oivol" + i.ToString("X"), ch));
            return mix + Level("ovol", ch);
        }

        /// <summary>
        /// Seven input meter steps, and a clip mask in hex when an input is above +6 dB.
        /// </summary>
        internal string InputVuReport()
        {
            lock (items)
            {
                var sb = new StringBuilder();
                int clip = 0;
                for (int i = 1; i <= 7; i++)
                {
                    sb.Append(Digit(Step(InputLevel(i), 16)));
                    if (InputLevel(i) > 6) clip |= 1 << (i - 1);
                }
                return "=sivu:" + sb + (clip != 0 ? clip.ToString("X2") : "") + "!";
            }
        }

        /// <summary>
        /// Four output meter steps, then the two main meters (loops A and B) as 'A' + step.
        /// </summary>
        internal string OutputVuReport()
        {
            lock (items)
            {
                var sb = new StringBuilder();
                for (int o = 1; o <= 4; o++)
                    sb.Append(Digit(Step(OutputLevel(o), 16)));
                for (int o = 1; o <= 2; o++)
                    sb.Append((char)('A' + Step(OutputLevel(o), 23)));
                return "=sovu:" + sb + "!";
            }
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5023;
            var amplifier = new Amplifier();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Amplifier stand-in listening on 127.0.0.1:{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var thread = new Thread(() => Serve(amplifier, client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private static void Serve(Amplifier amplifier, TcpClient client)
        {
            Console.WriteLine("Connected: {0}", client.Client.RemoteEndPoint);
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            object writeLock = new object();
            bool connected = true;
            Action<string> send = text =>
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                lock (writeLock) stream.Write(bytes, 0, bytes.Length);
            };

            var meters = new Thread(() =>
            {
                DateTime nextIn = DateTime.Now, nextOut = DateTime.Now;
                try
                {
                    while (connected)
                    {
                        int inRate = amplifier.Rate("ivuratpc");
                        int outRate = Math.Max(amplifier.Rate("ovuratpc"), amplifier.Rate("mvuratpc"));
                        DateTime now = DateTime.Now;
                        if (inRate > 0 && now >= nextIn)
                        {
                            send(amplifier.InputVuReport());
                            nextIn = now.AddMilliseconds(1000.0 / inRate);
                        }
                        if (outRate > 0 && now >= nextOut)
                        {
                            send(amplifier.OutputVuReport());
                            nextOut = now.AddMilliseconds(1000.0 / outRate);
                        }
                        Thread.Sleep(10);
                    }
                }
                catch (Exception) { }
            });
            meters.IsBackground = true;
            meters.Start();

            var frame = new StringBuilder();
            bool inFrame = false;
            try
            {
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == '=') { frame.Clear(); inFrame = true; }
                    else if (b == '!' && inFrame)
                    {
                        inFrame = false;
                        foreach (string reply in amplifier.Handle(frame.ToString()))
                            send(reply);
                    }
                    else if (inFrame) frame.Append((char)b);
                }
            }
            catch (Exception) { }
            connected = false;
            client.Close();
            Console.WriteLine("Disconnected");
        }
    }
}
