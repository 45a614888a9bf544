// Part of the EosSharp stand-in (the package is not served here): RIPEMD-160, which EOSIO key and signature
// checksums use and .NET does not provide.
using System;

namespace EosSharp.Core.Helpers
{
    internal static class Ripemd160
    {
        private static readonly int[] R = {
            0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,
            7, 4, 13, 1, 10, 6, 15, 3, 12, 0, 9, 5, 2, 14, 11, 8,
            3, 10, 14, 4, 9, 15, 8, 1, 2, 7, 0, 6, 13, 11, 5, 12,
            1, 9, 11, 10, 0, 8, 12, 4, 13, 3, 7, 15, 14, 5, 6, 2,
            4, 0, 5, 9, 7, 12, 2, 10, 14, 1, 3, 8, 11, 6, 15, 13 };
        private static readonly int[] RPrime = {
            5, 14, 7, 0, 9, 2, 11, 4, 13, 6, 15, 8, 1, 10, 3, 12,
            6, 11, 3, 7, 0, 13, 5, 10, 14, 15, 8, 12, 4, 9, 1, 2,
            15, 5, 1, 3, 7, 14, 6, 9, 11, 8, 12, 2, 10, 0, 4, 13,
            8, 6, 4, 1, 3, 11, 15, 0, 5, 12, 2, 13, 9, 7, 10, 14,
            12, 15, 10, 4, 1, 5, 8, 7, 6, 2, 13, 14, 0, 3, 9, 11 };
        private static readonly int[] S = {
            11, 14, 15, 12, 5, 8, 7, 9, 11, 13, 14, 15, 6, 7, 9, 8,
            7, 6, 8, 13, 11, 9, 7, 15, 7, 12, 15, 9, 11, 7, 13, 12,
            11, 13, 6, 7, 14, 9, 13, 15, 14, 8, 13, 6, 5, 12, 7, 5,
            11, 12, 14, 15, 14, 15, 9, 8, 9, 14, 5, 6, 8, 6, 5, 12,
            9, 15, 5, 11, 6, 8, 13, 12, 5, 12, 13, 14, 11, 8, 5, 6 };
        private static readonly int[] SPrime = {
            8, 9, 9, 11, 13, 15, 15, 5, 7, 7, 8, 11, 14, 14, 12, 6,
            9, 13, 15, 7, 12, 8, 9, 11, 7, 7, 12, 7, 6, 15, 13, 11,
            9, 7, 15, 11, 8, 6, 6, 14, 12, 13, 5, 14, 13, 13, 7, 5,
            15, 5, 8, 11, 14, 14, 6, 14, 6, 9, 12, 9, 12, 5, 15, 8,
            8, 5, 12, 9, 12, 5, 14, 6, 8, 13, 6, 5, 15, 13, 11, 11 };
        private static readonly uint[] K = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
        private static readonly uint[] KPrime = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

        public static byte[] Hash(byte[] data)
        {
            // Padding: 0x80, zeros to 56 mod 64, then the bit length as a little-endian 64-bit number.
            int padded = (data.Length + 9 + 63) / 64 * 64;
            var message = new byte[padded];
            Array.Copy(data, message, data.Length);
            message[data.Length] = 0x80;
            BitConverter.GetBytes((ulong)data.Length * 8).CopyTo(message, padded - 8);

            uint h0 = 0x67452301, h1 = 0xEFCDAB89, h2 = 0x98BADCFE, h3 = 0x10325476, h4 = 0xC3D2E1F0;
            var x = new uint[16];
            for (int block = 0; block < padded; block += 64)
            {
                for (int i = 0; i < 16; i++)
                    x[i] = BitConverter.ToUInt32(message, block + i * 4);
                uint a = h0, b = h1, c = h2, d = h3, e = h4;
                uint ap = h0, bp = h1, cp = h2, dp = h3, ep = h4;
                for (int j = 0; j < 80; j++)
                {
                    uint t = Rol(a + F(j, b, c, d) + x[R[j]] + K[j / 16], S[j]) + e;
                    a = e; e = d; d = Rol(c, 10); c = b; b = t;
                    t = Rol(ap + F(79 - j, bp, cp, dp) + x[RPrime[j]] + KPrime[j / 16], SPrime[j]) + ep;
                    ap = ep; ep = dp; dp = Rol(cp, 10); cp = bp; bp = t;
                }
                uint temp = h1 + c + dp;
                h1 = h2 + d + ep;
                h2 = h3 + e + ap;
                h3 = h4 + a + bp;
                h4 = h0 + b + cp;
                h0 = temp;
            }
            var result = new byte[20];
            BitConverter.GetBytes(h0).CopyTo(result, 0);
            BitConverter.GetBytes(h1).CopyTo(result, 4);
            BitConverter.GetBytes(h2).CopyTo(result, 8);
            BitConverter.GetBytes(h3).CopyTo(result, 12);
            BitConverter.GetBytes(h4).CopyTo(result, 16);
            return result;
        }

        private static uint F(int j, uint x, uint y, uint z)
        {
            if (j < 16) return x ^ y ^ z;
            if (j < 32) return (x & y) | (~x & z);
            if (j < 48) return (x | ~y) ^ z;
            if (j < 64) return (x & z) | (y & ~z);
            return x ^ (y | ~z);
        }

        private static uint Rol(uint value, int bits)
        {
            return (value << bits) | (value >> (32 - bits));
        }
    }
}
