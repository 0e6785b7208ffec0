using UnityEngine;

// The tuning numbers of the game. Distances are in world units (the map is MapSize units wide, centred on 0),
// times in seconds, protections in percent. Awakes before the managers and pools that read it in their Awake.
[ScriptOrder(-900)]
public class Values : MonoBehaviour
{
    private static Values instance;

    public static Values Instance
    {
        get { return instance; }
    }

    [Header("Match")]
    public int AiCount = 9;
    public string PlayerName = "You";
    public string[] names = { "Blaze", "Nova", "Rex", "Luna", "Viper", "Ace", "Storm", "Pixel", "Raven", "Milo", "Ziggy", "Kiwi" };
    public int StartStrongerPowerUpCount = 3;

    [Header("Map")]
    public float MapSize = 100f;
    public float GridSize = 100f;

    [Header("Closing border")]
    public float MinShrinkSize = 5f;
    public float ShrinkDuration = 120f;
    public float ShrinkTime = 20f;
    public float ShrinkWaitTime = 10f;
    public int OutsideDamage = 5;

    [Header("Pools and map objects")]
    public int BulletCount = 200;
    public int LaserBeamCount = 50;
    // Ground weapons of each type; the same numbers size the pools of held weapons, so all of them can be held at once.
    public int LaserCount = 5;
    public int FlameCount = 5;
    public int MiniGunCount = 6;
    public int ShotGunCount = 6;
    public int TripleCount = 6;
    // Stays 0: nothing reports ground melee weapons to a character.
    public int MeleeWeaponCount = 0;
    public int HealthBoxCount = 10;
    public int AmmoBoxCount = 10;
    public int PowerupBoxCount = 25;
    public int BunnyCount = 6;
    public int ZombieCount = 8;
    public int CandyBagCount = 4;
    public int ChickenCount = 6;

    [Header("Health")]
    public int CharacterHealth = 100;
    public int MaxCharacterHealth = 100;
    public int ZombieHealth = 100;
    public int MaxZombieHealth = 100;
    public int ChickenHealth = 30;
    public int MaxChickenHealth = 30;
    public int CollectHealthAmount = 30;
    public int HealthRegenAmount = 2;
    public float HealthRegenRate = 1f;

    [Header("Movement")]
    public float CharacterMass = 10f;
    public float CharacterSpeed = 8f;
    public float ChickenSpeedMultiplier = 0.9f;
    public float SpeedBoostDuration = 3f;
    public float SpeedBoostMultiplier = 1.5f;
    public float ReachMaximumBoostTime = 0.5f;
    public float SpeedUpAmount = 1.1f;
    public float HitSlowDownDuration = 0.3f;
    public float HitSlowDownMultiplier = 0.7f;
    public float PushBackForce = 3f;

    [Header("Power-ups")]
    public float ShieldProtectionPergentage = 20f;
    public float MaskProtectionPergentage = 30f;

    [Header("View")]
    public float InitialCameraSize = 15f;
    public float CharacterDetectionRange = 30f;
    public float CanvasScale = 1f;
    public RectTransform uiCanvasRect;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
