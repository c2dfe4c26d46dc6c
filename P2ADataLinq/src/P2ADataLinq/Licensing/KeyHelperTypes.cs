using System;

namespace P2ADataLinq.Licensing
{
    // KeyHelper's offline hardware-key check (MatchCurrentHardwareId, which nothing calls) rests on
    // these three. The key format they read is not in the repo, so they are only declared for
    // KeyHelper to compile: each throws, and that check can never pass.
    static class Base32ConvertSolution
    {
        public static byte[] FromBase32StringtoUK(string text, int offset, int length) => throw new NotSupportedException();
    }

    class LicenseHardwareId
    {
        public void Initialize(byte[] key, int bits) => throw new NotSupportedException();
        public int DecryptData(byte[] data, int length) => throw new NotSupportedException();
        public int pGetBits(out ushort value) => throw new NotSupportedException();
    }

    class KeyHashAlgorithm
    {
        public byte[] Hash => throw new NotSupportedException();
        public void Initialize() => throw new NotSupportedException();
        public byte[] ComputeHash(byte[] data) => throw new NotSupportedException();
    }
}
