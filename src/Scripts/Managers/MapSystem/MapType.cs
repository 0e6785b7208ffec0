// The names are the event names of ClownEvents (SpecialEvent.EventName): MapGenerator matches them as strings.
public enum MapType
{
    Classic,
    EasterEvent,
    HalloweenEvent,
    WinterEvent
}
