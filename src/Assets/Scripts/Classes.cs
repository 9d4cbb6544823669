/// <summary>
/// Enum with one member, Sniper, which is therefore also its default value.
/// </summary>
public enum Classes
{
    Sniper
}
