/*
 * Event data that carries the taxi path an event refers to, read-only.
 */
using System;
using P2ADataLinq;
using P2ADataLinq.DataModel;

namespace WinFormMap
{
    public sealed class TaxiPathEventArgs : EventArgs
    {
        public TaxiPath Path { get; }
        public TaxiPathEventArgs(TaxiPath path) { Path = path; }
    }
}
