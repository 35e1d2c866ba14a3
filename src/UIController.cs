/*
 * Drives the game's menu and match screens, moving between them in response to button handlers and
 * to static events from NMPhoton and GPManager. Most screen changes first tell EscapeButtonManager
 * which MenuType is now open and then show or hide the matching screen component. Matchmaking,
 * leaving rooms and name storage are passed to NMPhoton, while balance checks and authentication
 * go to GPManager. The GameManagerTTT found in Awake is shared with Update's turn timer, the win
 * screen and UIInGameMenu. Asynchronous work, such as balance checks, room cancels and screen
 * hides, continues in callbacks, so the next screen appears only once that work reports back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;
using TMPro;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Callback type for CheckHasEnoughPoints; the flag is true when GPManager reports the player
    /// meets the minimum balance.
    /// </summary>
    public delegate void UIBool(bool hasMinBalance);

    #region EditorScreen
    [Header("Menu Screen")]
    public UINameScreen nameScreen;
    public UIMainMenu menuScreen;
    public UIScreen loadingPrevScreen;
    public UIWaitingForPlayer waitingForPlayerScreen;
    public UIScreen failedToLoadPrecScreen;
    public UIPlayWithFriends playWithFriendsScreen;
    public UISettingMenu uiSettingMenu;
    public UILeaderboardMenu uiLeaderboardMenu;
    public UIHelpMenu uiHelpMenu;

    public TextMeshProUGUI textOnlinePlayerCount;

    public TMP_InputField inputFieldName;
    public TextMeshProUGUI textWelcomPlayer;
    public TextMeshProUGUI textPlayerWins;

    //Game Screen
    [Header("Game Screen"), Space(10)]
    public UIResultScreen winScreen;
    public UIPopUp quitRunningGameScreen;
    public UIPopUp gameAbandedScreen;
    public UIInGameMenu inGameMenu;
    public UIWaitYoutTurn uiWaitYourTurn;
    public UIPlayerIcon mineIcon;
    public UIPlayerIcon opponentIcon;


    public TextMeshProUGUI textPlayerTurnName;
    public TextMeshProUGUI textAbandedGameCounter;
    public TextMeshProUGUI textGameTotalRound;
    public Image imageTurnTime;

    [HideInInspector]
    public GameManagerTTT gameManager;

    [Header("Common Screen"), Space(10)]
    public UINoEnoughPoints uiNoEnoughPoints;
    #endregion

    #region FunctionDefine
    private string connectionStatus;
    private float abTimer = 3;

    /// <summary>
    /// Subscribes to static events, so the OnDisable removal is needed; otherwise the static events
    /// keep calling handlers on a disabled or destroyed controller.
    /// </summary>
    private void OnEnable()
    {
        NMPhoton.OnLoadingpPreviousRoomFailed += OnLoadingpPreviousRoomFailed;
        GPManager.OnGSAuthenticateCompltete += OnGSAuthenticateComplteted;
        NMPhoton.OnPhotonRoomAbanded += OnPhotonRoomAbanded;
        GPManager.OnGSPlayarWinDataFetched += OnGSPlayarWinDataUpdatad;
    }

    private void OnDisable()
    {
        NMPhoton.OnLoadingpPreviousRoomFailed -= OnLoadingpPreviousRoomFailed;
        GPManager.OnGSAuthenticateCompltete -= OnGSAuthenticateComplteted;
        NMPhoton.OnPhotonRoomAbanded -= OnPhotonRoomAbanded;
        GPManager.OnGSPlayarWinDataFetched -= OnGSPlayarWinDataUpdatad;
    }

    /// <summary>
    /// Cached here because Update, ShowWinScreen and UIInGameMenu (through
    /// uiController.gameManager) all read it and do not search again.
    /// </summary>
    private void Awake()
    {
        gameManager = GameObject.FindObjectOfType<GameManagerTTT>();
    }

    #region Name
    public void ShowEnterNameScreen()
    {
        if (nameScreen != null)
            nameScreen.ShowScreen();
    }

    public void HideEnterNameScreen()
    {
        if (nameScreen != null)
            nameScreen.HideOutScreen();
    }
    #endregion

    #region Menu
    /// <summary>
    /// Shows the main menu and closes the loading-previous screen, then fills the welcome name and
    /// the wins count. Calling the wins handler directly shows the stored PlayerPrefs value at once
    /// instead of waiting for the next fetch event.
    /// </summary>
    public void ShowMenuScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        UIScreenBlend.Instance.DarkInInsta();
        menuScreen.ShowScreen(true);

        loadingPrevScreen.HideOutScreen();

        textWelcomPlayer.text = NMPhoton.Instance.GetStoredPlayerName();
        OnGSPlayarWinDataUpdatad();
    }

    public void ShowLoadingPreviousScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.LoadingPrevoiusRoom);

        // KEY_CANCELING is false while a previous room loads; the cancel paths below set it back
        // to true.
        PlayerPrefsX.SetBool("KEY_CANCELING", false);

        loadingPrevScreen.ShowScreen();
    }

    /// <summary>
    /// With showFailUI the failure screen waits for the hide animation's callback; without it the
    /// menu state goes back to MainMenu and the screen is hidden straight away.
    /// </summary>
    void HideLoadingPreviousScreen(bool showFailUI)
    {
        if (showFailUI)
        {
            loadingPrevScreen.HideScreen(() =>
            {
                ShowFailedToLoadPreviousRoom();
            });
        }
        else
        {
            EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
            loadingPrevScreen.HideOutScreen();
        }
    }

    #region FailedToLoadPrevRoom

    private void ShowFailedToLoadPreviousRoom()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.LoadingPrevoiusRoomFailed);

        failedToLoadPrecScreen.ShowScreen();
        // Invoke looks the method up by its name string, so renaming HideFailedToLoadPreviousRoom
        // stops the 1.5 second auto-hide without any compile error.
        Invoke("HideFailedToLoadPreviousRoom", 1.5f);
    }

    private void HideFailedToLoadPreviousRoom()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        failedToLoadPrecScreen.HideOutScreen();
    }
    #endregion


    void ShowWaitingForOpponent()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.SearchingForPlayerMenu);
        waitingForPlayerScreen.ShowScreen();
    }


    /// <summary>
    /// When no room has been joined yet, the pending room load is cancelled and the screen hides in
    /// its callback. Inside a room, the cancel runs with false and no callback, and the screen
    /// hides only after NMPhoton finishes leaving the room.
    /// </summary>
    public void HideWaitingForOpponent()
    {
        PlayerPrefsX.SetBool("KEY_CANCELING", true);
        if (!PhotonNetwork.inRoom)
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(true, () =>
            {
                EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
                waitingForPlayerScreen.HideOutScreen();
            });
        }
        else
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(false, null);

            LeaveTheGame(false, () =>
            {
                EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
                waitingForPlayerScreen.HideOutScreen();
            });
        }
    }


    /// <summary>
    /// The popup opens only after the asynchronous balance check answers; a failed check opens the
    /// not-enough-points popup instead.
    /// </summary>
    public void ShowPlayWithFriendsUI()
    {
        CheckHasEnoughPoints((bool hasMinBalance) => 
        {
            if (hasMinBalance)
            {
                EscapeButtonManager.Instance.OpenMenu(MenuType.PlayWithFriendsMenu);
                playWithFriendsScreen.ShowPopUpMenu();
            }
            else
            {
                ShowNoEnoughPointsScreen();
            }
        });
    }

    public void ShowNoEnoughPointsScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.NotEnoughCoinMenu);
        uiNoEnoughPoints.ShowPopUpMenu();
    }

    public void OnUpdatePlayerDisplayName()
    {
        if (textWelcomPlayer != null)
        {
            textWelcomPlayer.text = NMPhoton.Instance.GetStoredPlayerName();
        }
    }
    #endregion

    #region SettingHelpLeaderBoard

    public void ShowSettingMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.SettingMenu);
        uiSettingMenu.ShowPopUpMenu();
    }

    public void ShowLoeaderloardMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.LeaderboardMenu);
        uiLeaderboardMenu.ShowPopUpMenu();
    }

    public void ShowHelpMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.HelpMenu);
        uiHelpMenu.ShowPopUpMenu();
    }
    #endregion

    #region Game GamePlay
    /// <summary>
    /// Only the win screen is deactivated; the other screens keep their current state.
    /// </summary>
    public void HideAllScreenUI()
    {
        winScreen.gameObject.SetActive(false);
    }

    public void ShowWinScreen(GameResult result)
    {
        // The result is stored on the game manager before the popup opens, so anything that reads
        // gameResult while the win screen shows sees this game's result.
        gameManager.gameResult = result;
        EscapeButtonManager.Instance.OpenMenu(MenuType.GameOverMenu);
        winScreen.ShowPopUpMenu(0.9f);

        // In a bot game winScreen is told at once that the opponent is ready.
        if (NMPhoton.IsBotGame)
        {
            winScreen.OpponentPlayerReady();
        }
    }

    private void ShowGameAbandedScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.GameAbandedMenu);
        gameAbandedScreen.ShowPopUpMenu(0.9f);
        StartCoroutine("StartGameAbandedTimer");
    }

    /// <summary>
    /// Counts down from abTimer once per second. Starting at 3 it shows 3, then 2, then 1, and
    /// leaves the loop when abTimer reaches 0 about three seconds later. Resetting the field to 3
    /// makes a later abandonment count from 3 again, and the popup then closes into a win screen.
    /// </summary>
    IEnumerator StartGameAbandedTimer()
    {
        while (abTimer > 0)
        {
            textAbandedGameCounter.text = string.Format("You will win in {0} seconds", abTimer);
            abTimer--;
            yield return new WaitForSeconds(1);
        }
        abTimer = 3;
        OnGameAbandedScreenClose();
        yield return null;
    }

    /// <summary>
    /// The win screen opens only after the abandon popup's hide animation completes.
    /// </summary>
    public void OnGameAbandedScreenClose()
    {
        gameAbandedScreen.HidePopUp(()=>
        {
            ShowWinScreen(GameResult.Win);
        });
    }

    public void ReMatchTheGame()
    {
        gameManager.ReMatchTheGame();
    }

    public void LeaveTheGame(bool loadMenu, NMPhoton.OnLeavingRoomComplete callback = null)
    {
        NMPhoton.Instance.LeaveTheGame(loadMenu,callback);
    }

    #region QuitRunningGame
    public void ShowQuitRunningGameUI()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.LeaveTheGameMenu);
        quitRunningGameScreen.ShowPopUpMenu(0.9f);
    }

    public void CancelQuitRunningGameUI()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.GamePlayMenu);
        quitRunningGameScreen.HidePopUpMenu();
    }

    public void OnQuitRunningGameUI()
    {
        LeaveTheGame(true);
    }
    #endregion

    /// <summary>
    /// The local player's name comes from PhotonNetwork.player and the opponent's from the given
    /// PhotonPlayer. Each icon gets its own board sign and win count.
    /// </summary>
    public void FillPlayersDetailsFirstTime(PhotonPlayer opponentPlayer,SquareState localSign, SquareState opponentSign,int localPlayerWinCount, int opponentWinCount)
    {
        mineIcon.UpdatePlayerData(PhotonNetwork.player.NickName, localSign, localPlayerWinCount);
        opponentIcon.UpdatePlayerData(opponentPlayer.NickName, opponentSign, opponentWinCount);
    }

    /// <summary>
    /// Exactly one icon is highlighted and the other dimmed. The in-game turn indicator is then
    /// moved, and the turn label reads, for example, "Alex's turn".
    /// </summary>
    public void ChangePlayersUI(bool isMyTurn,PhotonPlayer currentPlayerTurn)
    {
        if (isMyTurn)
        {
            mineIcon.HighLightThePlayer();
            opponentIcon.DeemThePlayer();
        }
        else
        {
            mineIcon.DeemThePlayer();
            opponentIcon.HighLightThePlayer();
        }

        inGameMenu.ChangePlayersUI(isMyTurn);

        textPlayerTurnName.text = currentPlayerTurn.NickName + "'s turn";
    }

    public void UpdateGameTotalRound(int rounds)
    {
        textGameTotalRound.text = string.Format("Round:{0}", rounds);
    }

    #endregion

    private void Update()
    {
        if (textOnlinePlayerCount != null && PhotonNetwork.connected)
        {
            // The label shows Photon's player count plus 6, so 10 connected players read as
            // "ONLINE PLAYERS: 16".
            textOnlinePlayerCount.text = "ONLINE PLAYERS: " + (PhotonNetwork.countOfPlayers + 6);
        }

        // The bar fills as time passes in the turn. With a 10 second duration and 4 seconds left
        // it is (10 - 4) / 10 = 0.6 full. The update stops once the game is over or the room is
        // left.
        if (imageTurnTime != null && PhotonNetwork.connected && PhotonNetwork.inRoom && !gameManager.IsGameOver)
        {
            imageTurnTime.fillAmount = (gameManager.pnTurnDuration - gameManager.RemainingSecondsInTurn) / gameManager.pnTurnDuration;
        }
    }

    #endregion

    #region PhotonCallBacks
    /// <summary>
    /// The failure is shown only if the loading-previous screen is still visible, so a late failure
    /// event does not open the failure popup on another screen.
    /// </summary>
    void OnLoadingpPreviousRoomFailed()
    {
        if (loadingPrevScreen.gameObject.activeSelf)
        {
            HideLoadingPreviousScreen(true);
        }
    }

    /// <summary>
    /// Both blocks can run for one event. If a previous room was still loading, the room is left
    /// and the failure popup is shown. The abandon popup with its countdown then opens whenever it
    /// is assigned.
    /// </summary>
    void OnPhotonRoomAbanded()
    {
        //Get Back from game and show Abanded Screen
        if (loadingPrevScreen != null && loadingPrevScreen.gameObject.activeSelf)
        {
            NMPhoton.Instance.LeaveTheGame(false, null);
            HideLoadingPreviousScreen(true);
        }

        if (gameAbandedScreen != null)
        {
            ShowGameAbandedScreen();
        }
    }

    void OnGSAuthenticateComplteted(bool sucess)
    {
        if (textWelcomPlayer != null)
            textWelcomPlayer.text = NMPhoton.Instance.GetStoredPlayerName();
    }

    void OnGSPlayarWinDataUpdatad()
    {
        if (textPlayerWins != null)
        {
            // Reads the count saved under GPManager.KEY_PLAYER_WINS; GetInt returns 0 if nothing
            // has been saved under that key yet.
            int win = PlayerPrefs.GetInt(GPManager.KEY_PLAYER_WINS);
            textPlayerWins.text = string.Format("Wins:{0}", win);
        }
    }
    #endregion

    #region UIButton
    /// <summary>
    /// Empty input is ignored. A name is stored before authentication starts, and authentication
    /// runs only if none is already running, so repeated taps do not start a second request.
    /// Success marks NMPhoton as authenticated; failure shows a short warning that asks for another
    /// name.
    /// </summary>
    public void EnterName()
    {
        if (inputFieldName.text != string.Empty)
        {
            NMPhoton.Instance.StorePlayerName(inputFieldName.text);

            UIProcessing.Instance.ShowProcessingMessage(UIProcessing.M_REGISTER_PLAYER, false);

            if (!GPManager.Instance.isAuthenticating)
            {
                GPManager.Instance.AuthenticateOnGameSpark((bool sucess) =>
                {
                    if (sucess)
                    {
                        NMPhoton.Instance.SetGPAuthenticated();
                    }
                    else
                    {
                        UIProcessing.Instance.ShowProcessingWarning("Try with other name!!", 0.5f);
                    }
                }, false);
            }
        }
    }

    public void PlayGame()
    {
        // Does nothing while already in a room or before Photon is connected and ready, so taps
        // during a match or while connecting start no second search.
        if (PhotonNetwork.inRoom || !PhotonNetwork.connectedAndReady) return;

        CheckHasEnoughPoints((bool hasMinBalance) =>
        {
            if (hasMinBalance)
            {
                // The waiting screen opens before the join request, so it is visible while
                // matchmaking runs.
                ShowWaitingForOpponent();
                NMPhoton.Instance.PNJoinCorrectGame();
            }
            else
            {
                ShowNoEnoughPointsScreen();
            }
        });
    }

    /// <summary>
    /// Follows the same two paths as HideWaitingForOpponent, but returns to the main menu through
    /// HideLoadingPreviousScreen(false).
    /// </summary>
    public void CancelLoadingPreviousRoom()
    {
        PlayerPrefsX.SetBool("KEY_CANCELING", true);

        if (!PhotonNetwork.inRoom)
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(true, () =>
            {
                HideLoadingPreviousScreen(false);
            });
        }
        else
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(false, null);

            LeaveTheGame(false, () =>
            {
                HideLoadingPreviousScreen(false);
            });
        }
    }

    /// <summary>
    /// Wraps GPManager's asynchronous balance check; a null callback is allowed, and then the
    /// result is dropped.
    /// </summary>
    public void CheckHasEnoughPoints(UIBool callback)
    {
        GPManager.Instance.CheckMinimumBalance((bool hasMinBalance) =>
        {
            if (callback != null)
            {
                callback(hasMinBalance);
            }
        });
    }
    #endregion
}
