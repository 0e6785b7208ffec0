/// <summary>
/// Names the screens of the client's UI, numbered from First as 0 to Achievement as 9.
/// </summary>
public enum UIScreenType
{
    First,
    Menu,
    Loading,
    Game,
    Result,
    Screenshot,
    Tutorial,
    Skins,
    Congrats,
    Achievement
}
