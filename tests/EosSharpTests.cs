using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using EosSharp.Core.Api.v1;
using EosSharp.Core.Contracts;
using EosSharp.Core.Helpers;
using EosSharp.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RendaNo.Wallet.EosSdk.EosSharpEx;
using Xunit;
using Action = EosSharp.Core.Api.v1.Action;

namespace GaldeVo.WaxWallet.Tests
{
    public class EosSharpTests
    {
        const string Alice = "0000000000855c34", Bob = "0000000000000e3d";
        const string OneWax = "00e1f505000000000857415800000000", TwoWax = "00c2eb0b000000000857415800000000";
        const string DevKey = "EOS6MRyAjQq8ud7hVNYcfnVPJqcVpscN5So8BhtHuGYqET5GDW5CV";
        const string Authority = "0100000001" + "0002c0ded2bc1f1305fb0faac5e6c03ee3a1924234985427b6167ca569d13df435cf" + "0100" + "00" + "00";

        static Dictionary<string, object> Auth() => new Dictionary<string, object> {
            { "threshold", 1 },
            { "keys", new List<object> { new Dictionary<string, object> { { "key", DevKey }, { "weight", 1 } } } },
            { "accounts", new List<object>() }, { "waits", new List<object>() } };

        // contract, action, data as the app builds it, EOSIO bytes, data read back
        public static IEnumerable<object[]> Actions() => new[]
        {
            new object[] { "eosio.token", "transfer",
                new Dictionary<string, string> { { "from", "alice" }, { "to", "bob" }, { "quantity", "1.50000000 WAX" }, { "memo", "hi" } },
                Alice + Bob + "80d1f00800000000" + "0857415800000000" + "026869",
                "{from:'alice',to:'bob',quantity:'1.50000000 WAX',memo:'hi'}" },
            new object[] { "eosio", "buyram",
                new Dictionary<string, object> { { "payer", "alice" }, { "receiver", "alice" }, { "quant", "2.00000000 WAX" } },
                Alice + Alice + TwoWax, "{payer:'alice',receiver:'alice',quant:'2.00000000 WAX'}" },
            new object[] { "eosio", "buyrambytes",
                new Dictionary<string, object> { { "payer", "alice" }, { "receiver", "bob" }, { "bytes", 4096 } },
                Alice + Bob + "00100000", "{payer:'alice',receiver:'bob',bytes:4096}" },
            // cpu is given before net, the ABI has net first
            new object[] { "eosio", "delegatebw",
                new Dictionary<string, object> { { "from", "alice" }, { "receiver", "alice" }, { "stake_cpu_quantity", "2.00000000 WAX" }, { "stake_net_quantity", "1.00000000 WAX" }, { "transfer", false } },
                Alice + Alice + OneWax + TwoWax + "00",
                "{from:'alice',receiver:'alice',stake_net_quantity:'1.00000000 WAX',stake_cpu_quantity:'2.00000000 WAX',transfer:false}" },
            // a signing request gives every value as a string
            new object[] { "eosio", "delegatebw",
                new Dictionary<string, string> { { "from", "alice" }, { "receiver", "bob" }, { "stake_cpu_quantity", "2.00000000 WAX" }, { "stake_net_quantity", "1.00000000 WAX" }, { "transfer", "true" } },
                Alice + Bob + OneWax + TwoWax + "01",
                "{from:'alice',receiver:'bob',stake_net_quantity:'1.00000000 WAX',stake_cpu_quantity:'2.00000000 WAX',transfer:true}" },
            new object[] { "eosio", "undelegatebw",
                new Dictionary<string, object> { { "from", "alice" }, { "receiver", "alice" }, { "unstake_cpu_quantity", "2.00000000 WAX" }, { "unstake_net_quantity", "1.00000000 WAX" } },
                Alice + Alice + OneWax + TwoWax,
                "{from:'alice',receiver:'alice',unstake_net_quantity:'1.00000000 WAX',unstake_cpu_quantity:'2.00000000 WAX'}" },
            new object[] { "eosio", "newaccount",
                new Dictionary<string, object> { { "creator", "alice" }, { "name", "bob" }, { "owner", Auth() }, { "active", Auth() } },
                Alice + Bob + Authority + Authority,
                "{creator:'alice',name:'bob',owner:" + JsonConvert.SerializeObject(Auth()) + ",active:" + JsonConvert.SerializeObject(Auth()) + "}" },
            new object[] { "atomicassets", "transfer",
                new TransferAssetData { from = "alice", to = "bob", asset_ids = new List<string> { "1099511627776" }, memo = "" },
                Alice + Bob + "01" + "0000000000010000" + "00", "{from:'alice',to:'bob',asset_ids:[1099511627776],memo:''}" },
        };

        static Abi LoadAbi(string contract, [CallerFilePath] string here = "")
        {
            var path = Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "Servers", "abi", contract + ".json");
            return JsonConvert.DeserializeObject<Abi>(File.ReadAllText(path));
        }

        [Theory]
        [MemberData(nameof(Actions))]
        public void ActionDataPacksToAbiBytesAndBack(string contract, string action, object data, string hex, string json)
        {
            var serializer = new AbiSerializer(LoadAbi(contract));

            var packed = serializer.SerializeActionData(action, data);

            Assert.Equal(hex, Convert.ToHexString(packed).ToLowerInvariant());
            Assert.True(JToken.DeepEquals(JObject.Parse(json), serializer.DeserializeActionData(action, packed)));
        }

        [Fact]
        public void TransactionPacksAndUnpacks()
        {
            var abis = new Dictionary<string, Abi> { { "eosio.token", LoadAbi("eosio.token") } };
            var transaction = new Transaction
            {
                expiration = new DateTime(2024, 1, 1, 0, 0, 30, DateTimeKind.Utc),
                ref_block_num = 0x1234,
                ref_block_prefix = 0xdeadbeef,
                actions = new List<Action> { new Action { account = "eosio.token", name = "transfer",
                    authorization = new List<PermissionLevel> { new PermissionLevel { actor = "alice", permission = "active" } },
                    data = new Dictionary<string, string> { { "from", "alice" }, { "to", "bob" }, { "quantity", "1.50000000 WAX" }, { "memo", "hi" } } } }
            };

            var packed = AbiSerializer.PackTransaction(transaction, abis);
            var unpacked = AbiSerializer.UnpackTransaction(packed, abis);

            Assert.Equal("9e009265" + "3412" + "efbeadde" + "000000" + "00" + "01" + "00a6823403ea3055" + "000000572d3ccdcd"
                + "01" + Alice + "00000000a8ed3232" + "23" + Alice + Bob + "80d1f00800000000" + "0857415800000000" + "026869" + "00",
                Convert.ToHexString(packed).ToLowerInvariant());
            Assert.Equal(transaction.expiration, unpacked.expiration);
            Assert.Equal("bob", ((JObject)unpacked.actions[0].data).Value<string>("to"));
            Assert.Equal("alice", unpacked.actions[0].authorization[0].actor);
        }

        [Fact]
        public void SignatureRecoversToTheSigningKeyOnly()
        {
            var signer = CryptoHelper.GenerateKeyPair();
            var other = CryptoHelper.GenerateKeyPair();
            var digest = CryptoHelper.GetSigningDigest(new string('a', 64), new byte[] { 1, 2, 3 });

            var signature = CryptoHelper.SignDigest(signer.PrivateKey, digest);

            Assert.Equal(51, signer.PrivateKey.Length);
            Assert.Equal(signer.PublicKey, CryptoHelper.PrivKeyStringToPubKeyString(signer.PrivateKey));
            Assert.Equal(signer.PublicKey, CryptoHelper.RecoverPublicKey(signature, digest));
            Assert.NotEqual(signer.PublicKey, CryptoHelper.RecoverPublicKey(CryptoHelper.SignDigest(other.PrivateKey, digest), digest));
        }
    }
}
