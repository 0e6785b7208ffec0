/// <summary>
/// States of the secondary button; None is 0, the default value.
/// </summary>
public enum SecondaryButtonMode
{
    None,
    Switch,
    CollectMelee,
    CollectRange,
    CollectSecondRange,
    CollectBox,
    ReplaceMelee,
    ReplaceRange
}
