using System;
using System.IO;
using EosSharp.Core.Helpers;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Utilities;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    // The rules the app's own helper classes carry that the PIN, account and language jobs rest on.
    public class OwnClassesTests
    {
        [Fact]
        public void StoredPinHashMatchesOnlyTheSamePin()
        {
            // What the import job stores and what the unlock job compares (SetPinViewModel joins the digits), and a
            // PIN stored in the earlier form (plain SHA-256).
            var account = new AccountModel { Pin = "123456" };
            account.SecurePin();
            var earlier = new AccountModel { SecuredPin = StringHelper.StringSha256Hash("123456") };

            Assert.True(account.IsSecuredPin(string.Join("", new[] { 1, 2, 3, 4, 5, 6 })) && earlier.IsSecuredPin("123456"));
            Assert.False(account.IsSecuredPin("123465") || earlier.IsSecuredPin("123465"));
        }

        [Fact]
        public void NewKeyPairsPublicKeyDerivesFromItsPrivateKey()
        {
            var keyPair = KeypairUtility.GenerateKeyPair();

            Assert.Equal(keyPair.PublicKey, CryptoHelper.PrivKeyStringToPubKeyString(keyPair.PrivateKey));
            Assert.NotEqual(keyPair.PublicKey, KeypairUtility.GenerateKeyPair().PublicKey);
        }

        [Fact]
        public void TranslatorGivesTheAppLanguagesTextAndAnUnknownKeyAsItself()
        {
            // The settings live in the device's app folder: use a fresh one for this test.
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "waxwallet-tests-" + Guid.NewGuid().ToString("N")));
            try
            {
                var translator = new SharedTranslator();

                Settings.Language = "ar-EG";
                Assert.Equal("نعم", translator.Translate("Yes"));
                Assert.Equal("no_such_key", translator.Translate("no_such_key"));

                Settings.Language = "en";
                Assert.Equal("Yes", translator.Translate("Yes"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            }
        }
    }
}
