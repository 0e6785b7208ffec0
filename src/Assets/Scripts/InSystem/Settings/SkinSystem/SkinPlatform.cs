public enum SkinPlatform
{
    Facebook,
    Twitter,
    Instagram,
    Youtube
}
