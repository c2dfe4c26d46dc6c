using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace P2ADataLinq.SIM.XPConnect
{
    /// <summary>
    /// X-Plane's UDP dataref link: RREF asks X-Plane to stream a dataref at a rate (0 stops it) and
    /// X-Plane answers "RREF" packets of (id, value) pairs to this socket; DREF writes a value; CMND
    /// runs a command. Callbacks run on the receive thread, only when a value changes.
    /// </summary>
    public class XPlaneConnector : IDisposable
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        private readonly IPEndPoint xplane;
        private readonly Dictionary<int, Subscription> subscriptions = new Dictionary<int, Subscription>();
        private int lastId;
        private volatile bool closed;

        private class Subscription
        {
            public DataRefElement Element;
            public Action<DataRefElement, float> OnChange;
        }

        public XPlaneConnector(string ipAddress, int port)
        {
            xplane = new IPEndPoint(IPAddress.Parse(ipAddress), port);
            new Thread(Receive) { IsBackground = true, Name = "X-Plane UDP" }.Start();
        }

        /// <summary>When X-Plane last answered; DateTime.MinValue until it first does.</summary>
        public DateTime LastReceived { get; private set; } = DateTime.MinValue;

        /// <summary>Streams dataRef at frequency Hz (the element's own Frequency when not given); subscribing a path again replaces its callback.</summary>
        public void Subscribe(DataRefElement dataRef, int frequency = -1, Action<DataRefElement, float> onChange = null)
        {
            if (frequency > 0) dataRef.Frequency = frequency;
            int id;
            lock (subscriptions)
            {
                id = subscriptions.Where(s => s.Value.Element.DataRef == dataRef.DataRef).Select(s => s.Key).FirstOrDefault();
                if (id == 0) id = ++lastId;
                subscriptions[id] = new Subscription { Element = dataRef, OnChange = onChange };
            }
            SendRREF(id, dataRef.Frequency, dataRef.DataRef);
        }

        /// <summary>Subscribes the elements firstIndex..lastIndex of an array dataref, each as "dataRef[i]".</summary>
        public void SubscribeToArray(string dataRef, int frequency, int firstIndex, int lastIndex, Action<DataRefElement, float> onChange)
        {
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                Subscribe(new DataRefElement { DataRef = dataRef + "[" + i + "]", Frequency = frequency }, frequency, onChange);
            }
        }

        public void Unsubscribe(string dataRef)
        {
            List<int> ids;
            lock (subscriptions)
            {
                ids = subscriptions.Where(s => s.Value.Element.DataRef == dataRef).Select(s => s.Key).ToList();
                ids.ForEach(id => subscriptions.Remove(id));
            }
            ids.ForEach(id => SendRREF(id, 0, dataRef));
        }

        /// <summary>The subscribed element for dataRef (its Value is the last one received), or null when not subscribed.</summary>
        public DataRefElement GetDataRef(string dataRef)
        {
            lock (subscriptions)
            {
                return subscriptions.Values.Select(s => s.Element).FirstOrDefault(e => e.DataRef == dataRef);
            }
        }

        public void SetDataRefValue(string dataRef, float value)
        {
            var dg = new XPDatagram();
            dg.Add("DREF");
            dg.Add(value);
            dg.Add(dataRef);
            dg.FillTo(509);
            Send(dg);
        }

        public void SendCommand(XPlaneCommand command)
        {
            var dg = new XPDatagram();
            dg.Add("CMND");
            dg.Add(command.Command);
            Send(dg);
        }

        /// <summary>The index of an array element ("path[3]" gives 3), or -1 when the dataref is not one.</summary>
        public int ExtractArrayId(DataRefElement dataRef)
        {
            var m = Regex.Match(dataRef.DataRef ?? "", @"\[(\d+)\]$");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        /// <summary>Stops every stream and closes the socket.</summary>
        public void Dispose()
        {
            List<KeyValuePair<int, Subscription>> all;
            lock (subscriptions) all = subscriptions.ToList();
            all.ForEach(s => SendRREF(s.Key, 0, s.Value.Element.DataRef));
            closed = true;
            udp.Close();
            LastReceived = DateTime.MinValue;
        }

        private void SendRREF(int id, int frequency, string dataRef)
        {
            var dg = new XPDatagram();
            dg.Add("RREF");
            dg.Add(frequency);
            dg.Add(id);
            dg.Add(dataRef);
            dg.FillTo(413);
            Send(dg);
        }

        private void Send(XPDatagram dg)
        {
            if (closed) return;
            udp.Send(dg.Get(), dg.Len, xplane);
        }

        private void Receive()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (!closed)
            {
                byte[] packet;
                try
                {
                    packet = udp.Receive(ref from);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    // A closed socket ends the loop; on Windows an ICMP "port unreachable" (nothing
                    // listening yet) also lands here and is ignored.
                    continue;
                }
                if (packet.Length < 5 || packet[0] != 'R' || packet[1] != 'R' || packet[2] != 'E' || packet[3] != 'F') continue;
                if (!closed) LastReceived = DateTime.Now;
                for (int i = 5; i + 8 <= packet.Length; i += 8)
                {
                    int id = BitConverter.ToInt32(packet, i);
                    float value = BitConverter.ToSingle(packet, i + 4);
                    Subscription s;
                    lock (subscriptions)
                    {
                        if (!subscriptions.TryGetValue(id, out s) || s.Element.Value == value) continue;
                        s.Element.Value = value;
                    }
                    try
                    {
                        s.OnChange?.Invoke(s.Element, value);
                    }
                    catch (Exception e)
                    {
                        logger.Error("Dataref " + s.Element.DataRef + " handler failed: " + e);
                    }
                }
            }
        }
    }
}
