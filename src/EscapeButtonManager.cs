/*
 * Routes the Escape key to whatever the UI currently records as open. Menus report themselves
 * through OpenMenu, which keeps the current and the one previous MenuType. Update switches on the
 * current one and calls the matching close or cancel method on the UIController found in the
 * scene. From the main and name menus it opens the quit prompt instead.
 */
using UnityEngine;

public class EscapeButtonManager : MonoBehaviour
{
    public static EscapeButtonManager Instance;

    public UIPopUp uiQuitTheGameMenu;

    /// <summary>
    /// OpenMenu updates both fields together; setting openedMenu directly leaves
    /// previouslyOpenedMenuType unchanged.
    /// </summary>
    [HideInInspector]public MenuType openedMenu;
    [HideInInspector]public MenuType previouslyOpenedMenuType;

    private UIController uIController;

    void Awake()
    {
        if (Instance == null)
        {
            uIController = FindObjectOfType<UIController>();
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The cached UIController is looked up again when it compares null, for example after
            // the scene object it referred to was destroyed, since this manager persists across
            // scene loads.
            if(uIController == null)
            {
                uIController = FindObjectOfType<UIController>();
            }

            // Cases that only break, such as LoadingMenu, SpinWheelMenu and unlisted values,
            // ignore the key.
            switch (openedMenu)
            {
                case MenuType.MainMenu:
                    ShowQuitTheGameMenu();
                    break;

                case MenuType.LoadingMenu:
                    break;

                case MenuType.NameMenu:
                    ShowQuitTheGameMenu();
                    break;

                case MenuType.SettingMenu:
                    uIController.uiSettingMenu.ClosePopUp();
                    break;

                case MenuType.ChangeNameMenu:
                    uIController.uiSettingMenu.HideChangeNameMenu();
                    break;

                case MenuType.HelpMenu:
                    uIController.uiHelpMenu.HideHelpMenu();
                    break;

                case MenuType.LeaderboardMenu:
                    uIController.uiLeaderboardMenu.HideLeaderboardMenu();
                    break;

                case MenuType.PlayWithFriendsMenu:
                    uIController.playWithFriendsScreen.HidePlayWithFriendsUI();
                    break;

                case MenuType.CreatMenu:
                    uIController.playWithFriendsScreen.HideCreatePWFScreen();
                    break;

                case MenuType.JoinMenu:
                    uIController.playWithFriendsScreen.CancelJoinPWFScreen();
                    break;

                case MenuType.SearchingForPlayerMenu:
                    uIController.HideWaitingForOpponent();
                    break;

                case MenuType.LoadingPrevoiusRoom:
                    uIController.CancelLoadingPreviousRoom();
                    break;

                case MenuType.LoadingPrevoiusRoomFailed:
                    break;

                case MenuType.NotEnoughCoinMenu:
                    uIController.uiNoEnoughPoints.ClosePopUp();
                    break;

                case MenuType.GamePlayMenu:
                    uIController.ShowQuitRunningGameUI();
                    break;

                case MenuType.LeaveTheGameMenu:
                    uIController.CancelQuitRunningGameUI();
                    break;

                case MenuType.GameAbandedMenu:
                    break;

                case MenuType.GameOverMenu:
                    uIController.winScreen.LeaveTheGameButton();
                    break;

                case MenuType.QuiteTheGameMenu:
                    HideQuitTheGameMenu();
                    break;

                case MenuType.SpinWheelMenu:                    
                    break;

                default:
                    break;
            }
        }
    }

    #region Buttons

    /// <summary>
    /// Records the menu state before showing the popup, so a second Escape reaches the
    /// QuiteTheGameMenu case and hides it.
    /// </summary>
    public void ShowQuitTheGameMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.QuiteTheGameMenu);
        uiQuitTheGameMenu.ShowPopUpMenu(1f, null);
    }

    /// <summary>
    /// Always returns the recorded state to MainMenu, also when the prompt was opened from
    /// NameMenu.
    /// </summary>
    public void HideQuitTheGameMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        uiQuitTheGameMenu.HidePopUpMenu(null);
    }

    public void OnQuitTheGameButton()
    {
        Application.Quit();
    }

    #endregion

    #region Extra

    /// <summary>
    /// Only one step of history is kept: opening A, then B, then C leaves previouslyOpenedMenuType
    /// as B.
    /// </summary>
    public void OpenMenu(MenuType menu)
    {
        previouslyOpenedMenuType      = openedMenu;
        openedMenu                    = menu;
    }

    #endregion
}
