/*
 * Builds a datagram as a growing byte list, appending values in the order the Add calls are made.
 * Integers and floats are always written little-endian whatever the host byte order. Strings are
 * written one byte per char with a zero terminator. FillTo pads the buffer to a fixed length, and
 * Get copies the finished bytes out as an array.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class XPDatagram
    {
        public XPDatagram()
        {
            Bytes = new List<byte>();
        }
        public List<byte> Bytes { get; set; }

        public byte[] Get()
        {
            return Bytes.ToArray();
        }

        public void Add(byte value)
        {
            Bytes.Add(value);
        }

        public void Add(Int32 value)
        {
            var bytes = BitConverter.GetBytes(value);
            // Swapping on big-endian hosts keeps the output least-significant byte first, so 1 is
            // always written as 01 00 00 00.
            if (BitConverter.IsLittleEndian)
            {
                Bytes.Add(bytes[0]);
                Bytes.Add(bytes[1]);
                Bytes.Add(bytes[2]);
                Bytes.Add(bytes[3]);
            }
            else
            {
                Bytes.Add(bytes[3]);
                Bytes.Add(bytes[2]);
                Bytes.Add(bytes[1]);
                Bytes.Add(bytes[0]);
            }
        }

        public void Add(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            // Uses the same little-endian order as the Int32 overload, applied to the IEEE 754
            // single-precision bytes.
            if (BitConverter.IsLittleEndian)
            {
                Bytes.Add(bytes[0]);
                Bytes.Add(bytes[1]);
                Bytes.Add(bytes[2]);
                Bytes.Add(bytes[3]);
            }
            else
            {
                Bytes.Add(bytes[3]);
                Bytes.Add(bytes[2]);
                Bytes.Add(bytes[1]);
                Bytes.Add(bytes[0]);
            }
        }

        public void Add(String value)
        {
            // Each UTF-16 char is cast to byte, which keeps only its low 8 bits, so only
            // characters up to U+00FF come through unchanged.
            foreach(var c in value)
            {
                Bytes.Add((byte)c);
            }
            // The zero byte marks where the string ends.
            Bytes.Add(0);
        }

        public void FillTo(int count, byte filler = 0)
        {
            // Pads from the current length up to count, so with Len 5, FillTo(8) adds three filler
            // bytes; a buffer already at count or longer is left unchanged.
            for(var i = Bytes.Count; i < count; i++)
            {
                Bytes.Add(filler);
            }
        }

        public int Len { get { return Bytes.Count; } }

    }
}
