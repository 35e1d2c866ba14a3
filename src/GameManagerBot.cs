/*
 * Plays the opponent's side in a bot game of tic-tac-toe, acting as the Photon player after the
 * real local player, and does nothing unless NMPhoton.IsBotGame is set. Turn state lives in the
 * pn-prefixed members of the base class. When the turn becomes the bot's, Update schedules
 * TakeBotPlayerTurn after a random delay, which either picks a random empty square or runs a
 * minimax search on a background thread. The chosen square is set on Unity's main thread,
 * OnLastTileLocked checks for a win or draw, and OnMyTurnCompleted writes the grid and hands the
 * turn on.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Photon;
using CielaSpike;

public class GameManagerBot : PhotonPlayerExtension
{
    /// <summary>
    /// Result of a search node: the square index tried and its score.
    /// </summary>
    public class Move
    {
        public int bestIndex;
        public int bestScore;
    }

    Grid _grid;
    public Grid grid
    {
        get
        {
            // Resolved lazily on first use; Start looks it up again in bot games.
            if(_grid == null)
            {
                _grid = FindObjectOfType<Grid>();
            }
            return _grid;
        }
    }

    GameManagerTTT gameMangerTTT;

    private void OnEnable()
    {
        Square.OnSquareLocked += OnLastTileLocked;
        NMPhoton.OnRoomCustomPropertyChanged += OnRoomCustomPropertyChanged;
    }

    private void OnDisable()
    {
        Square.OnSquareLocked -= OnLastTileLocked;
        NMPhoton.OnRoomCustomPropertyChanged -= OnRoomCustomPropertyChanged;
    }

    private void Awake()
    {
        gameMangerTTT = FindObjectOfType<GameManagerTTT>();
        myLocalPlayer = PhotonNetwork.player.GetNext();
    }

    private void Start()
    {
        if(!NMPhoton.IsBotGame)
        {
            return;
        }

        _grid = FindObjectOfType<Grid>();
        
        // The bot starts a new game only when it is in a room, no grid data exists yet and it is
        // listed as first player; a true WD room update runs this check again.
        if (PhotonNetwork.inRoom && pnGridData == null && myLocalPlayer == firstPlayerTurn)
        {
            StartNewGame();
        }
    }

    private void Update()
    {
        if (!NMPhoton.IsBotGame)
        {
            return;
        }

        if(PhotonNetwork.inRoom && !gameMangerTTT.IsGameOver)
        {
            // On a turn timeout the bot passes without moving. Otherwise isTurnDone is set before
            // the delayed Invoke, so the move is scheduled only once.
            if (isTurnTimeOut)
            {
                if (isMyTurn && !isTurnDone)
                {
                    isTurnDone = true;
                    OnMyTurnCompleted();
                }
            }
            else if (isMyTurn && !isTurnDone)
            {
                isTurnDone = true;
                Invoke("TakeBotPlayerTurn", UnityEngine.Random.Range(0.5f,2f));
            }
        }
    }

    #region BotPlayer

    private void TakeBotPlayerTurn()
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            return;
        }

        if (!NMPhoton.Instance.hasPhotonConnecivity)
        {
            return;
        }

        if (!isMyTurn)
        {
            return;
        }

        if(gameMangerTTT.IsGameOver)
        {
            return;
        }

        // With six or more empty squares, Random.Range(0,3) returns 0, 1 or 2, so a random move is
        // made one time in three. With fewer squares the bot always searches.
        if (grid.arrEmpatySquare.Count >= 6)
        {
            int probablity = UnityEngine.Random.Range(0,3);

            if(probablity == 0 )
            {
                Debug.Log("Random");
                TakeRandomTurn();
            }
            else
            {
                Debug.Log("AI");
                StartCoroutine("TakeMinMaxTurnInBGThread");
            }
        }
        else
        {
            Debug.Log("AI");
            StartCoroutine("TakeMinMaxTurnInBGThread");
        }
    }

    static System.Random randomSquare = new System.Random();
    void TakeRandomTurn()
    {
        Square randomSquareData             = grid.arrEmpatySquare[UnityEngine.Random.Range(0, grid.arrEmpatySquare.Count)];
        randomSquareData.UpdateSpriteTo(localPlayerSign, OnLastTileLocked, true);
       
        SoundManager.Instance.PlaySoundMusicOf(SoundName.SqureTouch);
    }

    System.Collections.IEnumerator TakeMinMaxTurnInBGThread()
    {
        CielaSpike.Task task;
        // StartCoroutineAsync runs TakeMinMaxTurn off the main thread, and this coroutine waits
        // until that task finishes.
        this.StartCoroutineAsync(TakeMinMaxTurn(), out task);
        yield return StartCoroutine(task.Wait());
    }

    IEnumerator TakeMinMaxTurn()
    {
        //Shuffling Squares in case of duplicate square is there
        Randomize(grid.arrEmpatySquare);
        
        //Copy squareArray and Square data
        List<Square> tempSquareArr                  = new List<Square>(grid.arraySqaures);
        // The search removes and reinserts entries in these copies while the loop below enumerates
        // grid.arrEmpatySquare; altering the list being enumerated would throw.
        List<Square> tempEmptySquareArr             = new List<Square>(grid.arrEmpatySquare);

        Move bestMove                               = new Move();
        // Starts at 1000 so the first searched move replaces it, because no score can exceed 10
        // plus the empty count. Ties keep the earlier square in shuffled order.
        bestMove.bestIndex                          = tempEmptySquareArr[0].Index;
        bestMove.bestScore                          = 1000;

        foreach (Square availableSquare in grid.arrEmpatySquare)
        {
            // Each candidate is scored as the bot placing there (isMaximazingPlayer false). The
            // bot keeps the lowest score, since its wins score negative.
            Move move                               = MiniMax(availableSquare, tempSquareArr, tempEmptySquareArr, -1000f, 1000f, tempEmptySquareArr.Count, false);
            if (move.bestScore < bestMove.bestScore)
            {
                bestMove                            = move;
            }
        }

        // Placing the sign and playing a sound touch Unity objects, so the task switches to the
        // main thread for those two calls and back afterwards.
        yield return Ninja.JumpToUnity;

        tempSquareArr[bestMove.bestIndex]           .UpdateSpriteTo(localPlayerSign, OnLastTileLocked, true);
        SoundManager.Instance                       .PlaySoundMusicOf(SoundName.SqureTouch);

        yield return Ninja.JumpBack;
        
        yield return null;
    }

    /// <summary>
    /// Places sq, scores the position, then restores both the square and its slot in emptySquareArr
    /// before returning, so the caller's index loop sees an unchanged list. The flag chooses the
    /// sign: true places oppositePlayerSign and scores a win as 10 + depth, while false places the
    /// bot's localPlayerSign and scores a win as -10 - depth. Other nodes take the best reply of
    /// the other side, and a full board or depth 0 scores 0.
    /// </summary>
    private Move MiniMax(Square sq, List<Square> squareArr, List<Square> emptySquareArr, float alpha, float beta, int depth, bool isMaximazingPlayer)
    {
        if (isMaximazingPlayer)
        {
            Move bestMove                   = new Move();
            bestMove.bestIndex              = sq.Index;
            bestMove.bestScore              = 1000; 

            sq                              .UpdateSpriteToForAIcalucation(oppositePlayerSign);

            int currentEmptySquareIndex     = emptySquareArr.IndexOf(sq);
            emptySquareArr                  .Remove(sq);

            int emptySquareCount            = emptySquareArr.Count;

            if ( IsGameWin(squareArr, true) )
            {
                bestMove.bestScore          = 10 + depth;
            }
            else if (depth == 0 || emptySquareCount == 0)
            {
                bestMove.bestScore          = 0;
            }
            else if (depth > 0 && emptySquareCount > 0)
            {
                for (int i = 0; i < emptySquareCount; i++)
                {                 
                    Square squareData       = emptySquareArr[i];
                    Move m                  = MiniMax(squareData, squareArr, emptySquareArr, alpha, beta, depth - 1, false);

                    // The node after an opponent placement keeps the lowest child score, which is
                    // the bot's best reply.
                    if (m.bestScore < bestMove.bestScore)
                    {
                        bestMove.bestScore  = m.bestScore;
                    }
                }
            }
            emptySquareArr                  .Insert(currentEmptySquareIndex, sq);
            sq                              .ResetSpriteToForAIcalucation();

            return bestMove;
        }
        else
        {
            Move bestMove                   = new Move();
            bestMove.bestIndex              = sq.Index;
            bestMove.bestScore              = -1000;

            sq                              .UpdateSpriteToForAIcalucation(localPlayerSign);

            int currentEmptySquareIndex     = emptySquareArr.IndexOf(sq);
            emptySquareArr                  .Remove(sq);

            int emptySquareCount            = emptySquareArr.Count;

            if ( IsGameWin(squareArr, true) )
            {
                // Depth shrinks by one per ply, so sooner wins weigh more. With 5 empty squares at
                // the root, a bot win on the first placement scores -15, but one after an opponent
                // reply scores -13.
                bestMove.bestScore          = -10 - depth;
            }
            else if (depth == 0 || emptySquareCount == 0)
            {
                bestMove.bestScore          = 0;
            }
            else if (depth > 0 && emptySquareCount > 0)
            {
                for (int i = 0; i < emptySquareCount; i++)
                {
                    Square squareData       = emptySquareArr[i];
                    Move m                  = MiniMax(squareData, squareArr, emptySquareArr, alpha, beta, depth - 1, true);

                    // The node after a bot placement keeps the highest child score, which is the
                    // opponent's best reply.
                    if (m.bestScore > bestMove.bestScore)
                    {
                        bestMove.bestScore  = m.bestScore;
                    }
                }
            }
            emptySquareArr                  .Insert(currentEmptySquareIndex, sq);
            sq                              .ResetSpriteToForAIcalucation();

            return bestMove;
        }
    }

    #endregion

    #region OnCompleteTurnEvent

    void OnLastTileLocked()
    {
        // Passing false lets IsGameWin record the winning line in pnWinGridData. A detected win is
        // credited to myLocalPlayer and adds to pnLocalWinCount.
        if (IsGameWin(grid.arraySqaures, false) )
        {
            gameMangerTTT.IsGameOver    = true;
            pnWinPlayer                 = myLocalPlayer;
            pnLocalWinCount++;
        }
        else if (IsGameDraw())
        {
            gameMangerTTT.IsGameOver    = true;
            pnWinPlayer                 = null;
        }
      
        OnMyTurnCompleted();
    }

    void OnMyTurnCompleted()
    {
        pnGridData                  = grid.GetGridData();

        // The grid is written in both cases, but the turn is passed on and stamped with the server
        // clock only while the game continues.
        if (!gameMangerTTT.IsGameOver)
        {
            pnCurrentTurnPlayer     = pnCurrentTurnPlayer.GetNext();       //Assigned next Player(Opponent) turn
            pnTurnStartTime         = PhotonNetwork.ServerTimestamp;
        }
    }

    #endregion

    #region RecieveNetworkCommands

    void OnRoomCustomPropertyChanged(ExitGames.Client.Photon.Hashtable gameData)
    {
        if (!NMPhoton.IsBotGame)
        {
            return;
        }

        // Any non-null TP entry re-evaluates whose turn it is, and a true WD entry re-runs Start's
        // new-game check.
        if ( gameData.ContainsKey("TP") && gameData["TP"] != null)
        {
            TurnChangeUpdate();
        }

        if (gameData.ContainsKey("WD") && (bool)gameData["WD"] )
        {
            Start();
        }
    }

    bool isTurnDone;
    /// <summary>
    /// isTurnDone becomes the inverse of isMyTurn, so Update acts only when the turn has just
    /// become the bot's.
    /// </summary>
    void TurnChangeUpdate()
    {
        if (isMyTurn)
        {
            isTurnDone      = false;
        }
        else
        {
            isTurnDone      = true;
        }
    }

    #endregion

    #region Extra

    void StartNewGame()
    {
        pnCurrentTurnPlayer = myLocalPlayer;
        pnTurnStartTime     = PhotonNetwork.ServerTimestamp;
    }

    /// <summary>
    /// Tests the eight lines of a row-major 3x3 board in order (rows, columns, diagonals) and stops
    /// at the first line whose three squares share one non-None state. The line's indices are
    /// stored only when isAIcalucation is false.
    /// </summary>
    bool IsGameWin(List<Square> arraySqaures, bool isAIcalucation)
    {
        bool won = false;
        if (arraySqaures[0].squareState != SquareState.None && arraySqaures[0].squareState == arraySqaures[1].squareState && arraySqaures[1].squareState == arraySqaures[2].squareState)
        {
            if(!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 0, 1, 2 };
            }
            won = true;
        }
        else if (arraySqaures[3].squareState != SquareState.None && arraySqaures[3].squareState == arraySqaures[4].squareState && arraySqaures[4].squareState == arraySqaures[5].squareState)
        {
            if (!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 3, 4, 5 };
            }
            won = true;
        }
        else if (arraySqaures[6].squareState != SquareState.None && arraySqaures[6].squareState == arraySqaures[7].squareState && arraySqaures[7].squareState == arraySqaures[8].squareState)
        {
            if (!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 6, 7, 8 };
            }
            won = true;
        }
        else if (arraySqaures[0].squareState != SquareState.None && arraySqaures[0].squareState == arraySqaures[3].squareState && arraySqaures[3].squareState == arraySqaures[6].squareState)
        {
            if (!isAIcalucation) 
            {
                pnWinGridData           = new byte[3] { 0, 3, 6 };
            }
            won = true;
        }
        else if (arraySqaures[1].squareState != SquareState.None && arraySqaures[1].squareState == arraySqaures[4].squareState && arraySqaures[4].squareState == arraySqaures[7].squareState)
        {
            if (!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 1, 4, 7 };
            }
            won = true;
        }
        else if (arraySqaures[2].squareState != SquareState.None && arraySqaures[2].squareState == arraySqaures[5].squareState && arraySqaures[5].squareState == arraySqaures[8].squareState)
        {
            if (!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 2, 5, 8 };
            }
            won = true;
        }
        else if (arraySqaures[4].squareState != SquareState.None && arraySqaures[0].squareState == arraySqaures[4].squareState && arraySqaures[4].squareState == arraySqaures[8].squareState)
        {
            if (!isAIcalucation) 
            {
                pnWinGridData           = new byte[3] { 4, 0, 8 };
            }
            won = true;
        }
        else if (arraySqaures[2].squareState != SquareState.None && arraySqaures[2].squareState == arraySqaures[4].squareState && arraySqaures[4].squareState == arraySqaures[6].squareState)
        {
            if (!isAIcalucation)
            {
                pnWinGridData           = new byte[3] { 2, 4, 6 };
            }
            won = true;
        }
        return won;
    }

    /// <summary>
    /// Called only after IsGameWin fails, so a full board counts as a draw only when no line is
    /// complete.
    /// </summary>
    bool IsGameDraw()
    {
        if (grid.arrEmpatySquare.Count == 0)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: step i swaps item i with one drawn from i to the end. For
    /// three items, the first pick is from 0 to 2 and the second from 1 to 2.
    /// </summary>
    public static void Randomize<T>(List<T> items)
    {
        for (int i = 0; i < items.Count - 1; ++i)
        {
            int r = randomSquare.Next(i, items.Count);
            T tmp = items[i];
            items[i] = items[r];
            items[r] = tmp;
        }
    }

    #endregion
}
