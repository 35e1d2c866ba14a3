/// <summary>
/// State of one grid square; the value is the index into Grid.sqaureProperty.
/// </summary>
public enum SquareState : byte
{
    None = 0,
    empaty = None,
    circle = 1,
    cross = 2
}
