// Fist is the bare-hands weapon every character starts with; MapGenerator skips index 0 when it picks ground melee weapons.
public enum MeleeWeaponType
{
    Fist,
    Knife,
    Sword,
    Katana,
    Axe,
    Sickle,
    Baton
}
