public enum SkinType
{
    MultipleSkin,
    Condition,
    Shareable,
    CHANGING
}
