/*
 * Runs one networked match on a 3x3 grid of Square objects, keeping turn, grid and result state in
 * Photon room and player custom properties through the base class's pn-prefixed members. Touch
 * gestures from MySwipe highlight and then lock a square for the local player; locking checks for
 * a line or a full board, then OnMyTurnCompleted publishes the grid and passes the turn. NMPhoton
 * property-change callbacks then drive each client's view: grid redraws, turn UI, the game-over
 * animation and the result screen. A rematch starts when all players have "PR" true: the master
 * picks who starts, bumps GameCount and calls WipeRoomCustomProperty, and a room change with "WD"
 * true reruns Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using ExitGames.Client.Photon;

/// <summary>
/// Groups a player's rank, name and wins as strings, all three set together by the constructor.
/// </summary>
public struct MyPlayerDetails
{
    public string rank;
    public string name;
    public string wins;

    public MyPlayerDetails(string _rank, string _name, string _wins)
    {
        rank = _rank;
        name = _name;
        wins = _wins;
    }
}

/// <summary>
/// Drives the match for the local client; every decision compares base-class players against
/// myLocalPlayer, so each client computes turn and result from its own side.
/// </summary>
public class GameManagerTTT : PhotonPlayerExtension
{
    /// <summary>
    /// Static, so subscribers attach to the class rather than an instance; raised from
    /// QuickCheckGameResult with the room name and the zero-based GameCount when the local player
    /// wins.
    /// </summary>
    public static OnGameWin OnGameWonByLocatPlayer;
    /// <summary>
    /// Latch so Update schedules the game-over animation only once per game; ReloadGame clears it.
    /// </summary>
    bool showUI = false;
    Grid _grid;
    /// <summary>
    /// Looked up lazily and cached; if no Grid exists in the scene the search repeats on every
    /// access.
    /// </summary>
    public Grid grid
    {
        get
        {
            if (_grid == null) _grid = FindObjectOfType<Grid>();
            return _grid;
        }
    }

    /// <summary>
    /// Set locally on a win or draw in OnLastTileLocked, or on any client when a room change
    /// carries a non-null "WP".
    /// </summary>
    [HideInInspector]
    public bool IsGameOver;

    //UIScreenBlend
    UIController uIController;
    UIPointManager uIPointManager;
    UIInGameMenu uiInGameMenu;

    // Basic Variable
    List<Square> tempHideSquareArray;//temporary created to show combined sqare animations
    /// <summary>
    /// ShowResultUI maps 0, 1 and 2 to Draw, Win and Lose.
    /// </summary>
    int winResult; //0 no one, 1 Localplayer, 2 Opponents

    //For Result UI show
    [HideInInspector]
    public GameResult gameResult;

    /// <summary>
    /// Every subscription here is removed in OnDisable, so a disabled manager gets no gesture or
    /// network callbacks.
    /// </summary>
    private void OnEnable()
    {
        MySwipe.GestureTouchBegin += OnGestureTouchBegin;
        MySwipe.GestureTouchEnd += GestureTouchEnd;
        MySwipe.GestureTouchMove += GestureTouchMove;

        NMPhoton.OnRoomCustomPropertyChanged += OnRoomCustomPropertyChanged;
        NMPhoton.OnPlayerCustomPropertyChanged += OnPlayerCustomPropertyChanged;
    }

    private void OnDisable()
    {
        MySwipe.GestureTouchBegin -= OnGestureTouchBegin;
        MySwipe.GestureTouchMove -= GestureTouchMove;
        MySwipe.GestureTouchEnd -= GestureTouchEnd;

        NMPhoton.OnRoomCustomPropertyChanged -= OnRoomCustomPropertyChanged;
        NMPhoton.OnPlayerCustomPropertyChanged -= OnPlayerCustomPropertyChanged;
    }

    /// <summary>
    /// Scene lookups are cached before Start, which needs uIController and uiInGameMenu right away.
    /// </summary>
    private void Awake()
    {
        uIController = GameObject.FindObjectOfType<UIController>();
        uIPointManager = GameObject.FindObjectOfType<UIPointManager>();
        uiInGameMenu = GameObject.FindObjectOfType<UIInGameMenu>();
        myLocalPlayer = PhotonNetwork.player;
    }

    /// <summary>
    /// ReloadGame must run first because it builds the grid that ShowGameAnimation fades in; Start
    /// is also re-called when "WD" turns true, repeating the whole setup for a new game.
    /// </summary>
    private void Start()
    {
        ReloadGame();
        ShowGameAnimation();
        UIScreenBlend.Instance.DarkInInsta();
        UIScreenBlend.Instance.DarkInOut(() =>
        {
            SoundManager.Instance.PlaySoundMusicOf(SoundName.BackroundLoop, false, true);
            uIController.HideAllScreenUI();
        });
    }

    /// <summary>
    /// //Show Main game grid animation
    /// </summary>
    void ShowGameAnimation()
    {
        // Timeline: the grid snaps to scale 2, then shrinks to 1 over 0.2s after 0.5s while each
        // square fades in over the same span; the in-game menu pops up at 0.6s.
        float delayTime = .5f;

        grid.transform.DOScale(2f, 0f);
        grid.transform.DOScale(1f, .2f).SetDelay(delayTime);
        for (int i = 0; i < grid.arraySqaures.Count; i++)
        {
            if (grid.arraySqaures[i] != null)
            {
                grid.arraySqaures[i].SetSpriteFade(0, 0, 0);
                grid.arraySqaures[i].SetSpriteFade(1, .2f, delayTime);
            }
        }

        //Open Ingame menu
        EscapeButtonManager.Instance.OpenMenu(MenuType.GamePlayMenu);
        uiInGameMenu.ShowPopUp(1f, delayTime + .1f);
    }

    /// <summary>
    /// Resets local flags and rebuilds the grid, then either resumes from room data or starts a
    /// fresh game.
    /// </summary>
    void ReloadGame()
    {
        showUI = false;
        IsGameOver = false;
        grid.CreateGrid();

        // Outside a room there is no match to show, so the Menu scene is loaded.
        if (PhotonNetwork.inRoom)
        {
            // Only the master writes "WD" false, while each player writes its own "PR" false to
            // clear its rematch flag.
            if (PhotonNetwork.isMasterClient)
            {
                NMPhoton.Instance.SetRoomCustomProperty(new Hashtable {
                        { "WD", false },
                            });
            }

            NMPhoton.Instance.SetPlayerCustomProperty(new Hashtable {
                    { "PR", false }

                });

            //Fill players details
            uIController.FillPlayersDetailsFirstTime(opponentPlayer, localPlayerSign, oppositePlayerSign, pnLocalWinCount, pnOpponentWinCount);
            // GameCount is zero-based, so the first game shows round 1.
            uIController.UpdateGameTotalRound(GameCount + 1);

            // Existing grid data means a game is in progress, so the current room properties are
            // replayed to redraw grid, turn and game-over state.
            if (pnGridData != null)
            {

                OnRoomCustomPropertyChanged(PhotonNetwork.room.CustomProperties);//this will update grid ui

            }
            else
            {
                // Fresh game: start points are charged, and only the first-turn player claims the
                // turn; the other just refreshes turn UI and waits for the room change.
                OnNewGameStartedCostPoints();

                //New game started
                if (myLocalPlayer == firstPlayerTurn)
                {
                    StartNewGame();
                }
                else//Opponent Turn
                {
                    TurnChangeUpdate();
                }
            }
        }
        else
        {
            SceneManager.LoadScene("Menu");
        }
    }

    /// <summary>
    /// Polls each frame while in a room: starts the end animation once after game over, and handles
    /// turn timeouts.
    /// </summary>
    private void Update()
    {
        if (!PhotonNetwork.inRoom) return;

        if (IsGameOver && !showUI)
        {
            showUI = true;
            // Invoked by name after 0.5s, so the method name must not change.
            Invoke("ShowCorrectPairAnimation", .5f);
        }

        // A timed-out turn is passed on with the grid as it stands; when the opponent holds the
        // turn but is inactive, this client advances the turn for them.
        if (!IsGameOver && isTurnTimeOut)
        {
            if (isMyTurn)// if its our turn, and our turn got timed out
            {
                OnMyTurnCompleted();
            }
            //opponent player left, automatically our turn done
            else if (pnCurrentTurnPlayer == opponentPlayer && opponentPlayer.IsInactive)
            {
                OnMyTurnCompleted();
            }
        }
    }

    /// <summary>
    /// Blocks further input once a tile is placed; TurnChangeUpdate clears it only when the turn
    /// comes back.
    /// </summary>
    bool isTurnDone = false;
    /// <summary>
    /// On resuming from pause, turn state and UI are re-applied from current properties.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            TurnChangeUpdate();//Sometimes due to slow network game update doesnt happen, just an INSURANCE here to leave no chance
        }
    }

    /// <summary>
    /// Updates turn status locally. Not its not analysing custom properties to change turn ownership
    /// Updates like Timer color, turn inductor sign, player color highlight
    /// </summary>
    void TurnChangeUpdate()
    {
        // isTurnDone ends up as the opposite of isMyTurn.
        if (isMyTurn)
            isTurnDone = false;
        else
            isTurnDone = true;

        uIController.ChangePlayersUI(isMyTurn, pnCurrentTurnPlayer);
    }

    /// <summary>
    /// Callback for showing 3 combined square in winning case
    /// </summary>
    void ShowCorrectPairAnimation()
    {
        // When pnWinGridData is null the animation is skipped and only the result check and screen
        // run.
        if (pnWinGridData != null)
        {
            // Copied so nulling entries does not change the grid's own list.
            tempHideSquareArray = new List<Square>(grid.arraySqaures);

            for (int i = 0; i < pnWinGridData.Length; i++)
            {
                // Staggered punch: with three winning squares, delays are 0.2s, 0.3s and 0.4s.
                grid.arraySqaures[pnWinGridData[i]].transform.DOPunchScale(new Vector3(.12f, .12f, .12f), .3f).SetDelay(.2f + (i * 0.1f));

                tempHideSquareArray[pnWinGridData[i]] = null;
            }

            for (int i = 0; i < tempHideSquareArray.Count; i++)
            {
                if (tempHideSquareArray[i] != null)
                {
                    tempHideSquareArray[i].SetSpriteFade(0, .3f, 0);
                }
            }

            SoundManager.Instance.PlaySoundMusicOf(SoundName.CombimationDoneFX, .2f);
        }

        // Result is computed here, once per game, then the result screen follows 1s later.
        QuickCheckGameResult();
        Invoke("ShowResultUI", 1f); // show win screen panel after delay
    }

    /// <summary>
    /// Finding that whether game is win case then which player win result
    /// </summary>
    void QuickCheckGameResult()
    {
        // A local win adds one to pnLocalWinCount and raises the event; a loss does not touch
        // pnOpponentWinCount here. A null winner is a draw.
        if (pnWinPlayer != null && pnWinPlayer == myLocalPlayer)
        {
            //Win
            winResult = 1;

            // local player win
            pnLocalWinCount += 1;

            //tour game winCount
            if (OnGameWonByLocatPlayer != null)
                OnGameWonByLocatPlayer(PhotonNetwork.room.Name, GameCount);

        }
        else if (pnWinPlayer != null && pnWinPlayer != myLocalPlayer)
        {
            //Lose
            winResult = 2;

        }
        else
        {
            //Draw
            winResult = 0;

        }
    }

    // Get Game Result 
    public GameResult GetGameResult()
    {
        return gameResult;
    }

    //Local player win count
    public int GetLocalPlayerGameWinCount()
    {
        return pnLocalWinCount;
    }

    //Opponent win count
    public int GetOpponentGameWinCount()
    {
        return pnOpponentWinCount;
    }

    /// <summary>
    /// MAin win screen show callback
    /// </summary>
    void ShowResultUI()
    {
        SoundManager.Instance.PlaySoundMusicOf(SoundName.ResultLoop, false, true);
        // A winResult outside 0 to 2 leaves gameResult as it was.
        switch (winResult)
        {
            case 0:
                gameResult = GameResult.Draw;
                break;
            case 1:
                gameResult = GameResult.Win;
                break;
            case 2:
                gameResult = GameResult.Lose;
                break;
        }

        uIController.ShowWinScreen(gameResult);
    }

    /// <summary>
    /// We are using this template class to work with swipe controls
    /// OnGestureFunctions are callback to swip control inputs
    /// </summary>
    /// <param name="list"></param>
    Square touchedSq;
    /// <summary>
    /// list[1] holds the screen position; a zero-direction 2D raycast tests which collider lies
    /// under the touch. Only empty squares react: on our turn, and before a tile is placed, the
    /// square is highlighted and remembered; otherwise the wait warning shows.
    /// </summary>
    void OnGestureTouchBegin(object[] list)
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            return;
        }

        if (!NMPhoton.Instance.hasPhotonConnecivity)
        {
            return;
        }

        if (IsGameOver)
        {
            return;
        }

        Vector2 touchpos = (Vector2)list[1];
        Vector3 VecTemp = new Vector3(touchpos.x, touchpos.y, Camera.main.nearClipPlane);
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(VecTemp), Vector2.zero);

        if (hit.collider != null)
        {
            Square probablyBlockHit = hit.collider.GetComponent<Square>();

            if (probablyBlockHit != null && probablyBlockHit.squareState == SquareState.None)
            {
                if (isMyTurn)
                {
                    if (!isTurnDone)
                    {
                        uIController.uiWaitYourTurn.HideWarning();

                        touchedSq = probablyBlockHit;
                        touchedSq.TouchDownAnimation(localPlayerSign);

                        //Sound
                        SoundManager.Instance.PlaySoundMusicOf(SoundName.SqureTouch);
                    }
                }
                else
                {
                    uIController.uiWaitYourTurn.ShowWarning();
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Drag handling: moving onto a non-square collider drops the highlight but keeps touchedSq;
    /// moving onto another empty square moves the highlight there; moving onto an occupied square
    /// drops the highlight and keeps the old square. Touches over no collider change nothing.
    /// </summary>
    void GestureTouchMove(object[] list)
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            return;
        }

        if (!isMyTurn)
        {
            return;
        }

        if (IsGameOver)
        {
            return;
        }

        if (isTurnDone)
        {
            return;
        }

        Vector2 touchpos = (Vector2)list[1];
        Vector3 VecTemp = new Vector3(touchpos.x, touchpos.y, Camera.main.nearClipPlane);
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(VecTemp), Vector2.zero);

        if (hit.collider != null)
        {
            Square probablyBlockHit = hit.collider.GetComponent<Square>();
            if (touchedSq != null)
            {
                //drag off area
                if (probablyBlockHit == null)
                {
                    touchedSq.TouchDropAnimation();
                }
                else if (probablyBlockHit != touchedSq)//on drag new touched sq not existing, and new one ready to apply
                {
                    touchedSq.TouchDropAnimation();
                    if (probablyBlockHit.squareState == SquareState.None)
                    {
                        touchedSq = probablyBlockHit;
                        touchedSq.TouchDownAnimation(localPlayerSign);

                        //Sound
                        SoundManager.Instance.PlaySoundMusicOf(SoundName.SqureTouch);
                    }
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// A tile is placed only when release happens over the same square that is still remembered and
    /// still empty; releasing elsewhere just drops the highlight.
    /// </summary>
    void GestureTouchEnd(object[] list)
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            return;
        }

        if (!isMyTurn)
        {
            return;
        }

        if (IsGameOver)
        {
            return;
        }

        if (isTurnDone)
        {
            return;
        }

        Vector2 touchpos = (Vector2)list[1];
        Vector3 VecTemp = new Vector3(touchpos.x, touchpos.y, Camera.main.nearClipPlane);
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(VecTemp), Vector2.zero);

        if (hit.collider != null)
        {
            Square probablyBlockHit = hit.collider.GetComponent<Square>();

            if (touchedSq != null)
            {
                if (touchedSq != null && probablyBlockHit == touchedSq)//normal tap, eithout moving pointers much
                {
                    if (probablyBlockHit != null && probablyBlockHit.squareState == SquareState.None)
                    {
                        probablyBlockHit.UpdateSpriteTo(localPlayerSign, OnLastTileLocked, true);
                        // Set at once, before the sprite callback fires, so another tap cannot
                        // place a second tile this turn.
                        isTurnDone = true;
                    }
                }
                else //drop
                {
                    touchedSq.TouchDropAnimation();
                }
            }
        }
        else
        {
        }

        // Reached only past the guards; clears the pick so the next touch starts fresh.
        touchedSq = null;
    }

    /// <summary>
    /// Called after the placed sprite finishes; the win check runs first, so a full board that also
    /// has a line counts as a win, not a draw.
    /// </summary>
    void OnLastTileLocked()
    {
        if (IsGameWin())
        {
            IsGameOver = true;
            pnWinPlayer = myLocalPlayer;
        }
        else if (IsGameDraw())
        {
            IsGameOver = true;
            pnWinPlayer = null;
        }

        // Runs in all cases, publishing the grid; the turn advances only when the game is not
        // over.
        OnMyTurnCompleted();
    }

    /// <summary>
    /// Property change are converted to events. Leverage same as listning to RPC buffer flush up in Phtoon
    /// </summary>
    /// <param name="gameData"></param>
    void OnRoomCustomPropertyChanged(Hashtable gameData)
    {
        // Only key presence is tested here; the grid is rebuilt from pnGridData, not from the
        // hashtable value.
        if (gameData.ContainsKey("GD") && gameData["GD"] != null)
        {
            grid.UpdatGridData(pnGridData);
        }

        // Update reacts to this on its next frame by starting the end animation.
        if (gameData.ContainsKey("WP") && gameData["WP"] != null)
        {
            IsGameOver = true;
        }

        if (gameData.ContainsKey("TP") && gameData["TP"] != null)
        {
            TurnChangeUpdate();
        }

        //New Game When Swapping Asset
        if (gameData.ContainsKey("WD") && (bool)(gameData["WD"]))
        {
            Start();
        }
    }

    /// <summary>
    /// Only the master acts, and only once every player has "PR" true. The winner starts the next
    /// game; after a draw the first turn passes to the next player.
    /// </summary>
    void OnPlayerCustomPropertyChanged(PhotonPlayer player, Hashtable data)
    {
        if (data.ContainsKey("PR")
               && (bool)(data["PR"])
               && PhotonNetwork.isMasterClient
               && CheckAreAllPlayersReadyToRematch())
        {
            if (pnWinPlayer != null)
            {
                firstPlayerTurn = pnWinPlayer;
            }
            else
            {
                firstPlayerTurn = firstPlayerTurn.GetNext();//Other player
                Debug.Log("firstPlayer changed" + firstPlayerTurn.NickName);
            }

            RestartGame();
        }
    }

    void OnNewGameStartedCostPoints()
    {
        GPManager.Instance.NewGameStartCostEvent();
    }

    /// <summary>
    /// A player with no "PR" key counts as not ready; an empty player list returns true.
    /// </summary>
    bool CheckAreAllPlayersReadyToRematch()
    {
        foreach (PhotonPlayer pp in PhotonNetwork.playerList)
        {
            if (!pp.CustomProperties.ContainsKey("PR"))
            {
                return false;
            }

            if (!(bool)(pp.CustomProperties["PR"]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Claims the turn and stamps the Photon server time as the turn start.
    /// </summary>
    void StartNewGame()
    {
        pnCurrentTurnPlayer = myLocalPlayer;
        pnTurnStartTime = PhotonNetwork.ServerTimestamp;
    }

    void OnMyTurnCompleted()
    {
        // Published before the turn check, so the final board also reaches the other player when
        // the game ends.
        pnGridData = grid.GetGridData();//Notifies Grid Changed and data updated

        if (!IsGameOver)
        {
            // On game over the turn stays where it is.
            pnCurrentTurnPlayer = pnCurrentTurnPlayer.GetNext();
            pnTurnStartTime = PhotonNetwork.ServerTimestamp;
        }
    }

    /// <summary>
    /// Squares are indexed row by row, 0 to 8. Checks three rows, three columns, then two
    /// diagonals; the first match records its three indices in pnWinGridData. Each test needs a
    /// non-empty cell, so a line of empty squares is not a win; for example, squares 2, 4 and 6
    /// with one sign give {2, 4, 6}.
    /// </summary>
    bool IsGameWin()
    {
        bool isGameWin = false;

        //Row Win
        if (grid.arraySqaures[0].squareState != SquareState.None
           && (grid.arraySqaures[0].squareState == grid.arraySqaures[1].squareState && grid.arraySqaures[1].squareState == grid.arraySqaures[2].squareState))
        {
            pnWinGridData = new byte[] { 0, 1, 2 };
            isGameWin = true;
        }
        else if (grid.arraySqaures[3].squareState != SquareState.None
            && (grid.arraySqaures[3].squareState == grid.arraySqaures[4].squareState && grid.arraySqaures[4].squareState == grid.arraySqaures[5].squareState))
        {
            pnWinGridData = new byte[] { 3, 4, 5 };
            isGameWin = true;
        }
        else if (grid.arraySqaures[6].squareState != SquareState.None
            && (grid.arraySqaures[6].squareState == grid.arraySqaures[7].squareState && grid.arraySqaures[7].squareState == grid.arraySqaures[8].squareState))
        {
            pnWinGridData = new byte[] { 6, 7, 8 };
            isGameWin = true;
        }
        //
        //Col Win
        else if (grid.arraySqaures[0].squareState != SquareState.None
            && (grid.arraySqaures[0].squareState == grid.arraySqaures[3].squareState && grid.arraySqaures[3].squareState == grid.arraySqaures[6].squareState))
        {
            pnWinGridData = new byte[] { 0, 3, 6 };
            isGameWin = true;
        }
        else if (grid.arraySqaures[1].squareState != SquareState.None
            && (grid.arraySqaures[1].squareState == grid.arraySqaures[4].squareState && grid.arraySqaures[4].squareState == grid.arraySqaures[7].squareState))
        {
            pnWinGridData = new byte[] { 1, 4, 7 };
            isGameWin = true;
        }
        else if (grid.arraySqaures[2].squareState != SquareState.None
            && (grid.arraySqaures[2].squareState == grid.arraySqaures[5].squareState && grid.arraySqaures[5].squareState == grid.arraySqaures[8].squareState))
        {
            pnWinGridData = new byte[] { 2, 5, 8 };
            isGameWin = true;
        }
        //
        //Diagonal Win
        else if (grid.arraySqaures[4].squareState != SquareState.None
            && (grid.arraySqaures[0].squareState == grid.arraySqaures[4].squareState && grid.arraySqaures[4].squareState == grid.arraySqaures[8].squareState))
        {
            pnWinGridData = new byte[] { 4, 0, 8 };
            isGameWin = true;
        }
        else if (grid.arraySqaures[2].squareState != SquareState.None
            && (grid.arraySqaures[2].squareState == grid.arraySqaures[4].squareState && grid.arraySqaures[4].squareState == grid.arraySqaures[6].squareState))
        {
            pnWinGridData = new byte[] { 2, 4, 6 };
            isGameWin = true;
        }

        return isGameWin;
    }

    bool IsGameDraw()
    {
        // True when no empty square is left. It runs after IsGameWin has found no line.
        if (grid.arrEmpatySquare.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// If the room fails validation the player leaves, yet the ready flag is still set.
    /// </summary>
    public void ReMatchTheGame()
    {
        if (!NMPhoton.Instance.ValidateRoomWithPlayerCount())
        {
            NMPhoton.Instance.LeaveTheGame(true, null);
        }

        //Commiting re-match player property change and let master do the needful
        pnReadyToRematch = true;// for updating Ui only
    }

    /// <summary>
    /// Only acts after a game has ended; it is reached only from the master's rematch path.
    /// </summary>
    void RestartGame()
    {
        if (!IsGameOver)
        {
            return;
        }

        GameCount += 1;//Game Counter increase, start game afress

        //Clear room data for new game
        NMPhoton.Instance.WipeRoomCustomProperty();
    }

    /// <summary>
    /// Signature of OnGameWonByLocatPlayer: room name and zero-based game count.
    /// </summary>
    public delegate void OnGameWin(string roonName, int GameNumber);
}
