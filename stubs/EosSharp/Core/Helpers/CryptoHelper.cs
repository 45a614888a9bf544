// Stand-in for EosSharp's key helpers (the package is not served here): EOSIO key and signature strings
// (legacy WIF private keys, EOS... / PUB_K1_ public keys, SIG_K1_ signatures) over secp256k1 from NBitcoin.Secp256k1.
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using NBitcoin.Secp256k1;
using SHA256 = System.Security.Cryptography.SHA256;

namespace EosSharp.Core.Helpers
{
    public class KeyPair
    {
        /// <summary>Legacy WIF (51 characters, 5...).</summary>
        public string PrivateKey { get; set; }
        /// <summary>Legacy public key (EOS...).</summary>
        public string PublicKey { get; set; }
    }

    public static class CryptoHelper
    {
        private const string Base58Alphabet = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";

        public static KeyPair GenerateKeyPair()
        {
            var bytes = new byte[32];
            ECPrivKey key;
            do
            {
                RandomNumberGenerator.Fill(bytes);
            } while (!ECPrivKey.TryCreate(bytes, out key));

            var wif = new byte[] { 0x80 }.Concat(bytes).ToArray();
            return new KeyPair
            {
                PrivateKey = Base58Encode(wif.Concat(DoubleSha256(wif).Take(4)).ToArray()),
                PublicKey = PubKeyBytesToString(key.CreatePubKey().ToBytes(true))
            };
        }

        public static string PrivKeyStringToPubKeyString(string privateKeyWif)
        {
            return PubKeyBytesToString(PrivateKeyFromWif(privateKeyWif).CreatePubKey().ToBytes(true));
        }

        /// <summary>The 33-byte compressed key of an EOS... or PUB_K1_... string.</summary>
        public static byte[] PubKeyStringToBytes(string publicKey)
        {
            // Only PUB_K1_ and legacy EOS strings decode in this stub; EosSharp also reads PUB_R1_
            // keys, which here end in the FormatException below.
            if (publicKey.StartsWith("PUB_K1_"))
                return DecodeWithRipemdChecksum(publicKey.Substring(7), "K1", 33);
            if (publicKey.StartsWith("EOS"))
                return DecodeWithRipemdChecksum(publicKey.Substring(3), "", 33);
            throw new FormatException("Unknown public key format: " + publicKey);
        }

        /// <summary>The EOS... string of a 33-byte compressed key.</summary>
        public static string PubKeyBytesToString(byte[] publicKey)
        {
            return "EOS" + Base58Encode(publicKey.Concat(Ripemd160.Hash(publicKey).Take(4)).ToArray());
        }

        /// <summary>The 65 bytes (recovery byte, r, s) of a SIG_K1_... string.</summary>
        public static byte[] SignatureStringToBytes(string signature)
        {
            // Only K1 signatures are read in this stub; EosSharp also accepts SIG_R1_ strings,
            // which here throw FormatException.
            if (!signature.StartsWith("SIG_K1_"))
                throw new FormatException("Unknown signature format: " + signature);
            return DecodeWithRipemdChecksum(signature.Substring(7), "K1", 65);
        }

        public static string SignatureBytesToString(byte[] signature)
        {
            var check = Ripemd160.Hash(signature.Concat(Encoding.ASCII.GetBytes("K1")).ToArray());
            return "SIG_K1_" + Base58Encode(signature.Concat(check.Take(4)).ToArray());
        }

        /// <summary>sha256(chain id ‖ packed transaction ‖ 32 zero bytes), the digest a transaction's signatures sign.</summary>
        public static byte[] GetSigningDigest(string chainId, byte[] packedTransaction)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(HexToBytes(chainId).Concat(packedTransaction).Concat(new byte[32]).ToArray());
        }

        /// <summary>A canonical SIG_K1_ signature of the 32-byte digest with the WIF key.</summary>
        public static string SignDigest(string privateKeyWif, byte[] digest)
        {
            var key = PrivateKeyFromWif(privateKeyWif);
            var compact = new byte[64];
            for (int attempt = 0; ; attempt++)
            {
                // EOSIO accepts only signatures whose r and s both have their top bit clear and no needless
                // leading zero; other nonces are tried until one qualifies.
                var extra = new byte[32];
                BitConverter.GetBytes(attempt).CopyTo(extra, 0);
                var nonce = attempt == 0 ? RFC6979NonceFunction.Instance : new RFC6979NonceFunction(extra);
                if (!key.TrySignRecoverable(digest, nonce, out var signature))
                    continue;
                signature.WriteToSpanCompact(compact, out int recoveryId);
                if (IsCanonical(compact))
                    return SignatureBytesToString(new[] { (byte)(recoveryId + 31) }.Concat(compact).ToArray());
            }
        }

        /// <summary>The EOS... public key that made the SIG_K1_ signature of the digest.</summary>
        public static string RecoverPublicKey(string signature, byte[] digest)
        {
            var bytes = SignatureStringToBytes(signature);
            if (!SecpRecoverableECDSASignature.TryCreateFromCompact(bytes.AsSpan(1, 64), (bytes[0] - 27) & 3, out var recoverable)
                || !ECPubKey.TryRecover(Context.Instance, recoverable, digest, out var publicKey))
                throw new FormatException("Signature does not recover to a key");
            return PubKeyBytesToString(publicKey.ToBytes(true));
        }

        private static bool IsCanonical(byte[] compact)
        {
            return (compact[0] & 0x80) == 0 && !(compact[0] == 0 && (compact[1] & 0x80) == 0)
                && (compact[32] & 0x80) == 0 && !(compact[32] == 0 && (compact[33] & 0x80) == 0);
        }

        private static ECPrivKey PrivateKeyFromWif(string privateKeyWif)
        {
            var bytes = Base58Decode(privateKeyWif);
            if (bytes.Length != 37 || bytes[0] != 0x80 || !DoubleSha256(bytes.Take(33).ToArray()).Take(4).SequenceEqual(bytes.Skip(33)))
                throw new FormatException("Invalid private key");
            return ECPrivKey.Create(bytes.AsSpan(1, 32));
        }

        private static byte[] DecodeWithRipemdChecksum(string base58, string suffix, int length)
        {
            var bytes = Base58Decode(base58);
            var data = bytes.Take(length).ToArray();
            var check = Ripemd160.Hash(data.Concat(Encoding.ASCII.GetBytes(suffix)).ToArray());
            if (bytes.Length != length + 4 || !check.Take(4).SequenceEqual(bytes.Skip(length)))
                throw new FormatException("Checksum mismatch");
            return data;
        }

        private static byte[] DoubleSha256(byte[] data)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(sha.ComputeHash(data));
        }

        internal static byte[] HexToBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        internal static string BytesToHex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        private static string Base58Encode(byte[] data)
        {
            var value = new BigInteger(Enumerable.Reverse(data).Concat(new byte[] { 0 }).ToArray());
            var result = new StringBuilder();
            while (value > 0)
            {
                result.Insert(0, Base58Alphabet[(int)(value % 58)]);
                value /= 58;
            }
            foreach (var b in data.TakeWhile(b => b == 0))
                result.Insert(0, '1');
            return result.ToString();
        }

        private static byte[] Base58Decode(string text)
        {
            BigInteger value = 0;
            foreach (var c in text)
            {
                int digit = Base58Alphabet.IndexOf(c);
                if (digit < 0)
                    throw new FormatException("Invalid base58 character");
                value = value * 58 + digit;
            }
            var bytes = Enumerable.Reverse(value.ToByteArray()).SkipWhile(b => b == 0);
            return text.TakeWhile(c => c == '1').Select(c => (byte)0).Concat(bytes).ToArray();
        }
    }
}
