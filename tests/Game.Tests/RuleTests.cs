/*
 * Checks the rules the service jobs rest on: AES string encryption with a random part per call,
 * encrypted saving of bought non-consumables, playing on when the GDPR server cannot be reached,
 * and falling back to default settings when remote settings cannot be read. The tests that start
 * the game host it through InProcess and read its static state by type and member name.
 */
using System;
using System.IO;
using System.Linq;
using DalraVo.Security;
using DalraVo.TransportLayer;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules and error paths the service jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void SecretsRoundTripOnlyWithTheirKey()
        {
            string a = DalraVoSecurity.EncryptStringAES("{\"adManager\":{}}", "key one");
            string b = DalraVoSecurity.EncryptStringAES("{\"adManager\":{}}", "key one");
            // Two encryptions of the same text with the same key must differ, so each call adds a
            // random part, yet either result still decrypts back to the text.
            Assert.NotEqual(a, b);
            Assert.Equal("{\"adManager\":{}}", DalraVoSecurity.DecryptStringAES(b, "key one"));
            string wrong;
            // A wrong key may throw CryptographicException, which is turned into null here, or may
            // return other text; the check passes in both cases as long as the original text does
            // not come back.
            try { wrong = DalraVoSecurity.DecryptStringAES(a, "key two"); }
            catch (System.Security.Cryptography.CryptographicException) { wrong = null; }
            Assert.NotEqual("{\"adManager\":{}}", wrong);
            // Input that is not Base64 must fail; the exception type is not pinned down.
            Assert.ThrowsAny<Exception>(() => DalraVoSecurity.DecryptStringAES("not base64!", "key one"));
        }

        [Fact]
        public void PurchasesOfNonConsumablesAreSavedEncryptedAndReadBack()
        {
            var run = new Run();
            Directory.CreateDirectory(run.Data);
            // Points the save folder at this run's fresh temporary folder so that the catalog
            // writes its file there.
            UnityEngine.Application.persistentDataPath = run.Data;
            var catalog = UnityEngine.Resources.Load<IAPStoreCatalog>("IAPStoreCatalog");
            catalog.Initialize();
            catalog.SetPurchaseStatus("no_ads", PurchaseStatus.Purchased);
            // Single requires exactly one file in the DalraVo subfolder, and the product id must
            // not appear in it as plain text.
            string saved = Directory.GetFiles(Path.Combine(run.Data, "DalraVo")).Single();
            Assert.DoesNotContain("no_ads", File.ReadAllText(saved));

            var again = UnityEngine.Resources.Load<IAPStoreCatalog>("IAPStoreCatalog");
            // A freshly loaded catalog does not report the purchase until Initialize has read the
            // saved file back.
            Assert.NotEqual(PurchaseStatus.Purchased, again.GetProductInfo("no_ads").purchaseStatus);
            again.Initialize();
            Assert.Equal(PurchaseStatus.Purchased, again.GetProductInfo("no_ads").purchaseStatus);
        }

        [Fact]
        public void WithoutTheGdprServerThePlayerCountsAsOutsideTheAreaAndPlaysOn()
        {
            var game = new InProcess(new Run(), online: false);
            game.Play("wait 1", "show");
            Assert.Contains("GDPR - Cannot resolve destination host", game.Output.ToString());
            Assert.DoesNotContain("GDPRCanvas/Dialog", game.Screen);
            // Even though the GDPR check failed, analytics end up enabled and the first screen
            // still offers its play button.
            Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AnalyticManager").IsEnabled());
            Assert.Contains("[button] Canvas/FirstScreen/playButton", game.Screen);
        }

        [Fact]
        public void BrokenRemoteSettingsKeepTheDefaults()
        {
            var run = new Run();
            Directory.CreateDirectory(run.Data);
            File.WriteAllText(Path.Combine(run.Data, "RemoteSettings.json"), "{ \"TransportLayerRemoteSettings\": \"garbage\", \"GeneralGameConfig\": \"garbage\" }");
            var game = new InProcess(run, online: false);
            game.Play("wait 1");
            var parameters = game.Static("DalraVo.TransportLayer.TransportLayer", "Instance").AdManagerParametersConfig;
            // Both garbage values are ignored and the built-in defaults remain: intervals 1, 15
            // and 30, mopub on, and every event enabled.
            Assert.Equal(new[] { 1, 15, 30 }, (int[])parameters.interstitialRequestWaitIntervals);
            Assert.True(parameters.mopubEnabled);
            foreach (var e in game.Static("ClownEvents", "Instance").EventDataConfig.Events) Assert.True((bool)e.isEnable);
        }
    }
}
