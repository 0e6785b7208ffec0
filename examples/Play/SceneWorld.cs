/*
 * Builds the match scene in code: BuildManagers creates the data singletons and links loaded
 * assets to their art, and BuildWorld creates the camera, the GameManager and, through BuildMap,
 * BuildPools and BuildEventManagers, every template the map generator, pools and creature managers
 * receive. A few builders (Pickup, MapObject, Projectile, Gun, Character) give each template its
 * tag, layer, sprite and colliders in the same pattern. Art is looked up by names composed from
 * asset fields, so an asset's name and the name of its art must agree. Four of the built objects
 * are kept in static fields of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Play
{
    public static partial class Scene
    {
        /// <summary>
        /// Assigned near the end of BuildWorld; null until BuildWorld has run.
        /// </summary>
        static PlayerCharacter player;
        /// <summary>
        /// Assigned first in BuildManagers, from the Values component on its own object.
        /// </summary>
        static Values values;
        /// <summary>
        /// The same runtime SkinStore instance that SkinStoreManager receives, reachable here
        /// without going through the manager.
        /// </summary>
        static SkinStore skinStore;
        static SkinCollection skinCollection;

        /// <summary>The game's singletons that hold data: values, events, currency, ranks, achievements, skins.</summary>
        static void BuildManagers()
        {
            values = Obj("Values", null).Add<Values>();
            Obj("UI", null).Add<UI>();

            // A fresh EventData merges the Events lists of every EventData asset under Events into
            // one list, so ClownEvents gets a single config however many assets exist.
            var events = ScriptableObject.CreateInstance<EventData>();
            events.Events = Resources.LoadAll<EventData>("Events").SelectMany(e => e.Events).ToList();
            // Each event's flyer art is found by its EventName followed by "Flyer".
            foreach (var e in events.Events) e.eventFlyer = Art(e.EventName + "Flyer");
            Obj("ClownEvents", null).Add<ClownEvents>().EventDataConfig = events;

            Obj("CurrencyManager", null).Add<CurrencyManager>();

            var ranking = Resources.Load<RankingData>("RankingData");
            // The zero rank gets the Unranked art; below it, every sub-rank of every rank looks up
            // its badge by its own subRankName.
            ranking.ZeroRank.rankBadge = Art("Unranked");
            foreach (var rank in ranking.Ranking)
                for (int i = 0; i < rank.subRanks.Length; i++) rank.subRanks[i].rankBadge = Art(rank.subRanks[i].subRankName);
            Obj("RankingManager", null).Add<RankingManager>().LevellingData = ranking;

            var achievements = ScriptableObject.CreateInstance<AchievementDataStore>();
            achievements.Achievements = Resources.LoadAll<AchievementData>("Achievements").ToList();
            // One visual per AchievementType member, with art named exactly like the member, so a
            // new member looks up art under its own name.
            achievements.AchievementVisuals = Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>()
                .Select(t => new AchievementDataStore.AchievementTypeVisual { type = t, visual = Art(t.ToString()) }).ToArray();
            Obj("AchievementSystem", null).Add<AchievementSystem>().AchievementDataStore = achievements;

            // The new store goes both into the static skinStore field and to SkinStoreManager.
            var store = skinStore = ScriptableObject.CreateInstance<SkinStore>();
            store.skins = Resources.LoadAll<SkinSettings>("Skins").ToList();
            foreach (var skin in store.skins)
            {
                FillSkin(skin.skinSprites, skin.name);
                // A null multipleSkinSprites counts as no variants. A variant's art name appends
                // its index to the skin name: skin Cat with a variant whose index is 1 gives
                // Cat1.skin and Cat1.hands.
                foreach (var variant in skin.multipleSkinSprites ?? new SkinSprites[0]) FillSkin(variant, skin.name + variant.index);
            }
            Obj("SkinStoreManager", null).Add<SkinStoreManager>().Set("skinStore", store);
            skinCollection = Obj("SkinCollection", null).Add<SkinCollection>();
        }

        /// <summary>
        /// Serves both the base skin and each variant, so both follow the same .skin and .hands
        /// naming.
        /// </summary>
        static void FillSkin(SkinSprites sprites, string name)
        {
            sprites.skin = Art(name + ".skin");
            sprites.hands = Art(name + ".hands");
        }

        /// <summary>The match: cameras, GameManager with its weapons, the map, the border, the pools and the characters.</summary>
        static void BuildWorld()
        {
            // The camera sits at z = -10, behind sprites at z = 0, so they fall in its view.
            var cameraObject = Obj("MainCamera", null, typeof(Camera));
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 0, -10);
            cameraObject.Add<FollowingCamera>();
            cameraObject.Add<PatrollingCamera>();
            cameraObject.Add<CameraShake>();

            // The weapon lists are already filled on the GameManager; each weapon's art is looked
            // up by the name of its type value.
            var gm = Obj("GameManager", null).Add<GameManager>().Data("GameManager");
            foreach (var w in gm.MeleeWeapons) FillSprites(w, w.type.ToString());
            foreach (var w in gm.RangeWeapons) FillSprites(w, w.type.ToString());
            gm.MapSprite = Draw(Obj("Map", null), "Map");
            // EventColorChanger goes on the map sprite's object with a pale blue EventUiColor.
            gm.MapSprite.gameObject.Add<EventColorChanger>().EventUiColor = new Color(0.85f, 0.93f, 1f);
            gm.Confetti = Obj("Confetti", null);
            // Confetti starts switched off.
            gm.Confetti.SetActive(false);
            var area = Obj("ClosingArea", null, typeof(MeshFilter), typeof(MeshRenderer)).Add<ClosingArea>();
            area.sortingLayerName = "Border";
            gm.closingArea = area;
            // For now the shake targets the camera's own transform; the end of this method points
            // it at the player's body once the player exists.
            cameraObject.GetComponent<CameraShake>().Target = cameraObject.transform;

            BuildMap();
            BuildPools();
            BuildEventManagers();

            // The bot is built as an inactive prefab for AIManager; its Perception sits on the
            // body that holds the rigidbody and points back at the bot.
            var ai = Character<AICharacter>("Bot");
            ai.perception = ai.rigidbody.gameObject.Add<Perception>();
            ai.perception.owner = ai;
            Obj("AIManager", null).Add<AIManager>().prefab = ai;

            // The player is built with prefab false, as a plain scene object, so Character does
            // not deactivate it; it is switched off here instead.
            player = Character<PlayerCharacter>("Player", false);
            player.gameObject.SetActive(false);
            var detector = player.rigidbody.gameObject.Add<CharacterDetector>().Set("owner", player);
            // The pointer is a child of the player's body, so it moves with the body.
            detector.Pointer = Obj("Pointer", player.rigidbody.transform).transform;
            detector.PointerSprite = Draw(detector.Pointer.gameObject, "Pointer");
            gm.playerCharacter = player;
            // Replaces the earlier camera target with the player's body.
            cameraObject.GetComponent<CameraShake>().Target = player.rigidbody.transform;
        }

        static void BuildMap()
        {
            // Ground and the three containers are children of the generator object.
            var map = Obj("MapGenerator", null).Add<MapGenerator>();
            map.mapGround = Draw(Obj("Ground", map.transform), "Ground");
            map.RangeWeaponContainer = Obj("RangeWeapons", map.transform).transform;
            map.MeleeWeaponContainer = Obj("MeleeWeapons", map.transform).transform;
            map.BoxContainer = Obj("Boxes", map.transform).transform;
            // Ammo and health boxes share the Box layer and differ only in tag and art.
            map.ammoBoxPrefab = Pickup("AmmoBox", GameManager.AmmoBoxTag, GameLayers.Box.Value).transform;
            map.healthBoxPrefab = Pickup("HealthBox", GameManager.HealthBoxTag, GameLayers.Box.Value).transform;
            // Idle weapons lie on the Weapon layer, not the Box layer.
            var idle = Pickup("IdleRangeWeapon", GameManager.IdleRangeWeaponTag, GameLayers.Weapon.Value);
            map.idleRangeWeaponPrefab = idle.Add<IdleRangeWeapon>();
            var idleMelee = Pickup("IdleMeleeWeapon", GameManager.IdleMeleeWeaponTag, GameLayers.Weapon.Value);
            map.idleMeleeWeaponPrefab = idleMelee.Add<IdleMeleeWeapon>();

            // Each template is built once and shared by every map; the keys are what the map
            // data's names resolve to.
            var objects = new Dictionary<string, Transform>
            {
                ["Trees"] = MapObject("Tree", GameManager.TreeTag, GameLayers.Tree.Value, 3f),
                ["SmallTrees"] = SmallTree(),
                ["Walls"] = Wall(),
                ["Eggs"] = Pickup("Egg", GameManager.EggTag, GameLayers.Box.Value).transform,
                ["GoldenEggs"] = Pickup("GoldenEgg", GameManager.GoldenEggTag, GameLayers.Box.Value).transform,
                ["Pumpkins"] = MapObject("Pumpkin", GameManager.TreeTag, GameLayers.Tree.Value, 2f),
                ["SnowTrees"] = MapObject("SnowTree", GameManager.TreeTag, GameLayers.Tree.Value, 3f),
            };
            foreach (var data in Resources.LoadAll<MapData>("Maps"))
            {
                // Each map's background art is its MapType followed by "Ground".
                data.Set("mapBackground", Art(data.MapType + "Ground"));
                foreach (var group in data.MapObjects)
                    foreach (var prefab in group.PrefabData)
                    {
                        // An entry with no object takes its key from the group's ObjectName,
                        // otherwise from its object's name; either must be a key above, or the
                        // indexer throws KeyNotFoundException. Example: a group named Walls whose
                        // entries are empty resolves every entry to the Wall template.
                        prefab.MapObject = objects[prefab.MapObject == null ? group.ObjectName : prefab.MapObject.name];
                        // Replaces whatever visuals the loaded entry held with an empty array.
                        prefab.MultipleVisuals = new Sprite[0];
                    }
                map.MapData.Add(data);
            }
        }

        /// <summary>Something characters walk onto: a trigger on its layer, tagged as the scripts test it.</summary>
        static GameObject Pickup(string name, string tag, int layer)
        {
            var go = Prefab(name);
            go.tag = tag;
            go.layer = layer;
            Draw(go, name);
            Circle(go, 1f, true);
            return go;
        }

        /// <summary>
        /// Like Pickup but returns the transform and takes the trigger radius: 3 for trees and snow
        /// trees, 2 for pumpkins and small trees.
        /// </summary>
        static Transform MapObject(string name, string tag, int layer, float radius)
        {
            var go = Prefab(name);
            go.tag = tag;
            go.layer = layer;
            Draw(go, name);
            Circle(go, radius, true);
            return go.transform;
        }

        static Transform SmallTree()
        {
            var tree = MapObject("SmallTree", GameManager.SmallTreeTag, GameLayers.Tree.Value, 2f);
            var hide = Obj("Hide", tree);
            hide.tag = GameManager.HidingTag;
            hide.layer = GameLayers.Hiding.Value;
            // The hiding trigger (radius 1.5) is a separate child with its own tag and layer, so
            // contact with the hiding zone and with the tree itself can be told apart.
            Circle(hide, 1.5f, true);
            return tree;
        }

        static Transform Wall()
        {
            var go = Prefab("Wall");
            go.tag = GameManager.WallTag;
            go.layer = GameLayers.Wall.Value;
            Draw(go, "Wall");
            // Unlike the other map objects, the wall's 8 by 1.5 box is built with false where the
            // triggers pass true, like the characters' solid collider.
            Box(go, new Vector2(8f, 1.5f), false);
            return go.transform;
        }

        static void BuildPools()
        {
            // Each pool gets one template; projectiles and guns come from the generic builders
            // below.
            Obj("BulletPool", null).Add<BulletPool>().prefab = Projectile<Bullet>("Bullet");
            Obj("LaserBeamPool", null).Add<LaserBeamPool>().prefab = Projectile<LaserBeam>("LaserBeam");
            Obj("MiniGunPool", null).Add<MiniGunPool>().prefab = Gun<MiniGun>();
            Obj("ShotGunPool", null).Add<ShotGunPool>().prefab = Gun<ShotGun>();
            Obj("TriplePool", null).Add<TriplePool>().prefab = Gun<Triple>();
            Obj("LaserPool", null).Add<LaserPool>().prefab = Gun<Laser>();
            var flame = Gun<Flame>();
            // Only the flame gun gets a LineRenderer.
            flame.gameObject.Add<LineRenderer>();
            Obj("FlamePool", null).Add<FlamePool>().prefab = flame;

            var blood = Prefab("Blood");
            Draw(blood, "Blood");
            blood.Add<Blood>();
            Obj("BloodPool", null).Add<BloodPool>().Blood = blood;

            var icon = Prefab("DeathIcon");
            Draw(icon, "DeathIcon");
            // The death icon plays a one-second DeathIconAnim clip.
            icon.Animate(Controller("DeathIconAnim", Clip("DeathIconAnim", 1f)));
            Obj("DeathIconPool", null).Add<DeathIconPool>().DeathIcon = icon;

            var powerUp = Prefab("PowerUp");
            powerUp.tag = GameManager.PowerUpBoxTag;
            powerUp.layer = GameLayers.Box.Value;
            Circle(powerUp, 1f, true);
            // The Set calls are chained, and the result of the last one becomes the PowerUpPool
            // template.
            var collectible = powerUp.Add<PowerUpCollectible>()
                .Set("spriteRenderer", Draw(powerUp, "PowerUpBox"))
                .Set("rigidbody", Body(powerUp, RigidbodyType2D.Kinematic))
                .Set("iconSpriteRenderer", Draw(Obj("Icon", powerUp.transform), "PowerUpIcon"))
                .Set("boxVisual", Art("PowerUpBox"))
                .Set("powerUpBubbleDataStore", BubbleData())
                .Set("animator", powerUp.Animate(Controller("Box", Loop("Box", 1f), Loop("Spawn", 1f),
                    Clip("Splash", 0.5f, null, (0.45f, "OnSplashAnimEnd")))));
            Obj("PowerUpPool", null).Add<PowerUpPool>().prefab = collectible;
        }

        static PowerUpBubbleDataStore BubbleData()
        {
            var store = Resources.Load<PowerUpBubbleDataStore>("PowerUpBubbleDataStore");
            // Each bubble's visual is its powerUpType followed by "Bubble".
            foreach (var bubble in store.powerUpBubbles) bubble.visual = Art(bubble.powerUpType + "Bubble");
            return store;
        }

        /// <summary>A bullet or beam: a kinematic body with a small trigger, a sprite and a trail.</summary>
        static T Projectile<T>(string name) where T : MonoBehaviour
        {
            var go = Prefab(name);
            // Projectiles share ProjectileLayer, the layer the yeti's snow ball also uses.
            go.layer = ProjectileLayer;
            Draw(go, name);
            go.Add<TrailRenderer>();
            Body(go, RigidbodyType2D.Kinematic);
            // The trigger radius is 0.3, much smaller than the pickups' 1.
            Circle(go, 0.3f, true);
            return go.Add<T>();
        }

        /// <summary>A held range weapon: the pools hand them out and switch them on.</summary>
        static T Gun<T>() where T : RangeWeapon
        {
            // The prefab is named after the weapon class, so Gun<MiniGun>() builds "MiniGun".
            var go = Prefab(typeof(T).Name);
            go.SetActive(false);
            return go.Add<T>();
        }

        /// <summary>
        /// A character prefab: the root holds the script and the name/health texts; its Body (tagged Character) holds the
        /// rigidbody and solid collider, the hit box, the collectible detector, both weapon holders and the skin parts.
        /// </summary>
        static T Character<T>(string name, bool prefab = true) where T : Character
        {
            var root = prefab ? Prefab(name) : Obj(name, null);
            // Prefab templates start inactive; the player, built with prefab false, is deactivated
            // by its caller instead.
            if (prefab) root.SetActive(false);
            var c = root.Add<T>();
            var body = Obj("Body", root.transform);
            body.tag = "Character";
            body.layer = GameLayers.Character.Value;
            // Everything under Body inherits this half scale; the UI under the root does not.
            body.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            c.rigidbody = Body(body);
            // True for AICharacter and PlayerCharacter, subclasses included; zombies, bunnies and
            // the other event creatures get false unless they derive from one of these two.
            c.canBePetMaster = c is AICharacter || c is PlayerCharacter;
            c.collider = Circle(body, 1.2f, false);

            var hit = Obj("HitBox", body.transform);
            hit.layer = GameLayers.HitBox.Value;
            Circle(hit, 1.5f, true);
            // The cast makes Set receive the owner as Character, not as T.
            c.hitBox = hit.Add<HitBox>().Set("owner", (Character)c);

            var collect = Obj("CollectibleDetector", body.transform);
            collect.layer = GameLayers.Character.Value;
            Circle(collect, 2f, true);
            collect.Add<CollectibleDetector>().Set("owner", (Character)c);

            var range = Obj("RangeWeapon", body.transform).Add<RangeWeaponHolder>();
            range.owner = c;
            range.weaponSprite = Draw(Obj("Sprite", range.transform), "RangeWeapon");
            range.pointer = Obj("Pointer", range.transform).transform;
            // Each weapon holder gets a 1 by 1 trigger box on its own object.
            range.Set("weaponCollider", Box(range.gameObject, Vector2.one, true));
            c.rangeWeapon = range;

            var melee = Obj("MeleeWeapon", body.transform).Add<MeleeWeaponHolder>();
            melee.owner = c;
            melee.weaponSprite = Draw(Obj("Sprite", melee.transform), "MeleeWeapon");
            melee.Set("weaponCollider", Box(melee.gameObject, Vector2.one, true));
            // The attack clip is 0.4 long, with GiveDamage paired with 0.2, halfway through.
            melee.animator = melee.gameObject.Animate(Controller("Attack", Clip("Attack", 0.4f, null, (0.2f, "GiveDamage"))));
            c.meleeWeapon = melee;

            // Five parts, Part0 to Part4, all drawn with the same Part art.
            c.CharacterParts = Enumerable.Range(0, 5).Select(i => Draw(Obj("Part" + i, body.transform), "Part")).ToArray();
            c.RankBadge = Draw(Obj("RankBadge", body.transform), "RankBadge");
            c.CharacterAnimator = body.Animate(Controller("IdleState", Loop("IdleState", 1f), Clip("CharacterDieAnim", 0.5f)));

            // The UI hangs from the root rather than the body, so it is not halved by the body's
            // scale.
            var ui = Obj("UI", root.transform);
            c.uiContainer = ui.transform;
            c.healthBar = Draw(Obj("HealthBar", ui.transform), "HealthBar");
            c.nameText = Label("Name", ui.transform);
            c.healthAnimText = Label("HealthAnim", ui.transform);
            c.powerUpText = Label("PowerUps", ui.transform);

            // Only bots get a TargetPoint; bots and the player both get three pet locations.
            if (c is AICharacter ai)
            {
                ai.TargetPoint = Draw(Obj("TargetPoint", body.transform), "TargetPoint");
                ai.PetLocations = Pets(body.transform);
            }
            if (c is PlayerCharacter p) p.PetLocations = Pets(body.transform);
            return c;
        }

        /// <summary>The managers of the event creatures and what they drop; every match returns them, so they are always there.</summary>
        static void BuildEventManagers()
        {
            var zombie = Character<ZombieCharacter>("Zombie");
            // Each event creature's perception sits on its body and points back at it, like the
            // bot's.
            zombie.perception = zombie.rigidbody.gameObject.Add<ZombiePerception>().Set("owner", zombie);
            zombie.TargetPoint = Draw(Obj("TargetPoint", zombie.rigidbody.transform), "TargetPoint");
            Obj("ZombieManager", null).Add<ZombieManager>().prefab = zombie;

            var bunny = Character<Bunny>("Bunny");
            bunny.perception = bunny.rigidbody.gameObject.Add<BunnyPerception>().Set("owner", bunny);
            bunny.TargetPoint = Draw(Obj("TargetPoint", bunny.rigidbody.transform), "TargetPoint");
            // Replaces the IdleState controller that Character gave the bunny; the die clip stays.
            bunny.CharacterAnimator.runtimeAnimatorController = Controller("BunnyIdle", Loop("BunnyIdle", 1f), Clip("CharacterDieAnim", 0.5f));
            Obj("BunnyManager", null).Add<BunnyManager>().prefab = bunny;

            var bag = Character<CandyBag>("CandyBag");
            bag.perception = bag.rigidbody.gameObject.Add<CandyBagPerception>().Set("owner", bag);
            bag.TargetPoint = Draw(Obj("TargetPoint", bag.rigidbody.transform), "TargetPoint");
            bag.CharacterAnimator.runtimeAnimatorController = Controller("Idle", Loop("Idle", 1f), Clip("CharacterDieAnim", 0.5f));
            // The candy bag also gets a second animator, on its root, with only the idle loop.
            bag.gameObject.Animate(Controller("Idle", Loop("Idle", 1f)));
            Obj("CandyBagManager", null).Add<CandyBagManager>().prefab = bag;

            // Two candy pickups, Candy0 and Candy1, each tagged HalloweenCandyTag and carrying a
            // Candy component.
            var candies = new[] { "Candy0", "Candy1" }.Select(n =>
            {
                var candy = Pickup(n, GameManager.HalloweenCandyTag, GameLayers.Box.Value);
                candy.Add<Candy>();
                return candy;
            }).ToArray();
            Obj("CandyPool", null).Add<CandyPool>().Candies = candies;

            var yeti = Character<YetiCharacter>("Yeti");
            yeti.perception = yeti.rigidbody.gameObject.Add<YetiPerception>().Set("owner", yeti);
            yeti.TargetPoint = Draw(Obj("TargetPoint", yeti.rigidbody.transform), "TargetPoint");
            // The yeti's snow ball: its attack clip carries it from the yeti along its aim (the body's x axis) while it plays.
            var attack = Clip("yeti_attack", 1f);
            // The lookup depends on the child named SnowBall created below; if the name changes,
            // Find returns null and the next line throws. With clip length L, at t = L/2 the ball
            // sits 12.5 units along x, and it is shown only while t is below L.
            attack.curves = (body, t) =>
            {
                var thrown = body.Find("SnowBall");
                thrown.gameObject.SetActive(t < attack.length);
                thrown.localPosition = new Vector3(25f * t / attack.length, 0f, 0f);
            };
            // YetiAnimator and CharacterAnimator are the same animator, whose controller is then
            // replaced with one that adds the yeti clips.
            yeti.YetiAnimator = yeti.CharacterAnimator;
            yeti.YetiAnimator.runtimeAnimatorController = Controller("IdleState", Loop("IdleState", 1f), Loop("yeti_idle", 1f), Loop("yeti_walking", 1f),
                attack, Clip("yeti_taming", 1f), Clip("CharacterDieAnim", 0.5f));
            var ball = Obj("SnowBall", yeti.rigidbody.transform);
            ball.layer = ProjectileLayer;
            // The snow ball starts hidden; the attack curve switches it on.
            ball.SetActive(false);
            Circle(ball, 1f, true);
            ball.Add<SnowBall>().owner = yeti;
            Obj("YetiManager", null).Add<YetiManager>().prefab = yeti;
            // The signature template goes to YetiMapController.
            var signature = Prefab("YetiSignature");
            Draw(signature, "YetiSignature");
            Obj("YetiMapController", null).Add<YetiMapController>().YetiSignature = signature;

            var chicken = Character<Chicken>("Chicken");
            chicken.perception = chicken.rigidbody.gameObject.Add<ChickenPerception>().Set("owner", chicken);
            chicken.TargetPoint = Draw(Obj("TargetPoint", chicken.rigidbody.transform), "TargetPoint");
            Obj("ChickenManager", null).Add<ChickenManager>().prefab = chicken;
        }

        /// <summary>
        /// Three locations at local x = -3, 0 and 3, all at y = -3, below the body.
        /// </summary>
        static Transform[] Pets(Transform body) => Enumerable.Range(0, 3).Select(i =>
        {
            var t = Obj("PetLocation" + i, body).transform;
            t.localPosition = new Vector3(-3 + 3 * i, -3, 0);
            return t;
        }).ToArray();

        static TextMesh Label(string name, Transform parent)
        {
            // The MeshRenderer is asked for when the object is made, before TextMesh is added.
            var go = Obj(name, parent, typeof(MeshRenderer));
            return go.Add<TextMesh>();
        }
    }
}
