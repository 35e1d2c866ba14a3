/// <summary>
/// Outcome of a finished game: Win, Lose or Draw.
/// </summary>
public enum GameResult
{
    Win,
    Lose,
    Draw
}
