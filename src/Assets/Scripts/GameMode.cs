/// <summary>
/// Match modes; MenuScreen starts both classic and event matches as ClosingBorder.
/// </summary>
public enum GameMode
{
    ClosingBorder,
    Online,
    SOLO
}
