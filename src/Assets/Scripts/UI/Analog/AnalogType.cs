public enum AnalogType
{
    Move
}
