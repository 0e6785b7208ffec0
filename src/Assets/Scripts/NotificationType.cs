public enum NotificationType
{
    Kill,
    Die,
    Reload,
    Ammo,
    Health,
    HealthFull,
    CollectWeapon,
    InventoryFull
}
