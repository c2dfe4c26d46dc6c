// Stand-in for X-Plane (a flight simulator, not available here): a plain UDP responder on
// 127.0.0.1 speaking X-Plane's dataref protocol. It answers RREF subscriptions ("RREF\0", int Hz,
// int id, name) by streaming "RREF," packets of (id, value) pairs to the sender at the asked rate
// (0 Hz stops it), taking values from the table it is given (a name it lacks reads 0), and applies
// DREF writes ("DREF\0", float, name) to that table. No flight model: values change only when
// written. By hand: XPlaneStandIn [--port 49000] [name=value ...]; it prints each DREF write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class XPlaneStandIn : IDisposable
{
    private readonly UdpClient udp;
    private readonly Dictionary<string, float> values;
    private readonly List<Subscription> subscriptions = new List<Subscription>();
    private volatile bool stopped;

    private class Subscription
    {
        public IPEndPoint Client;
        public int Id, Hz;
        public string Name;
        public DateTime Due;
    }

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port, see Port).</summary>
    public XPlaneStandIn(IDictionary<string, float> values, int port = 0)
    {
        this.values = new Dictionary<string, float>(values);
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        new Thread(Receive) { IsBackground = true }.Start();
        new Thread(Stream) { IsBackground = true }.Start();
    }

    public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

    public event Action<string, float> Written;

    public float this[string name]
    {
        get { lock (values) return values.TryGetValue(name, out var v) ? v : 0; }
        set { lock (values) values[name] = value; }
    }

    public void Dispose()
    {
        stopped = true;
        udp.Close();
    }

    private void Receive()
    {
        var from = new IPEndPoint(IPAddress.Any, 0);
        while (!stopped)
        {
            byte[] b;
            try { b = udp.Receive(ref from); }
            catch (Exception) { continue; }
            string head = b.Length >= 5 ? Encoding.ASCII.GetString(b, 0, 4) : "";
            if (head == "RREF" && b.Length >= 14)
            {
                int hz = BitConverter.ToInt32(b, 5), id = BitConverter.ToInt32(b, 9);
                var client = from;
                lock (subscriptions)
                {
                    subscriptions.RemoveAll(s => s.Id == id && s.Client.Equals(client));
                    if (hz > 0) subscriptions.Add(new Subscription { Client = client, Id = id, Hz = hz, Name = Text(b, 13) });
                }
            }
            else if (head == "DREF" && b.Length >= 10)
            {
                string name = Text(b, 9);
                float value = BitConverter.ToSingle(b, 5);
                this[name] = value;
                Written?.Invoke(name, value);
            }
        }
    }

    private void Stream()
    {
        while (!stopped)
        {
            var now = DateTime.Now;
            List<IGrouping<IPEndPoint, Subscription>> due;
            lock (subscriptions)
            {
                due = subscriptions.Where(s => s.Due <= now).GroupBy(s => s.Client).ToList();
                due.SelectMany(g => g).ToList().ForEach(s => s.Due = now.AddMilliseconds(1000.0 / s.Hz));
            }
            foreach (var g in due)
            {
                var packet = new List<byte>(Encoding.ASCII.GetBytes("RREF,"));
                foreach (var s in g)
                {
                    packet.AddRange(BitConverter.GetBytes(s.Id));
                    packet.AddRange(BitConverter.GetBytes(this[s.Name]));
                }
                try { udp.Send(packet.ToArray(), packet.Count, g.Key); }
                catch (Exception) { }
            }
            Thread.Sleep(10);
        }
    }

    private static string Text(byte[] b, int start)
    {
        int end = Array.IndexOf(b, (byte)0, start);
        return Encoding.ASCII.GetString(b, start, (end < 0 ? b.Length : end) - start);
    }

    public static void Main(string[] args)
    {
        int port = 49000;
        var table = new Dictionary<string, float>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else
            {
                var kv = args[i].Split('=');
                table[kv[0]] = float.Parse(kv[1], CultureInfo.InvariantCulture);
            }
        }
        using (var xp = new XPlaneStandIn(table, port))
        {
            xp.Written += (name, value) => Console.WriteLine("DREF " + name + " = " + value.ToString(CultureInfo.InvariantCulture));
            Console.WriteLine("X-Plane stand-in on 127.0.0.1:" + xp.Port + " (" + table.Count + " datarefs). Enter quits.");
            Console.ReadLine();
        }
    }
}
