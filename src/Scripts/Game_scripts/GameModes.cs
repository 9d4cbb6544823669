/// <summary>
/// Game modes to choose from; Deathmatch is the only one.
/// </summary>
public enum GameModes
{
    Deathmatch
}
