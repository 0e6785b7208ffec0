/*
 * Menu, achievement, star, rank, skin and sharing tests each launch the game as a returning
 * player: the saved-values file is written before InProcess starts. Most tests are offline; the
 * skin and watch-ad tests launch online. They move between screens by tapping scene paths and
 * check the controller's current screen type. Kill and FinishGame bring a match to the counts or
 * end a test needs, and the next screen (result, congrats, menu) is then asserted.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 3 and 12 to 15: the menu, achievements, stars and ranks, skins, screenshots and sharing.</summary>
    public class MenuTests
    {
        const string Attack = "Canvas/GameScreen/ControllerContainer/PrimaryButton";

        /// <summary>A returning player who answered the GDPR dialogs; extra saved values as JSON members.</summary>
        static InProcess Returning(string prefs = "", bool online = false, string culture = "")
        {
            var run = new Run();
            Directory.CreateDirectory(run.Data);
            // prefs is inserted just before the closing brace, so a non-empty value must start
            // with a comma, as in the daily-play test.
            File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"),
                "{ \"TotalPlayTime\": 30.0, \"isEventPlayActive\": 0, \"GDPR_TERMS_ACCEPTED\": 1, \"GDPR_PRIVACY_CONSENT\": 1, \"GDPR_COMPLAINT\": 1, \"GDPR_PRIVACY_CONSENT_SENT\": 1" + prefs + " }");
            var game = new InProcess(run, online, culture: culture);
            game.Play("wait 1");
            return game;
        }

        /// <summary>
        /// Name of the screen type the screen controller currently reports.
        /// </summary>
        static string Screen(InProcess game) => game.Static("UIScreenController", "Instance").CurrentScreenType.ToString();

        /// <summary>Taps a button that starts a match and waits while the map is built and the bots come.</summary>
        static void StartMatch(InProcess game, string button = "Canvas/MenuScreen/playButton")
        {
            game.Play("tap " + button);
            // Until throws when the Game screen has not appeared after 30 s of game time.
            game.Until("Game");
        }

        /// <summary>
        /// Skin index N is used together with the Skins/SkinN button paths in these tests.
        /// </summary>
        static dynamic Skin(InProcess game, int index) => game.Static("SkinStoreManager", "Instance").SkinStore.skins[index];

        /// <summary>Kills bots as the player's hits would (to bring a match to the counts a test needs).</summary>
        static void Kill(InProcess game, int count)
        {
            // Take yields fewer bots when fewer are alive. The three-second wait lets deaths,
            // counts and any result screen settle before the caller asserts.
            foreach (var bot in game.All("AICharacter").Where(b => (bool)b.IsAlive).Take(count)) bot.GetHit(1000, game.Player);
            game.Play("wait 3");
        }

        [Fact]
        public void MenuButtonsOpenTheirScreensAndComeBack()
        {
            var game = Returning();
            Assert.Equal("Menu", Screen(game));
            game.Play("tap Canvas/MenuScreen/howToPlayButton", "show");
            Assert.Equal("Tutorial", Screen(game));
            Assert.Contains("actionMobileButtonText: Close", game.Screen);
            game.Play("tap Canvas/TutorialScreen/ActionButton");
            Assert.Equal("Menu", Screen(game));

            game.Play("tap Canvas/MenuScreen/skinsButton");
            Assert.Equal("Skins", Screen(game));
            game.Play("tap Canvas/SkinScreen/closeButton", "tap Canvas/MenuScreen/achievementsButton");
            Assert.Equal("Achievement", Screen(game));
            game.Play("tap Canvas/AchievementScreen/closeButton");
            Assert.Equal("Menu", Screen(game));

            // the social button opens the page and, once the player is back, unlocks that page's skin
            game.Play("tap Canvas/MenuScreen/YoutubeButton", "wait 1.5");
            // The opened URL is read from a static LastOpenedURL property on the engine's
            // Application type.
            Assert.Contains("youtube", (string)game.Type("UnityEngine.Application").GetProperty("LastOpenedURL").GetValue(null));
            Assert.True((bool)Skin(game, 7).Opened);
            Assert.Equal("Congrats", Screen(game));
            game.Play("tap Canvas/CongratsScreen/closeButton");

            // The first tap switches event play on; the second switches it off, so the match
            // starts without event play and with no live Yeti, Zombie or Bunny characters.
            game.Play("tap Canvas/MenuScreen/eventPlayToggle");
            Assert.True((bool)game.Static("GameManager", "Instance").isEventPlayActive);
            game.Play("tap Canvas/MenuScreen/eventPlayToggle");
            StartMatch(game);
            Assert.False((bool)game.Static("GameManager", "Instance").EventPlay);
            Assert.DoesNotContain(game.All("YetiCharacter").Concat(game.All("ZombieCharacter")).Concat(game.All("Bunny")), c => (bool)c.IsAlive);
        }

        [Fact]
        public void AchievementsUnlockInPlayAndCollectingThemPaysStarsThatRankUp()
        {
            var game = Returning();
            StartMatch(game);
            Kill(game, 3);
            // BestKill1 must already be Unlocked after three kills, before the match ends.
            dynamic[] achievements = ((Array)game.Static("DalraVo.Achievement.AchievementSystem", "Instance").GetAchievementDataForUI()).Cast<dynamic>().ToArray();
            Assert.Equal("Unlocked", achievements.First(a => (string)a.Id == "BestKill1").GetAchievementStatus().ToString());
            game.Static("GameManager", "Instance").FinishGame();
            game.Play("wait 1");
            while (Screen(game) == "Congrats") game.Play("tap Canvas/CongratsScreen/closeButton");

            game.Play("tap Canvas/MenuScreen/achievementsButton", "show");
            Assert.Contains("Canvas/AchievementScreen/RankingPanel/RankTitle: Unranked", game.Screen);
            Assert.Contains("DescriptionText: Kill 3 players in one match", game.Screen);
            var item = game.All("AchievementItem").First(i => (string)i.DescriptionText.text == "Kill 3 players in one match");
            // The collect button's path uses the runtime name of the item whose description
            // matches.
            game.Play($"tap Canvas/AchievementScreen/AchievementPanel/Items/{item.name}/CollectButton", "wait 0.1");
            Assert.NotEmpty(game.All("StarAnim"));
            game.Play("wait 3", "show");
            Assert.Equal(2, (int)game.Static("DalraVo.Currency.CurrencyManager", "Instance").StarCurrency.TotalAmount);
            Assert.Contains("Canvas/AchievementScreen/StarPanel/currencyCountText: 2", game.Screen);
            // At 2 stars there is no next-rank button. Earn(1) raises the total to 3, the button
            // appears, and tapping it moves the rank from Unranked to Bronze I, whose RankID is 0.
            Assert.DoesNotContain("[button] Canvas/AchievementScreen/RankingPanel/NextRankButton", game.Screen);

            game.Static("DalraVo.Currency.CurrencyManager", "Instance").StarCurrency.Earn(1);
            game.Play("show");
            Assert.Contains("[button] Canvas/AchievementScreen/RankingPanel/NextRankButton", game.Screen);
            game.Play("tap Canvas/AchievementScreen/RankingPanel/NextRankButton", "wait 3", "show");
            Assert.Contains("Canvas/AchievementScreen/RankingPanel/RankTitle: Bronze I", game.Screen);
            Assert.Equal(0, (int)game.Static("DalraVo.Ranking.RankingManager", "RankID"));
        }

        [Fact]
        public void SkinsUnlockByConditionOrSocialPageAndTheSelectedOneIsWornNextMatch()
        {
            var game = Returning(online: true);
            StartMatch(game);
            Kill(game, 9);
            // Nine kills win the match. Closing the result opens congrats for skin 1, and after
            // the share, another congrats follows for skin 3.
            game.Play("tap Canvas/ResultScreen/Close", "wait 0.5");
            Assert.Equal("Congrats", Screen(game));
            Assert.Same(Skin(game, 1).SkinSprites.skin, game.Static("UIScreenController", "Instance").congratsScreen.skinHead.sprite);
            game.Play("tap Canvas/CongratsScreen/instagramButton", "wait 1");
            // Sharing must leave exactly one PNG in the Share folder under persistentDataPath.
            Assert.Single(Directory.GetFiles(Path.Combine((string)game.Type("UnityEngine.Application").GetProperty("persistentDataPath").GetValue(null), "Share"), "*.png"));
            game.Play("tap Canvas/CongratsScreen/closeButton");
            Assert.Same(Skin(game, 3).SkinSprites.skin, game.Static("UIScreenController", "Instance").congratsScreen.skinHead.sprite);
            game.Play("tap Canvas/CongratsScreen/closeButton");
            Assert.Equal("Menu", Screen(game));

            // Skin 1 is selected in the store; the next match must dress the player in its sprite.
            game.Play("tap Canvas/MenuScreen/skinsButton", "tap Canvas/SkinScreen/Skins/Skin1/selectButton", "tap Canvas/SkinScreen/closeButton");
            StartMatch(game);
            Assert.Same(Skin(game, 1).SkinSprites.skin, game.Player.CharacterParts[4].sprite);
            game.Static("GameManager", "Instance").FinishGame();
            game.Play("wait 1");

            game.Play("tap Canvas/MenuScreen/skinsButton", "tap Canvas/SkinScreen/Skins/Skin5/shareButton", "wait 2");
            Assert.Contains("facebook", (string)game.Type("UnityEngine.Application").GetProperty("LastOpenedURL").GetValue(null));
            Assert.True((bool)Skin(game, 5).Opened);
        }

        [Fact]
        public void DailyPlaysCountDaysWhateverTheDeviceLanguage()
        {
            // Today is written in en-US form, month first, while the device culture is de-DE, day
            // first; a count of 1 means the saved date was still read as today.
            string today = DateTime.UtcNow.ToString(new System.Globalization.CultureInfo("en-US"));
            var game = Returning($", \"LastDailyPlayDate\": \"{today}\"", culture: "de-DE");
            Assert.Equal(1, (int)game.Static("SkinStoreManager", "ConsecutiveDailyPlay"));
        }

        [Fact]
        public void AWatchAdSkinCountsEachVideoWaitsItsHoursAndUnlocksThroughSkinCollection()
        {
            var game = Returning(online: true);
            game.Play("tap Canvas/MenuScreen/skinsButton", "tap Canvas/SkinScreen/Skins/Skin4/WatchAdButton", "tap Canvas/RewardedSkinPopup/watchButton", "wait 0.2", "show");
            Assert.Contains("watchCountText: 1/2", game.Screen);
            Assert.DoesNotContain("[button] Canvas/RewardedSkinPopup/watchButton", game.Screen);

            // Current Unix milliseconds minus 3,600,001, one millisecond more than an hour ago,
            // stored as the last watch time for the Alien entry.
            long hourAgo = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 3600001;
            game.Type("UnityEngine.PlayerPrefs").GetMethod("SetString").Invoke(null, new object[] { "RewardedSkin_Alien_LastWatchTime", hourAgo.ToString() });
            // The second watch reaches the required count, which opens skin 4 and shows congrats
            // for it.
            game.Play("tap Canvas/RewardedSkinPopup/closeButton", "tap Canvas/SkinScreen/Skins/Skin4/WatchAdButton", "tap Canvas/RewardedSkinPopup/watchButton", "wait 0.2");
            Assert.True((bool)Skin(game, 4).Opened);
            Assert.Equal("Congrats", Screen(game));
            Assert.Same(Skin(game, 4).SkinSprites.skin, game.Static("UIScreenController", "Instance").congratsScreen.skinHead.sprite);
        }

        [Fact]
        public void TryingASkinAfterAVideoPlaysOneMatchInIt()
        {
            var game = Returning(online: true);
            game.Play("tap Canvas/MenuScreen/skinsButton");
            StartMatch(game, "Canvas/SkinScreen/Skins/Skin2/TryButton");
            Assert.False((bool)Skin(game, 2).Opened);
            Assert.Same(Skin(game, 2).SkinSprites.skin, game.Player.CharacterParts[4].sprite);
            // The try starts a match in skin 2 without opening it, and RewardedAdCount must then
            // be 1.
            Assert.Equal(1, game.Static("DataManager", "RewardedAdCount"));
        }

        [Fact]
        public void InMatchScreenshotLeadsToTheShareScreenAndSharingLeavesAPng()
        {
            var game = Returning();
            StartMatch(game);
            game.Play("tap Canvas/GameScreen/takeScreenshot", "wait 1");
            Assert.NotNull(game.Static("GameScreen", "Instance").screenshotImage.texture);
            // Killing 8 bots and then the player, by the one bot left, ends the match in defeat.
            // Closing the result then leads to the screenshot screen because a screenshot was
            // taken.
            foreach (var bot in game.All("AICharacter").Where(b => (bool)b.IsAlive).Take(8)) bot.GetHit(1000, game.Player);
            game.Player.GetHit(1000, game.All("AICharacter").First(b => (bool)b.IsAlive));
            game.Play("wait 4", "tap Canvas/ResultScreen/Close", "wait 0.5");
            Assert.Equal("Screenshot", Screen(game));
            game.Play("tap Canvas/ShareScreenshotScreen/instButton", "wait 1");
            var shared = Directory.GetFiles(Path.Combine((string)game.Type("UnityEngine.Application").GetProperty("persistentDataPath").GetValue(null), "Share"), "*.png");
            Assert.Single(shared);
            // Compares the first four bytes of the single shared file with a fixed header.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shared[0]).Take(4).ToArray());
        }
    }
}
