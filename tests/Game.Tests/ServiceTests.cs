using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 17 to 23: the service layer as TransportLayer runs it, against the stand-in server.</summary>
    public class ServiceTests
    {
        /// <summary>A returning player: a saved play time, terms and consent already answered; extra saved values as JSON members.</summary>
        static Run Returning(string prefs = "")
        {
            // Each new Run gets its own folder named by a fresh GUID. Writing the prefs before the
            // first start makes the game begin as a player who is past the terms and consent.
            var run = new Run();
            Directory.CreateDirectory(run.Data);
            // The extra text is spliced in before the closing brace, so it must begin with a
            // comma, as in ", \"NoAds\": 1". The empty default leaves the JSON valid.
            File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"),
                "{ \"TotalPlayTime\": 30.0, \"GDPR_TERMS_ACCEPTED\": 1, \"GDPR_PRIVACY_CONSENT\": 1, \"GDPR_COMPLAINT\": 1, \"GDPR_PRIVACY_CONSENT_SENT\": 1" + prefs + " }");
            return run;
        }

        [Fact]
        public void RewardedVideoAndInterstitialAreCountedAndSaved()
        {
            var run = Returning();
            run.Play("wait 1", "tap Canvas/MenuScreen/startStrongerButton", "wait 3", "show",
                "stick 1 0", "wait 60", "show", "tap Canvas/ResultScreen/Close", "wait 1");
            // By the end of the script, one rewarded ad and one stronger start are counted, and
            // one interstitial is counted after the result screen closes.
            Assert.Equal(1, run.Int("RewardedAdCount"));
            Assert.Equal(1, run.Int("TotalStartStrongerCount"));
            // Splitting on the show marker makes element 1 the first show block, taken three
            // seconds after the stronger start; that block must list the player.
            Assert.Contains("(player)", run.Output.Split("--- t=")[1]);
            Assert.Equal(1, run.Int("InterstitialAdCount"));
        }

        [Fact]
        public void NoAdsPurchaseIsUnpaidAndAPaidOneIsRefusedByTheReceiptServer()
        {
            var run = Returning();
            var game = new InProcess(run);
            // The first tap uses the store's default, unpaid purchase, so it fails. The NoAds
            // button is still in the last show block and interstitials stay enabled.
            game.Play("wait 1", "tap Canvas/MenuScreen/NoAdsButton", "wait 1", "show");
            Assert.Contains("purchase failed : no_ads", game.Output.ToString());
            Assert.Contains("[button] Canvas/MenuScreen/NoAdsButton", game.Output.ToString().Split("--- t=").Last());
            Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AdManager").IsInterstitialEnabled());

            game.Type("UnityEngine.Purchasing.StandInStore").GetField("NextPurchasePaid").SetValue(null, true);
            // Takes a baseline count of receipt requests, because the shared server also holds
            // requests from earlier tests.
            int receipts = Run.Server.Requests.Count(r => r.EndsWith("/validation/receipt"));
            game.Play("tap Canvas/MenuScreen/NoAdsButton", "wait 1");
            // The paid purchase sends exactly one receipt for validation. The server refuses it,
            // so the product ends up Invalid and interstitials stay on.
            Assert.Equal(receipts + 1, Run.Server.Requests.Count(r => r.EndsWith("/validation/receipt")));
            var catalog = game.Static("DalraVo.TransportLayer.TransportLayer", "Instance").IAPStoreCatalog;
            Assert.Equal("Invalid", catalog.GetProductInfo("no_ads").purchaseStatus.ToString());
            Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AdManager").IsInterstitialEnabled());
        }

        [Fact]
        public void ConsentTurnsAnalyticsOnAndRefusalOff()
        {
            var accepting = new InProcess(new Run());
            // The first positive tap accepts the Terms Of Use and the second accepts the Privacy
            // Policy, which show blocks 1 and 2 confirm.
            accepting.Play("wait 1", "show", "tap GDPRCanvas/Dialog/positiveButton", "show", "tap GDPRCanvas/Dialog/positiveButton", "wait 1");
            var screens = accepting.Output.ToString().Split("--- t=");
            Assert.Contains("titleText: Terms Of Use", screens[1]);
            Assert.Contains("titleText: Privacy Policy", screens[2]);
            Assert.True(accepting.Static("DalraVo.TransportLayer.TransportLayer", "AnalyticManager").IsEnabled());
            // Consents.Last is the most recent consent the server received, so it must carry
            // "all".
            Assert.Contains("\"consent\":\"all\"", Run.Server.Consents.Last());
            Assert.True(accepting.Static("DalraVo.GDPRService.GDPRService", "instance").IsCompliant());

            // the settings open once each time, and a request for one's data is no delete request
            var events = new System.Collections.Generic.List<string>();
            // Finds a static event on the GDPRService type by name. It builds a delegate of that
            // event's own handler type bound to the given delegate's Invoke method, so a plain
            // Action or Action<string> can be attached whatever delegate type the event declares,
            // as long as the signatures match. The null target fits a static event.
            void On(string name, Delegate handler) { var e = accepting.Type("DalraVo.GDPRService.GDPRService").GetEvent(name); e.AddEventHandler(null, Delegate.CreateDelegate(e.EventHandlerType, handler, "Invoke")); }
            On("OnAnalyticsEvent", (Action<string>)events.Add);
            On("OnDeleteRequest", (Action)(() => events.Add("delete")));
            var gdpr = accepting.Static("DalraVo.GDPRService.GDPRService", "instance");
            // Settings are opened twice, closed once and then left through a data request.
            // UI_Dialog_Settings must fire exactly twice, and no delete request may be raised.
            gdpr.ShowSettings();
            accepting.Play("wait 1", "tap GDPRCanvas/SettingsDialog/closeButton");
            gdpr.ShowSettings();
            accepting.Play("wait 1", "tap GDPRCanvas/SettingsDialog/positiveButton", "tap GDPRCanvas/DataRequestDialog/positiveButton", "wait 1");
            Assert.Equal(2, events.Count(e => e == "UI_Dialog_Settings"));
            Assert.DoesNotContain("delete", events);

            // refused offline, and a new session starts before the refusal is sent: it is sent once back online
            var refused = new Run();
            var refusing = new InProcess(refused);
            var reachability = refusing.Type("UnityEngine.Application").GetProperty("internetReachability");
            refusing.Play("wait 1", "tap GDPRCanvas/Dialog/positiveButton");
            // Setting reachability through Enum.ToObject on the property's own enum type takes the
            // device offline with 0. Later, 2 brings it back online, so the refusal cannot be sent
            // at once.
            reachability.SetValue(null, Enum.ToObject(reachability.PropertyType, 0));
            refusing.Play("tap GDPRCanvas/Dialog/negativeButton");
            var engine = refusing.Type("UnityEngine.Engine");
            // Pausing, backdating the private static pauseTime by 61 seconds and resuming makes
            // the resume count as a new session; the NonPublic and Static flags are needed to
            // reach that field.
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { true });
            refusing.Type("DalraVo.TransportLayer.SessionCounter").GetField("pauseTime", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, DateTime.Now.AddSeconds(-61));
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { false });
            reachability.SetValue(null, Enum.ToObject(reachability.PropertyType, 2));
            refusing.Play("wait 1");
            Assert.False(refusing.Static("DalraVo.TransportLayer.TransportLayer", "AnalyticManager").IsEnabled());
            Assert.Contains("GDPR - Consent changed to: False", refusing.Output.ToString());
            // After connectivity returns, the refusal is sent and recorded: consent reads False
            // and GDPR_PRIVACY_CONSENT_SENT is 1.
            Assert.Equal(1, refused.Int("GDPR_PRIVACY_CONSENT_SENT"));
        }


        [Fact]
        public void SessionsAreCountedAndRemoteSettingsFeedAdsAndSeasons()
        {
            var run = Returning();
            // Writes RemoteSettings.json as a map from setting name to a string encrypted with
            // that setting's own key. The ad settings use the ForAndroid names, which are expected
            // to appear as unityAdsEnabled and mopubEnabled.
            File.WriteAllText(Path.Combine(run.Data, "RemoteSettings.json"), System.Text.Json.JsonSerializer.Serialize(new System.Collections.Generic.Dictionary<string, string>
            {
                ["TransportLayerRemoteSettings"] = DalraVo.Security.DalraVoSecurity.EncryptStringAES(
                    "{\"adManager\":{\"interstitialRequestWaitIntervals\":[5,6],\"rewardedRequestWaitIntervals\":[7],\"unityAdsEnabledForAndroid\":true,\"mopubEnabledForAndroid\":false}}", "YOUR_REMOTE_SETTINGS_SECURITY_KEY"),
                ["GeneralGameConfig"] = DalraVo.Security.DalraVoSecurity.EncryptStringAES(
                    "{\"clownSeasonSettings\":{\"seasons\":[{\"seasonName\":\"Winter\",\"isEventActive\":false}]}}", "YOUR_GAME_CONFIG_SECURITY_KEY"),
            }));
            var game = new InProcess(run);
            game.Play("wait 1");
            var parameters = game.Static("DalraVo.TransportLayer.TransportLayer", "Instance").AdManagerParametersConfig;
            Assert.Equal(new[] { 5, 6 }, (int[])parameters.interstitialRequestWaitIntervals);
            Assert.True(parameters.unityAdsEnabled);
            Assert.False(parameters.mopubEnabled);
            foreach (var e in game.Static("ClownEvents", "Instance").EventDataConfig.Events)
                Assert.Equal(e.EventName != "WinterEvent", (bool)e.isEnable);

            // Takes baselines for the session count and for ad POSTs on the shared server.
            int sessions = game.Static("DalraVo.TransportLayer.SessionCounter", "SessionCount");
            int requests = Run.Server.Requests.Count(r => r == "POST /api/v1/ad");
            var engine = game.Type("UnityEngine.Engine");
            var pauseTime = game.Type("DalraVo.TransportLayer.SessionCounter").GetField("pauseTime", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { true });
            // A 30-second pause does not start a new session, so the count stays the same.
            pauseTime.SetValue(null, DateTime.Now.AddSeconds(-30));
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { false });
            Assert.Equal(sessions, (int)game.Static("DalraVo.TransportLayer.SessionCounter", "SessionCount"));
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { true });
            // A 61-second pause starts a new session: after a wait, the count has risen by one and
            // exactly one ad request has been posted.
            pauseTime.SetValue(null, DateTime.Now.AddSeconds(-61));
            engine.GetMethod("ApplicationPause").Invoke(null, new object[] { false });
            game.Play("wait 1");
            Assert.Equal(sessions + 1, (int)game.Static("DalraVo.TransportLayer.SessionCounter", "SessionCount"));
            Assert.Equal(requests + 1, Run.Server.Requests.Count(r => r == "POST /api/v1/ad"));

            // the days in a row: the same day on a German device, then after days away
            string day(int offset) => DateTime.UtcNow.AddDays(offset).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // A last session earlier the same day keeps the streak at 4 on a de-DE device, while
            // one three days back resets it to 0.
            var german = new InProcess(Returning($", \"LastSessionDate\": \"{day(0)}\", \"ConsecutiveDayCount\": 4"), culture: "de-DE");
            german.Play("wait 1");
            Assert.Equal(4, (int)german.Static("DalraVo.TransportLayer.SessionCounter", "ConsecutiveDayCount"));
            var away = new InProcess(Returning($", \"LastSessionDate\": \"{day(-3)}\", \"ConsecutiveDayCount\": 4"));
            away.Play("wait 1");
            Assert.Equal(0, (int)away.Static("DalraVo.TransportLayer.SessionCounter", "ConsecutiveDayCount"));
        }

        [Fact]
        public void CrossPromotionCampaignIsLoadedCachedAndItsClickReported()
        {
            var run = Returning();
            var game = new InProcess(run);
            game.Play("wait 1");
            var cross = game.Static("DalraVo.TransportLayer.TransportLayer", "CrossPromotionManager");
            Assert.True(cross.IsAdLoaded());
            // The campaign image from the server is 64 wide. It is cached in prefs as Base64 under
            // the campaign key, and its first four bytes must match the fixed header given here.
            Assert.Equal(64, (int)cross.GetAdTexture().width);
            string cached = run.Prefs["campaign-1-campaign-1-1"].GetString();
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, Convert.FromBase64String(cached).Take(4).ToArray());

            int clicks = Run.Server.Requests.Count(r => r == "POST /api/v1/action");
            // Opening the store page with the current session count must report exactly one click
            // as an action POST.
            cross.ShowStorePage((int)game.Static("DalraVo.TransportLayer.SessionCounter", "SessionCount"));
            game.Play("wait 1");
            Assert.Equal(clicks + 1, Run.Server.Requests.Count(r => r == "POST /api/v1/action"));

            // without the server the request fails, and its listeners hear it
            var offline = new InProcess(Returning(), online: false);
            int failed = 0;
            // Counts failure notifications; with the server unreachable, the listener hears
            // exactly one.
            offline.Static("DalraVo.TransportLayer.TransportLayer", "CrossPromotionManager").OnCrossPromotionFailed += (Action)(() => failed++);
            offline.Play("wait 1");
            Assert.Equal(1, failed);
        }

        [Fact]
        public void OutsideTheGdprAreaAnalyticsRunWithoutAsking()
        {
            // Changes a flag on the shared server. The finally block restores it so that later
            // tests again get consent required.
            Run.Server.ConsentRequired = false;
            try
            {
                var game = new InProcess(new Run());
                game.Play("wait 1", "show");
                Assert.DoesNotContain("GDPRCanvas/Dialog", game.Output.ToString());
                // With no dialog shown, analytics are both initialized and enabled.
                Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AnalyticManager").IsInitialized());
                Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AnalyticManager").IsEnabled());
            }
            finally
            {
                Run.Server.ConsentRequired = true;
            }
        }

        [Fact]
        public void PushNotificationsStartWhenTheMenuFirstOpensThenAtEachStart()
        {
            var run = new Run();
            var game = new InProcess(run);
            game.Play("wait 1", "tap GDPRCanvas/Dialog/positiveButton", "tap GDPRCanvas/Dialog/positiveButton",
                "tap Canvas/FirstScreen/playButton", "tap Canvas/TutorialScreen/ActionButton");
            game.Until("Game");
            // During the first match, push notifications are not yet set up.
            Assert.False(game.Static("DalraVo.TransportLayer.TransportLayer", "NotificationManager").IsInitialized());
            // Hitting the player for 1000 ends the match, which the wait for the Result screen
            // relies on.
            game.Player.GetHit(1000, true);
            game.Until("Result");
            game.Play("tap Canvas/ResultScreen/Close");
            game.Until("Menu");
            Assert.Contains("NotificationManager - subscribed to push notifications", game.Output.ToString());
            game.Play("wait 1");
            // The first subscription is saved as NotificationInitializedFirstTime 1. The later
            // separate-process start on the same folder must subscribe again.
            Assert.Equal(1, run.Int("NotificationInitializedFirstTime"));

            run.Play("wait 1");
            Assert.Contains("NotificationManager - subscribed to push notifications", run.Output);
        }

        [Fact]
        public void ASignedInPlayersScoresGoToTheLeaderboards()
        {
            var run = Returning(", \"SocialPlatformLoggedIn\": 1");
            var game = new InProcess(run);
            game.Play("wait 1", "tap Canvas/MenuScreen/playButton");
            game.Until("Game");
            // Every living bot is hit for 1000 by the player, which the checks count as 9 kills
            // and 1 victory on the leaderboards.
            foreach (var bot in game.All("AICharacter").Where(b => (bool)b.IsAlive)) bot.GetHit(1000, game.Player);
            game.Play("wait 3");
            game.Static("DalraVo.TransportLayer.TransportLayer", "SocialPlatformManager").ShowLeaderboards();
            Assert.Contains("LEADERBOARD_TOTAL_KILLS_ID: 9", game.Output.ToString());
            Assert.Contains("LEADERBOARD_TOTAL_VICTORIES_ID: 1", game.Output.ToString());
        }

        [Fact]
        public void TheMenuLeaderboardButtonSignsInAndShowsTheLeaderboards()
        {
            var run = Returning();
            // The menu button signs the player in, shows the leaderboards and saves
            // SocialPlatformLoggedIn as 1.
            run.Play("wait 1", "tap Canvas/MenuScreen/leaderboardButton");
            Assert.Contains("SocialPlatformManager - signed in : True", run.Output);
            Assert.Contains("Leaderboards:", run.Output);
            Assert.Equal(1, run.Int("SocialPlatformLoggedIn"));
        }

        [Fact]
        public void TheOldNoAdsKeyIsNoPurchase()
        {
            // The old NoAds key is dropped during the first start. It is not treated as a
            // purchase: on a later start the NoAds button is still shown and interstitials stay
            // enabled.
            var run = Returning(", \"NoAds\": 1");
            run.Play("wait 1");
            Assert.False(run.Prefs.ContainsKey("NoAds"));
            var game = new InProcess(run);
            game.Play("wait 1", "show");
            Assert.Contains("[button] Canvas/MenuScreen/NoAdsButton", game.Screen);
            Assert.True(game.Static("DalraVo.TransportLayer.TransportLayer", "AdManager").IsInterstitialEnabled());
        }
    }
}
