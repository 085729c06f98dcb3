/// <summary>
/// The game modes; the enum's default zero value is NONE.
/// </summary>
public enum GameMode
{
    NONE,
    Deathmatch,
    Team_Deathmatch,
    Snipers_Only
}
