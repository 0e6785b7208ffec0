/*
 * Starts in-process matches with event play switched on in the saved prefs and a chosen current
 * event. It then reaches into live game objects through dynamic and reflection to move them, set
 * health and land hits, and checks ScoreManager counters, star currency, achievements and the
 * printed screen. Every test first calls EventMatch. Strike and Collect place objects next to the
 * player and let simulated time pass, so that the game's own attack and pickup handling does the
 * work. Easter, Halloween and Winter each get tests, plus one with the event not running, where
 * the map stays Classic.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 11: the current event's map, creatures and counters, from the Menu with event play on.</summary>
    public class EventTests
    {
        const string Attack = "Canvas/GameScreen/ControllerContainer/PrimaryButton";

        /// <summary>
        /// The prefs file is written before InProcess starts, so the launch reads TotalPlayTime 30,
        /// which makes it open on the Menu whose Play button is tapped next, and isEventPlayActive
        /// 1.
        /// </summary>
        static InProcess EventMatch(string currentEvent, bool running = true)
        {
            var run = new Run();
            Directory.CreateDirectory(run.Data);
            File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), "{ \"TotalPlayTime\": 30.0, \"isEventPlayActive\": 1 }");
            var game = new InProcess(run, online: false, currentEvent: currentEvent, running: running);
            game.Play("wait 1", "tap Canvas/MenuScreen/playButton");
            game.Until("Game");
            game.Play("wait 1");
            return game;
        }

        /// <summary>
        /// Only x and y count; z is ignored. For example, (3, 4) against (0, 0) gives 5.
        /// </summary>
        static float Distance(dynamic a, dynamic b) => (float)Math.Sqrt(((float)a.x - (float)b.x) * ((float)a.x - (float)b.x) + ((float)a.y - (float)b.y) * ((float)a.y - (float)b.y));

        /// <summary>
        /// Only objects whose |x| is under 60 are kept, so an object at x = -500 is not returned.
        /// </summary>
        static dynamic[] Tagged(InProcess game, string tag) =>
            ((Array)game.Type("UnityEngine.GameObject").GetMethod("FindGameObjectsWithTag").Invoke(null, new object[] { tag }))
                .Cast<dynamic>().Where(g => Math.Abs((float)g.transform.position.x) < 60f).ToArray();

        /// <summary>Brings a creature next to the player, with the given health left, and attacks it until it is hit.</summary>
        static void Strike(InProcess game, dynamic creature, int healthLeft)
        {
            // AddHealth is given the difference, so health lands on healthLeft whatever it was:
            // from 80 with healthLeft 5 it adds -75.
            creature.AddHealth(healthLeft - (int)creature.Health);
            // There are at most five swings, and the loop stops at the first one that changes
            // Health. With 5 left a hit kills (the bunny test asserts it), while the candy bag is
            // set to 5000 so that it survives.
            for (int swing = 0; swing < 5 && (int)creature.Health == healthLeft; swing++)
            {
                // Before every swing the creature is put back 1.5 units right of the player, since
                // it can move during the 0.6 seconds of each swing.
                creature.position = game.Vector((float)game.Player.position.x + 1.5f, (float)game.Player.position.y);
                game.Play($"hold {Attack}", "wait 0.3", $"release {Attack}", "wait 0.3");
            }
        }

        static void Collect(InProcess game, dynamic item)
        {
            // Moving the player onto the item and letting 0.1 seconds pass is how pickup is
            // triggered here.
            game.Player.position = game.Vector((float)item.transform.position.x, (float)item.transform.position.y);
            game.Play("wait 0.1");
        }

        [Fact]
        public void EasterBunniesRunEggsAreCollectedAndAKilledBunnyLeavesAGoldenEgg()
        {
            var game = EventMatch("EasterEvent");
            Assert.True((bool)game.Static("GameManager", "Instance").EventPlay);
            var bunnies = game.All("Bunny").Where(b => (bool)b.IsAlive).ToArray();
            Assert.Equal((int)game.Static("Values", "Instance").BunnyCount, bunnies.Length);
            Assert.Empty(Tagged(game, "GoldenEgg"));
            Assert.NotEmpty(Tagged(game, "Egg"));

            // The nearest bunny is set 4 units right of the player. After one second it must be
            // farther away, that is, it runs from the player.
            var bunny = bunnies.OrderBy(b => Distance(b.position, game.Player.position)).First();
            bunny.position = game.Vector((float)game.Player.position.x + 4f, (float)game.Player.position.y);
            float near = Distance(bunny.position, game.Player.position);
            game.Play("wait 1");
            Assert.True(Distance(bunny.position, game.Player.position) > near);

            Strike(game, bunny, 5);
            Assert.False((bool)bunny.IsAlive);
            var golden = Tagged(game, "GoldenEgg").SingleOrDefault();
            if (golden != null) // else it fell under the player, who took it
            {
                // The golden egg has to appear within 4 units of the player, around where the
                // bunny was struck.
                Assert.True(Distance(golden.transform.position, game.Player.position) < 4f);
                Collect(game, golden);
            }
            // One ordinary egg is collected too, so that both the egg and golden egg counters read
            // 1.
            Collect(game, Tagged(game, "Egg").First());
            game.Play("show");
            Assert.Contains("goldenEggCount: 1", game.Screen);
            Assert.Contains("easterEggCount: 1", game.Screen);
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalCollectedGoldenEggCount"));
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalCollectedEggCount"));
        }

        [Fact]
        public void HalloweenZombiesChaseAndPayAStarAndCandyBagsSpillCandy()
        {
            var game = EventMatch("HalloweenEvent");
            // the zombie and the player alone in the middle: the zombie goes for the player
            var zombie = game.All("ZombieCharacter").First(z => (bool)z.IsAlive);
            foreach (var other in game.All("Character")) other.position = game.Vector(-500f, -500f);
            game.Player.position = game.Vector(0f, 0f);
            zombie.position = game.Vector(8f, 0f);
            game.Play("wait 1");
            // The zombie starts 8 units away, with every other character parked at (-500, -500),
            // and must get within 4 units in one second.
            Assert.True(Distance(zombie.position, game.Player.position) < 4f);

            // This is the star total before the kill; killing the zombie must add exactly one.
            int stars = game.Static("DalraVo.Currency.CurrencyManager", "Instance").StarCurrency.TotalAmount;
            Strike(game, zombie, 5);
            game.Play("show");
            Assert.Contains("Canvas/NotificationScreen/titleText: You killed Zombie", game.Screen);
            Assert.Equal(stars + 1, (int)game.Static("DalraVo.Currency.CurrencyManager", "Instance").StarCurrency.TotalAmount);
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalZombieKillCount"));

            var bag = game.All("CandyBag").First(b => (bool)b.IsAlive);
            // Health 5000 keeps the bag alive through the hit, and the candies tagged right after
            // are the ones that hit spilled.
            Strike(game, bag, 5000);
            var candies = Tagged(game, "HalloweenCandy");
            Assert.NotEmpty(candies);
            game.Play("wait 1");
            foreach (var candy in candies) Collect(game, candy);
            game.Play("show");
            int collected = game.Static("ScoreManager", "TotalCollectedHalloweenCandyCount");
            // Only a lower bound is checked, since the counter can exceed the number of candies
            // listed before the wait.
            Assert.True(collected >= candies.Length);
            Assert.Contains($"halloweenCandy: {collected}", game.Screen);

            // the collected candies are spilled again with the rest of the pool and fly off the bag as well
            game.Player.position = game.Vector(-30f, -30f);
            // Player and bag are put 60 units apart on each axis, and 80 hits of 10 are landed.
            // After a second, no candy may still lie within 1 unit of the bag's spot.
            var at = bag.position = game.Vector(30f, 30f);
            for (int i = 0; i < 80; i++) bag.GetHit(10, game.Player);
            game.Play("wait 1");
            Assert.DoesNotContain(Tagged(game, "HalloweenCandy"), c => Distance(c.transform.position, at) < 1f);
        }

        [Fact]
        public void WinterYetisAppearAndAWinCountsOnSnow()
        {
            var game = EventMatch("WinterEvent");
            // The number of live yetis is checked against Values.Instance.CandyBagCount, not
            // against a yeti count.
            Assert.Equal((int)game.Static("Values", "Instance").CandyBagCount, game.All("YetiCharacter").Count(y => (bool)y.IsAlive));
            // 1000 damage from the player to each live bot leaves the player as the last one
            // alive. After 3 seconds the win must count both as a victory and as a victory on
            // snow.
            foreach (var bot in game.All("AICharacter").Where(b => (bool)b.IsAlive)) bot.GetHit(1000, game.Player);
            game.Play("wait 3");
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalVictoriesOnSnow"));
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalVictories"));
        }

        [Fact]
        public void AYetiHitByACharacterFollowsItAndThrowsItsSnowBallAtItsTarget()
        {
            var game = EventMatch("WinterEvent");
            var player = game.Player;
            dynamic[] yetis = game.All("YetiCharacter").Where(y => (bool)y.IsAlive).ToArray();
            var bot = game.All("AICharacter").First(b => (bool)b.IsAlive);
            // Yeti 0, 2 units from the player and hit by the player, takes the player as
            // PetMaster. The bot is then held 3 right and 1 up from the player for up to 20 steps
            // of 0.1 seconds, until the yeti's snowball kills it.
            yetis[0].position = game.Vector((float)player.position.x + 2f, (float)player.position.y);
            yetis[0].GetHit(10, player);
            for (int i = 0; i < 20 && (bool)bot.IsAlive; i++)
            {
                bot.position = game.Vector((float)player.position.x + 3f, (float)player.position.y + 1f);
                game.Play("wait 0.1");
            }
            Assert.Same(player, yetis[0].PetMaster);
            Assert.False((bool)bot.IsAlive);
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalYetiCatch"));
            dynamic[] achievements = ((Array)game.Static("DalraVo.Achievement.AchievementSystem", "Instance").GetAchievementDataForUI()).Cast<dynamic>().ToArray();
            Assert.Equal("Unlocked", achievements.First(a => (string)a.Id == "Yeti1").GetAchievementStatus().ToString());

            // Yeti 1 is hit by a bot first and by the player second, and stays the bot's.
            // TotalYetiCatch staying at 1 shows that this catch does not add to the player's
            // count.
            var other = game.All("AICharacter").First(b => (bool)b.IsAlive);
            yetis[1].GetHit(10, other);
            yetis[1].GetHit(10, player);
            Assert.Same(other, yetis[1].PetMaster);
            Assert.Equal(1, (int)game.Static("ScoreManager", "TotalYetiCatch"));
        }

        [Fact]
        public void OutsideEveryEventsDatesTheMapIsClassic()
        {
            // With running false the Halloween event is not current, so the map falls back to
            // Classic: event play is off, no zombie is alive and nine bots are.
            var game = EventMatch("HalloweenEvent", running: false);
            Assert.Equal("Classic", (string)game.Static("ClownEvents", "Instance").CurrentEvent.EventName);
            Assert.False((bool)game.Static("GameManager", "Instance").EventPlay);
            Assert.DoesNotContain(game.All("ZombieCharacter"), z => (bool)z.IsAlive);
            Assert.Equal(9, game.All("AICharacter").Count(b => (bool)b.IsAlive));
        }
    }
}
