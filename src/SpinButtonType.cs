/// <summary>
/// Kinds of spin: None, Free or Ads. GPManager treats the spin type "Free" as using today's free
/// spin.
/// </summary>
public enum SpinButtonType
{
    None,
    Free,
    Ads
}
