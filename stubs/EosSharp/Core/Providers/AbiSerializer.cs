// Stand-in for EosSharp's ABI serialization (the package is not served here): EOSIO binary form of action data
// and transactions, driven by a contract's ABI (field order from the ABI, values given as dictionaries, objects
// or JObjects of strings, numbers, bools and lists).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using EosSharp.Core.Api.v1;
using EosSharp.Core.Contracts;
using EosSharp.Core.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Action = EosSharp.Core.Api.v1.Action;

namespace EosSharp.Core.Providers
{
    public class AbiSerializer
    {
        /// <summary>The transaction's own types: transaction_header, transaction, action, permission_level, extension.</summary>
        public static readonly Abi TransactionAbi = JsonConvert.DeserializeObject<Abi>(@"{
            ""structs"": [
                { ""name"": ""permission_level"", ""base"": """", ""fields"": [ { ""name"": ""actor"", ""type"": ""name"" }, { ""name"": ""permission"", ""type"": ""name"" } ] },
                { ""name"": ""action"", ""base"": """", ""fields"": [ { ""name"": ""account"", ""type"": ""name"" }, { ""name"": ""name"", ""type"": ""name"" },
                    { ""name"": ""authorization"", ""type"": ""permission_level[]"" }, { ""name"": ""data"", ""type"": ""bytes"" } ] },
                { ""name"": ""extension"", ""base"": """", ""fields"": [ { ""name"": ""type"", ""type"": ""uint16"" }, { ""name"": ""data"", ""type"": ""bytes"" } ] },
                { ""name"": ""transaction_header"", ""base"": """", ""fields"": [ { ""name"": ""expiration"", ""type"": ""time_point_sec"" },
                    { ""name"": ""ref_block_num"", ""type"": ""uint16"" }, { ""name"": ""ref_block_prefix"", ""type"": ""uint32"" },
                    { ""name"": ""max_net_usage_words"", ""type"": ""varuint32"" }, { ""name"": ""max_cpu_usage_ms"", ""type"": ""uint8"" },
                    { ""name"": ""delay_sec"", ""type"": ""varuint32"" } ] },
                { ""name"": ""transaction"", ""base"": ""transaction_header"", ""fields"": [ { ""name"": ""context_free_actions"", ""type"": ""action[]"" },
                    { ""name"": ""actions"", ""type"": ""action[]"" }, { ""name"": ""transaction_extensions"", ""type"": ""extension[]"" } ] }
            ]
        }");

        private const string NameCharacters = ".12345abcdefghijklmnopqrstuvwxyz";
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly Abi Abi;

        public AbiSerializer(Abi abi)
        {
            Abi = abi;
        }

        public byte[] SerializeActionData(string actionName, object data)
        {
            return Serialize(ActionType(actionName), data);
        }

        public JToken DeserializeActionData(string actionName, byte[] data)
        {
            return Deserialize(ActionType(actionName), data);
        }

        public byte[] Serialize(string type, object value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                Write(writer, type, value as JToken ?? (value == null ? JValue.CreateNull() : JToken.FromObject(value)));
                writer.Flush();
                return stream.ToArray();
            }
        }

        public JToken Deserialize(string type, byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
                return Read(reader, type);
        }

        /// <summary>
        /// The packed transaction: each action's data is serialized with its contract's ABI (abis is keyed by
        /// the contract account).
        /// </summary>
        public static byte[] PackTransaction(Transaction transaction, IDictionary<string, Abi> abis)
        {
            var actions = transaction.actions.Select(a => ActionToJson(a, abis));
            var contextFreeActions = (transaction.context_free_actions ?? new List<Action>()).Select(a => ActionToJson(a, abis));
            var json = new JObject
            {
                ["expiration"] = transaction.expiration,
                ["ref_block_num"] = transaction.ref_block_num,
                ["ref_block_prefix"] = transaction.ref_block_prefix,
                ["max_net_usage_words"] = transaction.max_net_usage_words,
                ["max_cpu_usage_ms"] = transaction.max_cpu_usage_ms,
                ["delay_sec"] = transaction.delay_sec,
                ["context_free_actions"] = new JArray(contextFreeActions),
                ["actions"] = new JArray(actions),
                ["transaction_extensions"] = JArray.FromObject(transaction.transaction_extensions ?? new List<object>())
            };
            return new AbiSerializer(TransactionAbi).Serialize("transaction", json);
        }

        /// <summary>
        /// The transaction in a packed transaction; each action's data is a JToken read with its contract's ABI,
        /// or the hex string when abis has no ABI for the contract.
        /// </summary>
        public static Transaction UnpackTransaction(byte[] packedTransaction, IDictionary<string, Abi> abis)
        {
            var json = (JObject)new AbiSerializer(TransactionAbi).Deserialize("transaction", packedTransaction);
            var transaction = new Transaction
            {
                expiration = DateTime.SpecifyKind(DateTime.Parse((string)json["expiration"], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                ref_block_num = (ushort)json["ref_block_num"],
                ref_block_prefix = (uint)json["ref_block_prefix"],
                max_net_usage_words = (uint)json["max_net_usage_words"],
                max_cpu_usage_ms = (byte)json["max_cpu_usage_ms"],
                delay_sec = (uint)json["delay_sec"],
                context_free_actions = json["context_free_actions"].Select(a => ActionFromJson(a, abis)).ToList(),
                actions = json["actions"].Select(a => ActionFromJson(a, abis)).ToList(),
                transaction_extensions = json["transaction_extensions"].Cast<object>().ToList()
            };
            return transaction;
        }

        private static JObject ActionToJson(Action action, IDictionary<string, Abi> abis)
        {
            return new JObject
            {
                ["account"] = action.account,
                ["name"] = action.name,
                ["authorization"] = JArray.FromObject(action.authorization ?? new List<PermissionLevel>()),
                ["data"] = CryptoHelper.BytesToHex(new AbiSerializer(abis[action.account]).SerializeActionData(action.name, action.data))
            };
        }

        private static Action ActionFromJson(JToken json, IDictionary<string, Abi> abis)
        {
            var account = (string)json["account"];
            var name = (string)json["name"];
            var hex = (string)json["data"];
            return new Action
            {
                account = account,
                name = name,
                authorization = json["authorization"].ToObject<List<PermissionLevel>>(),
                data = abis.TryGetValue(account, out var abi) && abi != null
                    ? new AbiSerializer(abi).DeserializeActionData(name, CryptoHelper.HexToBytes(hex))
                    : (object)hex
            };
        }

        private string ActionType(string actionName)
        {
            var action = Abi.actions.FirstOrDefault(a => a.name == actionName);
            if (action == null)
                throw new ArgumentException("The ABI has no action " + actionName);
            return action.type;
        }

        private string ResolveType(string type)
        {
            AbiType alias;
            while ((alias = Abi.types?.FirstOrDefault(t => t.new_type_name == type)) != null)
                type = alias.type;
            return type;
        }

        private void Write(BinaryWriter writer, string type, JToken value)
        {
            if (type.EndsWith("$"))
                type = type.Substring(0, type.Length - 1);
            if (type.EndsWith("?"))
            {
                bool present = value != null && value.Type != JTokenType.Null;
                writer.Write((byte)(present ? 1 : 0));
                if (present)
                    Write(writer, type.Substring(0, type.Length - 1), value);
                return;
            }
            if (type.EndsWith("[]"))
            {
                var items = value as JArray ?? throw new FormatException("Expected a list for " + type);
                WriteVarUInt32(writer, (uint)items.Count);
                foreach (var item in items)
                    Write(writer, type.Substring(0, type.Length - 2), item);
                return;
            }
            type = ResolveType(type);
            if (value == null || value.Type == JTokenType.Null)
                throw new FormatException("Missing value of type " + type);
            string text = value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
            switch (type)
            {
                case "bool": writer.Write((byte)(bool.Parse(text) ? 1 : 0)); return;
                case "int8": writer.Write(sbyte.Parse(text, CultureInfo.InvariantCulture)); return;
                case "uint8": writer.Write(byte.Parse(text, CultureInfo.InvariantCulture)); return;
                case "int16": writer.Write(short.Parse(text, CultureInfo.InvariantCulture)); return;
                case "uint16": writer.Write(ushort.Parse(text, CultureInfo.InvariantCulture)); return;
                case "int32": writer.Write(int.Parse(text, CultureInfo.InvariantCulture)); return;
                case "uint32": writer.Write(uint.Parse(text, CultureInfo.InvariantCulture)); return;
                case "int64": writer.Write(long.Parse(text, CultureInfo.InvariantCulture)); return;
                case "uint64": writer.Write(ulong.Parse(text, CultureInfo.InvariantCulture)); return;
                case "varuint32": WriteVarUInt32(writer, uint.Parse(text, CultureInfo.InvariantCulture)); return;
                case "varint32":
                    int signed = int.Parse(text, CultureInfo.InvariantCulture);
                    WriteVarUInt32(writer, (uint)((signed << 1) ^ (signed >> 31)));
                    return;
                case "float32": writer.Write(float.Parse(text, CultureInfo.InvariantCulture)); return;
                case "float64": writer.Write(double.Parse(text, CultureInfo.InvariantCulture)); return;
                case "name": writer.Write(NameToUInt64(text)); return;
                case "string":
                    var utf8 = Encoding.UTF8.GetBytes(text);
                    WriteVarUInt32(writer, (uint)utf8.Length);
                    writer.Write(utf8);
                    return;
                case "bytes":
                    var bytes = CryptoHelper.HexToBytes(text);
                    WriteVarUInt32(writer, (uint)bytes.Length);
                    writer.Write(bytes);
                    return;
                case "checksum160": WriteFixedHex(writer, text, 20); return;
                case "checksum256": WriteFixedHex(writer, text, 32); return;
                case "checksum512": WriteFixedHex(writer, text, 64); return;
                // The key-type byte is always written as 0 (K1) here, whatever key the string
                // holds. EOSIO's binary form writes the key's own type (1 for R1, for example), so
                // non-K1 keys and signatures come out tagged as K1 in this stub.
                case "public_key":
                    writer.Write((byte)0);
                    writer.Write(CryptoHelper.PubKeyStringToBytes(text));
                    return;
                case "signature":
                    writer.Write((byte)0);
                    writer.Write(CryptoHelper.SignatureStringToBytes(text));
                    return;
                case "time_point_sec": writer.Write((uint)(ToUtc(value) - Epoch).TotalSeconds); return;
                case "time_point": writer.Write((long)(ToUtc(value) - Epoch).Ticks / 10); return;
                case "block_timestamp_type": writer.Write((uint)((ToUtc(value) - Epoch).TotalMilliseconds - 946684800000) / 500); return;
                case "symbol_code": WriteSymbolCode(writer, text); return;
                case "symbol":
                    var parts = text.Split(',');
                    writer.Write(byte.Parse(parts[0], CultureInfo.InvariantCulture));
                    WriteSymbolCode(writer, parts[1], 7);
                    return;
                case "asset": WriteAsset(writer, text); return;
                case "extended_asset":
                    WriteAsset(writer, (string)value["quantity"]);
                    writer.Write(NameToUInt64((string)value["contract"]));
                    return;
            }
            // int128, uint128, float128 and ABI variants have no case in the switch above, so they
            // land here and FindStruct throws "Unknown ABI type". EOSIO ABIs allow these types;
            // Read has the same gap.
            var abiStruct = FindStruct(type);
            var fields = value as JObject ?? throw new FormatException("Expected an object for " + type);
            foreach (var field in StructFields(abiStruct))
            {
                var fieldValue = fields.GetValue(field.name, StringComparison.OrdinalIgnoreCase);
                // A binary extension field may be left out, and then so are all that follow it.
                if (fieldValue == null && field.type.EndsWith("$"))
                    break;
                if (fieldValue == null && !field.type.EndsWith("?"))
                    throw new FormatException("Missing field " + type + "." + field.name);
                Write(writer, field.type, fieldValue);
            }
        }

        private JToken Read(BinaryReader reader, string type)
        {
            if (type.EndsWith("$"))
                type = type.Substring(0, type.Length - 1);
            if (type.EndsWith("?"))
                return reader.ReadByte() == 0 ? JValue.CreateNull() : Read(reader, type.Substring(0, type.Length - 1));
            if (type.EndsWith("[]"))
            {
                var items = new JArray();
                for (uint count = ReadVarUInt32(reader); count > 0; count--)
                    items.Add(Read(reader, type.Substring(0, type.Length - 2)));
                return items;
            }
            type = ResolveType(type);
            switch (type)
            {
                case "bool": return reader.ReadByte() != 0;
                case "int8": return reader.ReadSByte();
                case "uint8": return reader.ReadByte();
                case "int16": return reader.ReadInt16();
                case "uint16": return reader.ReadUInt16();
                case "int32": return reader.ReadInt32();
                case "uint32": return reader.ReadUInt32();
                case "int64": return reader.ReadInt64();
                case "uint64": return reader.ReadUInt64();
                case "varuint32": return ReadVarUInt32(reader);
                case "varint32":
                    uint zigzag = ReadVarUInt32(reader);
                    return (int)(zigzag >> 1) ^ -(int)(zigzag & 1);
                case "float32": return reader.ReadSingle();
                case "float64": return reader.ReadDouble();
                case "name": return UInt64ToName(reader.ReadUInt64());
                case "string": return Encoding.UTF8.GetString(reader.ReadBytes((int)ReadVarUInt32(reader)));
                case "bytes": return CryptoHelper.BytesToHex(reader.ReadBytes((int)ReadVarUInt32(reader)));
                case "checksum160": return CryptoHelper.BytesToHex(reader.ReadBytes(20));
                case "checksum256": return CryptoHelper.BytesToHex(reader.ReadBytes(32));
                case "checksum512": return CryptoHelper.BytesToHex(reader.ReadBytes(64));
                // The key-type byte is read and dropped, and a fixed 33-byte key or 65-byte
                // signature is read after it. EOSIO reads the length from the key type, so a
                // non-K1 value reads as K1 here, and a longer WebAuthn value misaligns the bytes
                // that follow.
                case "public_key":
                    reader.ReadByte();
                    return CryptoHelper.PubKeyBytesToString(reader.ReadBytes(33));
                case "signature":
                    reader.ReadByte();
                    return CryptoHelper.SignatureBytesToString(reader.ReadBytes(65));
                case "time_point_sec": return Epoch.AddSeconds(reader.ReadUInt32()).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case "time_point": return Epoch.AddTicks(reader.ReadInt64() * 10).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                case "block_timestamp_type":
                    return Epoch.AddMilliseconds(reader.ReadUInt32() * 500.0 + 946684800000).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                case "symbol_code": return ReadSymbolCode(reader, 8);
                case "symbol":
                    byte precision = reader.ReadByte();
                    return precision + "," + ReadSymbolCode(reader, 7);
                case "asset": return ReadAsset(reader);
                case "extended_asset": return new JObject { ["quantity"] = ReadAsset(reader), ["contract"] = UInt64ToName(reader.ReadUInt64()) };
            }
            var abiStruct = FindStruct(type);
            var result = new JObject();
            foreach (var field in StructFields(abiStruct))
            {
                if (field.type.EndsWith("$") && reader.BaseStream.Position == reader.BaseStream.Length)
                    break;
                result[field.name] = Read(reader, field.type);
            }
            return result;
        }

        private AbiStruct FindStruct(string type)
        {
            return Abi.structs.FirstOrDefault(s => s.name == type) ?? throw new ArgumentException("Unknown ABI type " + type);
        }

        /// <summary>The base struct's fields first, then the struct's own, in ABI order.</summary>
        private IEnumerable<AbiField> StructFields(AbiStruct abiStruct)
        {
            var fields = string.IsNullOrEmpty(abiStruct.@base) ? Enumerable.Empty<AbiField>() : StructFields(FindStruct(ResolveType(abiStruct.@base)));
            return fields.Concat(abiStruct.fields);
        }

        private static void WriteVarUInt32(BinaryWriter writer, uint value)
        {
            do
            {
                byte b = (byte)(value & 0x7f);
                value >>= 7;
                writer.Write((byte)(b | (value > 0 ? 0x80 : 0)));
            } while (value > 0);
        }

        private static uint ReadVarUInt32(BinaryReader reader)
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (uint)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                    return value;
            }
        }

        private static void WriteFixedHex(BinaryWriter writer, string hex, int length)
        {
            var bytes = CryptoHelper.HexToBytes(hex);
            if (bytes.Length != length)
                throw new FormatException("Expected " + length + " bytes of hex");
            writer.Write(bytes);
        }

        private static DateTime ToUtc(JToken value)
        {
            var time = value.Type == JTokenType.Date
                ? (DateTime)value
                : DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }

        public static ulong NameToUInt64(string name)
        {
            if (name.Length > 13 || name.Any(c => NameCharacters.IndexOf(c) < 0))
                throw new FormatException("Invalid name " + name);
            ulong value = 0;
            for (int i = 0; i < 13; i++)
            {
                ulong c = i < name.Length ? (ulong)NameCharacters.IndexOf(name[i]) : 0;
                if (i < 12)
                    value |= (c & 0x1f) << (64 - 5 * (i + 1));
                else if (c > 0x0f)
                    throw new FormatException("Invalid name " + name);
                else
                    value |= c;
            }
            return value;
        }

        public static string UInt64ToName(ulong value)
        {
            var chars = new char[13];
            for (int i = 0; i < 13; i++)
            {
                ulong c = i == 0 ? value & 0x0f : value & 0x1f;
                chars[12 - i] = NameCharacters[(int)c];
                value >>= i == 0 ? 4 : 5;
            }
            return new string(chars).TrimEnd('.');
        }

        private static void WriteSymbolCode(BinaryWriter writer, string code, int length = 8)
        {
            if (code.Length > 7 || code.Any(c => c < 'A' || c > 'Z'))
                throw new FormatException("Invalid symbol " + code);
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(code).CopyTo(bytes, 0);
            writer.Write(bytes);
        }

        private static string ReadSymbolCode(BinaryReader reader, int length)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(length)).TrimEnd('\0');
        }

        /// <summary>"1.50000000 WAX": the amount in the smallest unit, the precision and the symbol.</summary>
        private static void WriteAsset(BinaryWriter writer, string asset)
        {
            var parts = asset.Trim().Split(' ');
            if (parts.Length != 2)
                throw new FormatException("Invalid asset " + asset);
            int dot = parts[0].IndexOf('.');
            byte precision = (byte)(dot < 0 ? 0 : parts[0].Length - dot - 1);
            writer.Write(long.Parse(parts[0].Replace(".", ""), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture));
            writer.Write(precision);
            WriteSymbolCode(writer, parts[1], 7);
        }

        private static string ReadAsset(BinaryReader reader)
        {
            long amount = reader.ReadInt64();
            byte precision = reader.ReadByte();
            string symbol = ReadSymbolCode(reader, 7);
            var digits = BigInteger.Abs(amount).ToString(CultureInfo.InvariantCulture).PadLeft(precision + 1, '0');
            var number = precision == 0 ? digits : digits.Substring(0, digits.Length - precision) + "." + digits.Substring(digits.Length - precision);
            return (amount < 0 ? "-" : "") + number + " " + symbol;
        }
    }
}
