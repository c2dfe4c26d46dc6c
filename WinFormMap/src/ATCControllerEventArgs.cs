/*
 * Event data carrying the ATC controller an event concerns, fixed at construction.
 */
using System;

namespace WinFormMap
{
    public sealed class ATCControllerEventArgs : EventArgs
    {
        public P2ADataLinq.DataModel.ATCController Controller { get; }
        public ATCControllerEventArgs(P2ADataLinq.DataModel.ATCController ctlr) { Controller = ctlr; }
    }
}
