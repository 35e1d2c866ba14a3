/// <summary>
/// Whose result block a detail shows. Scenes builds one Opponent and one Local.
/// </summary>
public enum PlayerType
{
    Local,
    Opponent
}
