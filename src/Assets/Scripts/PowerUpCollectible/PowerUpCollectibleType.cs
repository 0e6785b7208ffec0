public enum PowerUpCollectibleType
{
    Box,
    Bubble
}
