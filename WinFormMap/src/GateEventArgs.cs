/*
 * Event data carrying the gate an event concerns, set once.
 */
using System;

namespace WinFormMap
{
    public sealed class GateEventArgs : EventArgs
    {
        public P2ADataLinq.DataModel.Gate Gate { get; }
        public GateEventArgs(P2ADataLinq.DataModel.Gate gate) { Gate = gate; }
    }
}
