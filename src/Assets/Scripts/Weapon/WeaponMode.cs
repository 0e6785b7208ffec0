/// <summary>
/// The two weapon kinds; with Range the reload ring also shows ammo.
/// </summary>
public enum WeaponMode
{
    Melee,
    Range
}
