/// <summary>
/// The menu that is open, as EscapeButtonManager routes the back key.
/// </summary>
public enum MenuType
{
    MainMenu,
    LoadingMenu,
    NameMenu,
    SettingMenu,
    ChangeNameMenu,
    HelpMenu,
    LeaderboardMenu,
    PlayWithFriendsMenu,
    CreatMenu,
    JoinMenu,
    SearchingForPlayerMenu,
    LoadingPrevoiusRoom,
    LoadingPrevoiusRoomFailed,
    NotEnoughCoinMenu,
    GamePlayMenu,
    LeaveTheGameMenu,
    GameAbandedMenu,
    GameOverMenu,
    QuiteTheGameMenu,
    SpinWheelMenu
}
