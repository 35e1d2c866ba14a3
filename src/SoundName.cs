/// <summary>
/// Keys of SoundManager.musicsAndSounds. BackroundLoop is the game's name for the background music.
/// </summary>
public enum SoundName
{
    BGM,
    BackroundLoop = BGM,
    MenuLoop,
    ResultLoop,
    ButtonClickFX,
    SqureTouch,
    CombimationDoneFX,
    GameStartFX,
    MatchFound,
    WinFX,
    LoseFX,
    DrawFX,
    FireCrackerFX,
    MultiCoins,
    SpinWheelFX,
    SPinWheelWin
}
