// Cast from Random.Range(0, count of names): the values start at 0 and have no gaps.
public enum PowerUpType
{
    HealthRegen,
    Speed,
    BulletSpeed,
    Shield,
    GasMask
}
