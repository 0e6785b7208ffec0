/*
 * Plays offline Classic matches through the in-process game, sending touch and stick commands and
 * reading the live objects back through reflection and dynamic calls. Match tests start from the
 * same point: the first screen and the tutorial are tapped through, and frames run until the
 * screen controller reports Game. The helpers place characters relative to the player, walk the
 * player onto pick-ups, and find ground objects that are still on the map. Each test builds its
 * own InProcess, so statics and the seeded random state start fresh. The death test uses Run
 * directly, so saved values carry over into a second launch.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 4 to 10 and 16: a Classic match from its start to its end, with the player's input.</summary>
    public class MatchTests
    {
        /// <summary>
        /// Path prefix of the on-screen controls; hold, release and tap name a button by its full
        /// scene path, and the show output prints the same paths.
        /// </summary>
        const string Hud = "Canvas/GameScreen/ControllerContainer/";

        /// <summary>
        /// online: false points the server URL at a local port that is not the test server. The
        /// first wait lets the first screen come up before the taps, and the last lets the started
        /// match settle after Until.
        /// </summary>
        static InProcess Match()
        {
            var game = new InProcess(new Run(), online: false);
            game.Play("wait 1", "tap Canvas/FirstScreen/playButton", "tap Canvas/TutorialScreen/ActionButton");
            game.Until("Game");
            game.Play("wait 1");
            return game;
        }

        /// <summary>
        /// Euclidean distance between two dynamic vectors, with each coordinate cast to float so
        /// the arithmetic is float math rather than dynamic binding; for example (0,0) and (3,4)
        /// give 5.
        /// </summary>
        static float Distance(dynamic a, dynamic b) => (float)Math.Sqrt(((float)a.x - (float)b.x) * ((float)a.x - (float)b.x) + ((float)a.y - (float)b.y) * ((float)a.y - (float)b.y));

        /// <summary>
        /// Only live bots are ranked, by distance to the player's position at call time; First
        /// throws when no bot is alive.
        /// </summary>
        static dynamic NearestBot(InProcess game) =>
            game.All("AICharacter").Where(b => (bool)b.IsAlive).OrderBy(b => Distance(b.position, game.Player.position)).First();

        /// <summary>Puts a character next to the player, facing nothing in particular.</summary>
        static void Beside(InProcess game, dynamic character, float dx, float dy) =>
            character.position = game.Vector((float)game.Player.position.x + dx, (float)game.Player.position.y + dy);

        /// <summary>Walks the player onto a pick-up (its collider's middle) and lets a few frames run.</summary>
        static void Onto(InProcess game, dynamic pickup)
        {
            // The collider bounds' centre is used instead of the transform position, so the player
            // lands inside the trigger area even when the two differ.
            var spot = pickup.GetComponent(game.Type("UnityEngine.Collider2D")).bounds.center;
            game.Player.position = game.Vector((float)spot.x, (float)spot.y);
            // The short wait lets physics report the overlap and the pick-up logic run before the
            // caller asserts.
            game.Play("wait 0.1");
        }

        /// <summary>
        /// FindGameObjectsWithTag also returns objects parked far off, for example a collected box
        /// moved past x = -100. Keeping only |x| &lt; 60 leaves objects on the ±50 map, so a used
        /// box is not chosen again.
        /// </summary>
        static dynamic[] Tagged(InProcess game, string tag) =>
            ((Array)game.Type("UnityEngine.GameObject").GetMethod("FindGameObjectsWithTag").Invoke(null, new object[] { tag }))
                .Cast<dynamic>().Where(g => Math.Abs((float)g.transform.position.x) < 60f).ToArray();

        /// <summary>
        /// Uses the same |x| &lt; 60 filter, so weapons parked at -900 by the miniguner test are
        /// skipped; First throws when no matching weapon remains on the map.
        /// </summary>
        static dynamic GroundWeapon(InProcess game, string name) =>
            game.All("IdleRangeWeapon").First(w => w.Data.name == name && Math.Abs((float)w.transform.position.x) < 60f);

        [Fact]
        public void MatchStartPlacesTheMapTheBotsAndThePlayer()
        {
            var game = Match();
            Assert.Equal("Game", game.Static("UIScreenController", "Instance").CurrentScreenType.ToString());
            var values = game.Static("Values", "Instance");
            int placed = 0;
            // Enumerating a transform yields its child transforms. Groups whose name does not
            // start with Classic give an empty array, so only Classic items are counted, 24 in
            // all, each within ±50.
            foreach (dynamic group in game.Static("MapGenerator", "Instance").transform)
                foreach (dynamic item in ((string)group.name).StartsWith("Classic") ? group : new object[0])
                {
                    Assert.InRange((float)item.position.x, -50f, 50f);
                    Assert.InRange((float)item.position.y, -50f, 50f);
                    placed++;
                }
            Assert.Equal(24, placed);
            var bots = game.All("AICharacter").Where(b => (bool)b.IsAlive).ToArray();
            // The match starts with 9 live bots; with the player that makes the alive count of 10
            // checked at the end.
            Assert.Equal(9, bots.Length);
            Assert.All(bots, b => Assert.Contains((string)b.nameText.text, (string[])values.names));
            var player = game.Player;
            Assert.True(player.IsAlive);
            Assert.Equal((string)values.PlayerName, (string)player.nameText.text);
            // Assert.Same compares by reference, so the badge and the skin must be the exact
            // sprite objects held by the rank and skin store; character part 4 is compared with
            // the worn skin, as the skin tests also do.
            Assert.Same(game.Static("DalraVo.Ranking.RankingManager", "CurrentRank").rankBadge, player.RankBadge.sprite);
            Assert.Same(game.Static("SkinStoreManager", "Instance").SkinStore.skins[0].SkinSprites.skin, player.CharacterParts[4].sprite);
            Assert.Equal("10", (string)game.Static("GameScreen", "Instance").aliveCount.text);
        }

        [Fact]
        public void StickMovesThePlayerAndBoostDrainsAndRefills()
        {
            var game = Match();
            var player = game.Player;
            float x = player.position.x;
            game.Play("stick 1 0", "wait 1", "stick 0 0");
            // One second of full right stick; the 6 to 9 window accepts the distance covered
            // without pinning one exact speed.
            Assert.InRange((float)player.position.x - x, 6f, 9f);

            // Boost is held while moving. After one second the remaining BoostDuration lies
            // between 1.5 and 2.5, and the bar's value is printed starting with "0.", so it is a
            // fraction below one.
            game.Play($"hold {Hud}BoostButton", "stick 0 1", "wait 1", "show");
            Assert.True(player.BoostEnabled);
            Assert.InRange((float)player.BoostDuration, 1.5f, 2.5f);
            Assert.Contains($"[bar] {Hud}BoostButton/barImage: 0.", game.Screen);
            // After release and 1.6 s idle, the duration must have refilled to at least
            // Values.SpeedBoostDuration, and the bar no longer appears in the latest show block.
            game.Play($"release {Hud}BoostButton", "stick 0 0", "wait 1.6", "show");
            Assert.False(player.BoostEnabled);
            Assert.True((float)player.BoostDuration >= (float)game.Static("Values", "Instance").SpeedBoostDuration);
            Assert.DoesNotContain("BoostButton/barImage", game.Screen);

            // a push back shakes the camera for a moment, the second time as the first
            for (int i = 0; i < 2; i++) { player.StartCoroutine(player.PushBack()); game.Play("wait 0.3"); }
            // Checked only after the loop, so a shake that is still running from the second push
            // back fails here.
            Assert.False((bool)game.Static("CameraShake", "Instance").isShaking);
        }

        [Fact]
        public void MeleeHitsInTheAnimationEventAndRangeWeaponsShoot()
        {
            var game = Match();
            var player = game.Player;
            var bot = NearestBot(game);
            Beside(game, bot, 1.5f, 0f);
            // After 0.1 s of holding, the bot still has 100 health: damage comes from the attack
            // animation's event, not from the press.
            game.Play($"hold {Hud}PrimaryButton", "wait 0.1");
            Assert.Equal(100, (int)bot.Health);
            game.Play("wait 0.2", $"release {Hud}PrimaryButton");
            // By 0.3 s the event has fired once, taking 100 down to 90, so one melee hit deals 10.
            Assert.Equal(90, (int)bot.Health);
            Assert.NotEmpty(game.All("Blood"));

            // Parking the other bots at (-500,-500) keeps them out of range, so the shots can only
            // hit the bot placed beside the player.
            foreach (var other in game.All("AICharacter").Where(b => b != bot)) other.position = game.Vector(-500f, -500f);
            foreach (var type in new[] { "MiniGun", "ShotGun", "Triple", "Laser", "Flame" })
            {
                // The player starts each pass holding the melee weapon, so the picked-up gun
                // becomes the held range weapon rather than the stored one.
                Onto(game, GroundWeapon(game, type));
                Assert.Equal(type, (string)player.rangeWeapon.Weapon.Data.name);
                // The first live bot in the list may differ from the melee target; whichever it is
                // gets moved to 4 units right of the player.
                var target = game.All("AICharacter").First(b => (bool)b.IsAlive);
                // Adds 100 health, so damage from the earlier weapons in the loop does not leave
                // it dead before this weapon fires.
                target.AddHealth(100);
                Beside(game, target, 4f, 0f);
                int health = target.Health;
                int ammo = player.rangeWeapon.Weapon.Data.ammo;
                // show runs while the trigger is still held, so the captured block reflects the
                // firing state the following asserts read.
                game.Play($"hold {Hud}PrimaryButton", "wait 1.2", "show", $"release {Hud}PrimaryButton");
                Assert.True((int)player.rangeWeapon.Weapon.Data.ammo < ammo, type);
                Assert.True((int)target.Health < health, type);
                Assert.Contains($"Canvas/GameScreen/ammoAmountText: {player.rangeWeapon.Weapon.Data.ammo}", game.Screen);
                Assert.Contains($"{Hud}ReloadCoolDown/ammoText", game.Screen);
                // Dropping the gun and re-equipping melee resets the state, so the next pick-up
                // becomes the held weapon rather than going to Inventory, as it does in the
                // pick-up test.
                player.rangeWeapon.DropWeapon();
                player.EquipMeleeWeapon();
            }

            // a bullet into two characters on one spot goes back to the pool once
            Onto(game, GroundWeapon(game, "MiniGun"));
            // Two live bots are put on the same spot, so a single bullet can touch both colliders.
            foreach (var b in game.All("AICharacter").Where(b => (bool)b.IsAlive).Take(2)) Beside(game, b, 4f, 0f);
            game.Play("wait 0.3");
            // One round of ammo means exactly one bullet is fired during the hold.
            player.rangeWeapon.Weapon.Data.ammo = 1;
            game.Play($"hold {Hud}PrimaryButton", "wait 0.5", $"release {Hud}PrimaryButton");
            var pool = game.Static("BulletPool", "Instance");
            // Reads the private items field declared on the pool's base type; every queued bullet
            // is listed.
            var queued = ((IEnumerable)pool.GetType().BaseType.GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pool)).Cast<object>().ToArray();
            // A bullet returned once per character hit would appear twice, and the distinct count
            // would then fall below the length.
            Assert.Equal(queued.Length, queued.Distinct().Count());
        }

        [Fact]
        public void KillsAreCountedAndNotifiedAndShieldsLessenHits()
        {
            var game = Match();
            var player = game.Player;
            var bot = NearestBot(game);
            bot.GetPowerUp((dynamic)Enum.Parse(game.Type("PowerUpType"), "Shield"));
            Beside(game, bot, 1.5f, 0f);
            game.Play($"hold {Hud}PrimaryButton", "wait 0.3", $"release {Hud}PrimaryButton");
            // With Shield, the 10-damage melee hit leaves 92, so the shield reduces it to 8.
            Assert.Equal(92, (int)bot.Health);

            string name = bot.nameText.text;
            // 92 - 90 leaves 2 health, so the next melee hit is lethal.
            bot.AddHealth(-90);
            int alive = game.Static("GameManager", "Instance").PlayerCount;
            Beside(game, bot, 1.5f, 0f);
            // The show comes before the two-second wait, so the kill notification is captured
            // while it is still on screen.
            game.Play($"hold {Hud}PrimaryButton", "wait 0.6", $"release {Hud}PrimaryButton", "show", "wait 2");
            Assert.Equal(1, (int)player.KillCount);
            Assert.Contains("NotificationStaticText: You killed", game.Screen);
            Assert.Contains($"NotificationDynamicText: {name}", game.Screen);
            Assert.Contains("Canvas/GameScreen/killCount: 1", game.Screen);
            // PlayerCount is read before the kill, so the kill must lower it by exactly one.
            Assert.Equal(alive - 1, (int)game.Static("GameManager", "Instance").PlayerCount);
            Assert.False((bool)bot.gameObject.activeSelf);
        }

        [Fact]
        public void PickUpsAreCollectedReplacedSwitchedAndDropped()
        {
            var game = Match();
            var player = game.Player;
            Onto(game, GroundWeapon(game, "MiniGun"));
            Assert.Equal("Range", player.Mode.ToString());
            // With ammo set to 10, one ammo box must raise it to 40, so a box adds 30.
            player.rangeWeapon.Weapon.Data.ammo = 10;
            var ammoBox = Tagged(game, "AmmoBox").First();
            Onto(game, ammoBox);
            Assert.Equal(40, (int)player.rangeWeapon.Weapon.Data.ammo);
            // A collected box is moved past x = -100, which also drops it out of the Tagged
            // filter.
            Assert.True((float)ammoBox.transform.position.x < -100f);

            player.AddHealth(-50);
            Onto(game, Tagged(game, "HealthBox").First());
            // Health starts at 100 and -50 leaves 50, so the health box must add exactly
            // Values.CollectHealthAmount.
            Assert.Equal(50 + (int)game.Static("Values", "Instance").CollectHealthAmount, (int)player.Health);

            Onto(game, Tagged(game, "PowerUpBox").First());
            Assert.Equal("1", (string)player.powerUpText.text);

            // A second range weapon goes to Inventory while MiniGun stays in hand; tapping the
            // secondary button swaps the two.
            Onto(game, GroundWeapon(game, "ShotGun"));
            Assert.Equal("ShotGun", (string)player.Inventory.name);
            Assert.Equal("MiniGun", (string)player.rangeWeapon.Weapon.Data.name);
            game.Play($"tap {Hud}SecondaryButton", "wait 0.1");
            Assert.Equal("ShotGun", (string)player.rangeWeapon.Weapon.Data.name);
            Assert.Equal("MiniGun", (string)player.Inventory.name);

            // Emptying the held ShotGun makes the stored MiniGun come back into the hand within
            // one second, leaving Inventory empty.
            player.rangeWeapon.Weapon.Data.ammo = 0;
            game.Play("wait 1");
            Assert.Equal("MiniGun", (string)player.rangeWeapon.Weapon.Data.name);
            Assert.Null(player.Inventory);

            Onto(game, GroundWeapon(game, "Triple"));
            Assert.Equal("Triple", (string)player.Inventory.name);
            // Notes the output length here, so the drop notification is searched for only in text
            // written afterwards.
            int shown = game.Output.ToString().Length;
            // A 2.2 s hold on the secondary button drops the stored weapon; the three shows, a
            // second apart, give the notification several chances to be captured.
            game.Play($"hold {Hud}SecondaryButton", "wait 2.2", $"release {Hud}SecondaryButton", "show", "wait 1", "show", "wait 1", "show");
            Assert.Null(player.Inventory);
            Assert.Contains("NotificationStaticText: Weapon dropped", game.Output.ToString().Substring(shown));
        }

        [Fact]
        public void BotsMoveCollectFightHideAndGoBackToThePool()
        {
            var game = Match();
            var bots = game.All("AICharacter");
            var start = bots.Select(b => b.position).ToArray();
            bool hid = false;
            // Thirty one-second steps; hid becomes true if any bot is hiding at any checked
            // moment, even briefly.
            for (int i = 0; i < 30; i++)
            {
                game.Play("wait 1");
                hid |= bots.Any(b => (bool)b.Hiding);
            }
            Assert.True(hid);
            // Distances are paired with start by index, so the bot list must keep its order; at
            // least one bot must have moved more than 10 units.
            Assert.True(bots.Select((b, i) => Distance(b.position, start[i])).Max() > 10f);
            Assert.True(bots.Count(b => b.rangeWeapon.Weapon != null) >= 2);
            Assert.True(bots.Sum(b => (int)b.KillCount) >= 1);
            // Bots that are not alive and whose die process flag is not set are counted as dead;
            // each must be inactive, and the field count must drop by their number from 9.
            var dead = bots.Where(b => !(bool)b.IsAlive && !(bool)b.isDieProcessBegun).ToArray();
            Assert.NotEmpty(dead);
            Assert.All(dead, b => Assert.False((bool)b.gameObject.activeSelf));
            Assert.Equal(9 - dead.Length, (int)game.Static("AIManager", "Instance").aiCountOnField);
        }

        [Fact]
        public void AMinigunerWithNoMiniGunAroundFiresTheGunItHolds()
        {
            var game = Match();
            var player = game.Player;
            var bot = NearestBot(game);
            // (-900,-900) is well outside the |x| < 60 filters, so the parked MiniGuns and ammo
            // boxes are neither found by the helpers nor near the bot.
            var far = Activator.CreateInstance(game.Type("UnityEngine.Vector3"), -900f, -900f, 0f);
            foreach (var other in game.All("AICharacter").Where(b => b != bot)) other.position = game.Vector(-500f, -500f);
            foreach (var miniGun in game.All("IdleRangeWeapon").Where(w => w.Data.name == "MiniGun")) miniGun.transform.position = (dynamic)far;
            foreach (var box in Tagged(game, "AmmoBox")) box.transform.position = (dynamic)far;
            ((Type)bot.GetType()).GetProperty("AIType").SetValue(bot, Enum.Parse(game.Type("AIType"), "Miniguner"));
            var gun = GroundWeapon(game, "ShotGun");
            // The bot is given the ground ShotGun's Data; ammo is then read back through gun.Data,
            // the same reference passed to SetWeapon.
            bot.rangeWeapon.SetWeapon(gun.Data);
            gun.Data.ammo = 2;
            Beside(game, bot, 6f, 0f);
            // Puts the ShotGun's ground copy 4 units above the bot, so a shotgun lies nearby but
            // no MiniGun does.
            gun.transform.position = (dynamic)Activator.CreateInstance(game.Type("UnityEngine.Vector3"), (float)bot.position.x, (float)bot.position.y + 4f, 0f);
            game.Play("wait 2");
            Assert.True((int)gun.Data.ammo < 2);
        }

        [Fact]
        public void BorderShrinksAndHurtsOutside()
        {
            var game = Match();
            game.Play("wait 2", "show");
            var manager = game.Static("GameManager", "Instance");
            float area = manager.CurrentAreaSize;
            // The map spans 100 units (±50); after 2 s the play area must already be smaller.
            Assert.True(area < 100f);
            // The minimap maps 100 map units to 150 (see the pointer test), so a shrunk area shows
            // as less than 150.
            Assert.True((float)game.Static("GameScreen", "Instance").areaIndicator.sizeDelta.x < 150f);
            var player = game.Player;
            // For example, an area of 90 gives x = 48, 3 units beyond the edge at 45.
            player.position = game.Vector(area / 2f + 3f, 0f);
            Assert.False((bool)manager.IsPositionInsideOfArea(player.rigidbody.position));
            // The short wait lets the first tick fall before the baseline is read, so exactly two
            // OutsideDamage ticks are expected in the next two seconds.
            game.Play("wait 0.05");
            int health = player.Health;
            game.Play("wait 2");
            Assert.Equal(health - 2 * (int)game.Static("Values", "Instance").OutsideDamage, (int)player.Health);
        }

        [Fact]
        public void DeathEndsTheMatchWithSavedScoresAndTheNextStartIsTheMenu()
        {
            var run = new Run();
            // Run.FirstMatch is followed by 60 s with the stick held right, then show, and the
            // result screen must show a defeat rank.
            run.PlayOffline(Run.FirstMatch.Concat(new[] { "stick 1 0", "wait 60", "show" }).ToArray());
            Assert.Contains("Canvas/ResultScreen/DefeatRank: #", run.Screen);
            // The rank saved as LastRank must be 2 to 10 and must match the rank shown, and the
            // survive time shown must match LastSurviveTime.
            int rank = run.Int("LastRank");
            Assert.InRange(rank, 2, 10);
            Assert.Contains($"DefeatRank: #{rank}", run.Screen);
            Assert.Contains($"DefeatSurviveTime: {run.Float("LastSurviveTime")}", run.Screen);
            Assert.True(run.Float("TotalPlayTime") > 0f);
            // After one match, the total kill count must equal that match's kills.
            Assert.Equal(run.Int("LastKill"), run.Int("TotalKillCount"));

            // A second offline launch of the same Run reads the saved values and must open the
            // menu.
            run.PlayOffline("wait 1", "show");
            Assert.Contains("[button] Canvas/MenuScreen/playButton", run.Screen);
        }

        [Fact]
        public void LastOneAliveWinsAStarAndTheVictoryIsSaved()
        {
            var game = Match();
            var player = game.Player;
            // 1000 damage credited to the player kills each of the 9 bots, giving the nine kills,
            // rank 1, one victory and one star checked below.
            foreach (var bot in game.All("AICharacter").Where(b => (bool)b.IsAlive)) bot.GetHit(1000, player);
            game.Play("wait 3", "show");
            Assert.True((bool)game.Static("GameManager", "Instance").Confetti.activeSelf);
            Assert.Contains("[button] Canvas/ResultScreen/Close", game.Screen);
            Assert.Contains("VictoryLastKill: 9", game.Screen);
            Assert.Equal(1, (int)game.Static("ScoreManager", "LastRank"));
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalVictories"));
            Assert.Equal(9, (int)game.Static("ScoreManager", "TotalKillCount"));
            Assert.Equal(1, (int)game.Static("DalraVo.Currency.CurrencyManager", "Instance").StarCurrency.TotalAmount);
        }

        [Fact]
        public void HudShowsDamageTheMinimapPointerAndToasts()
        {
            var game = Match();
            var player = game.Player;
            var screen = game.Static("GameScreen", "Instance");
            game.Play("stick 1 1", "wait 0.5", "stick 0 0");
            var pointer = screen.CharacterPointer.anchoredPosition;
            // The pointer is the position scaled by 150/100; for example x = 10 gives 15, compared
            // to 3 decimal places.
            Assert.Equal((float)player.position.x / 100f * 150f, (float)pointer.x, 3);
            Assert.Equal((float)player.position.y / 100f * 150f, (float)pointer.y, 3);

            var bot = NearestBot(game);
            Beside(game, bot, 1.5f, 0f);
            var damage = game.Static("DamageScreen", "Instance").DamagedImage;
            // Waits up to 3 s in 0.1 s steps for the bot to hit the player.
            for (int i = 0; i < 30 && (int)player.Health == 100; i++) game.Play("wait 0.1");
            Assert.True((int)player.Health < 100);
            Assert.True((float)damage.color.a > 0.3f);
            Beside(game, bot, 1.5f, 0f);
            game.Play("wait 0.05");
            // Moved beside the player again, the bot is the target; once it hides, GetTarget
            // returns null.
            Assert.Same((object)bot, (object)player.GetTarget());
            bot.Hiding = true;
            game.Play("wait 0.05");
            Assert.Null(player.GetTarget());
            // With every bot parked far off, no new hits arrive, and within 3 s the overlay's
            // alpha falls below 0.3.
            foreach (var other in game.All("AICharacter")) other.position = game.Vector(-2000f, -2000f);
            game.Play("wait 3");
            Assert.True((float)damage.color.a < 0.3f);

            Onto(game, GroundWeapon(game, "Laser"));
            game.Play("show");
            Assert.Contains("NotificationStaticText: Weapon collected", game.Screen);
            Assert.Contains("NotificationDynamicText: Laser", game.Screen);
            game.Play("wait 3", "show");
            // 3 s after the Laser pick-up, nothing under the notification system appears in the
            // latest show block.
            Assert.DoesNotContain("Canvas/NotificationSystem", game.Screen);
        }
    }
}
