/// <summary>
/// The kinds of collectible; None is value 0, the default.
/// </summary>
public enum CollectibleType
{
    None,
    IdleMeleeWeapon,
    IdleRangeWeapon,
    AmmoBox,
    HealthBox,
    PowerUpBox,
    EasterEgg,
    GoldenEgg,
    HalloweenCandy
}
