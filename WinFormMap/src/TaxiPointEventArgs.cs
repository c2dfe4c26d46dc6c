/*
 * Event data carrying the taxi point an event refers to, read-only.
 */
using System;
using P2ADataLinq.DataModel;

namespace WinFormMap
{
    public sealed class TaxiPointEventArgs : EventArgs
    {
        public TaxiPoint Point { get; }
        public TaxiPointEventArgs(TaxiPoint point) { Point = point; }
    }
}
