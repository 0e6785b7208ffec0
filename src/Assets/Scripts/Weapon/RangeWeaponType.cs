public enum RangeWeaponType
{
    MiniGun,
    ShotGun,
    Triple,
    Laser,
    Flame
}
