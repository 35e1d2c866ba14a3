/*
 * Runs matchmaking and one game's lifetime on Photon, as a single instance kept across scenes.
 * Start connects, signs in to GPManager and shows the menu or the name screen. Each request (quick
 * match, custom create or join, resume after a restart, rejoin after a drop) records a Pending
 * kind through Begin, and Photon's callbacks read and clear it to judge what their result means.
 * When both seats are filled, LoadGame stores the room and any bot name in PlayerPrefs and loads
 * scene Game; those keys let a later start resume and a reconnect rejoin. Room and player property
 * changes are passed on as static events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;

/// <summary>
/// The game's conductor on Photon: signs in and connects at start, finds or makes the rooms, seats
/// the bot when no opponent comes, turns Photon's callbacks into the game's events and brings a
/// player back into the game his program left.
/// </summary>
public class NMPhoton : Photon.PunBehaviour
{
    public delegate void OnLeavingRoomComplete();
    public delegate void PNVoid();
    public delegate void PNRoomData(Hashtable data);
    public delegate void PNPlayerData(PhotonPlayer player, Hashtable data);

    public static NMPhoton Instance;

    public static event PNRoomData OnRoomCustomPropertyChanged;
    public static event PNPlayerData OnPlayerCustomPropertyChanged;
    public static event PNVoid OnPhotonCustomRoomCreateFailed;
    public static event PNVoid OnPhotonCustomRoomJoinFailed;
    public static event PNVoid OnLoadingpPreviousRoomFailed;
    public static event PNVoid OnPhotonRoomAbanded;

    public static bool IsBotGame;
    /// <summary>
    /// True once the opponent disconnects during a game; each joined room clears it.
    /// </summary>
    public bool IsRoomAbanded;
    /// <summary>
    /// True from connecting to the master until a disconnect; it decides whether a disconnect shows
    /// "connection lost" and whether sign-in just hides the processing message.
    /// </summary>
    public bool hasPhotonConnecivity;

    const string KEY_PLAYER_NAME = "PLAYERNAME";
    const string KEY_PREV_ROOM = "PREVIOUSROOM";
    const string KEY_PREV_BOT = "PREVIOUSBOT";
    /// <summary>
    /// Delays in seconds for Invoke: the wait before the bot, the pause before the game loads, and
    /// the pause before reconnecting.
    /// </summary>
    const float BOT_WAIT = 10f;
    const float LOAD_DELAY = 1.5f;
    const float RETRY_DELAY = 1.5f;
    static readonly string[] botNames = { "Liam", "Emma", "Noah", "Olivia", "Lucas", "Mia", "Leo", "Zoe" };

    /// <summary>
    /// Which request the next Photon callback answers; callbacks copy it and reset it to None
    /// before acting on the copy.
    /// </summary>
    enum Pending { None, QuickMatch, CreateCustom, JoinCustom, Resume, Rejoin }
    Pending pending;
    /// <summary>
    /// canceled is set by CancelLoadingCustomeRoom and cleared by Begin; quickRoom marks a
    /// quick-match room, the only kind that gets a bot; inGame runs from LoadGame to LeaveTheGame;
    /// resumeOnConnect defers a resume until the master connection is ready.
    /// </summary>
    bool canceled, quickRoom, inGame, resumeOnConnect, showingConnection, showMenuOnLoad;
    PhotonPlayer opponent;

    #region Start
    void Awake()
    {
        // The first instance is kept across scenes; a later copy is disabled at once, since
        // Destroy takes effect only at frame end, so its Start and Update never run.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            enabled = false;
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Photon users are told apart by the device's identifier; the stored name, empty if none,
        // becomes the nickname.
        PhotonNetwork.AuthValues = new AuthenticationValues(SystemInfo.deviceUniqueIdentifier);
        PhotonNetwork.playerName = GetStoredPlayerName();
        Connect();
        SoundManager.Instance.PlaySoundMusicOf(SoundName.MenuLoop, false, true);

        UILoading loading = FindObjectOfType<UILoading>();
        if (loading != null)
            loading.ShowLoadingScreen();

        // With a stored name, sign-in runs by itself; a failed sign-in, or no name at all, ends on
        // the name screen once the loading screen is hidden.
        if (GetStoredPlayerName() != string.Empty)
        {
            GPManager.Instance.AuthenticateOnGameSpark((bool ok) =>
            {
                if (ok) SetGPAuthenticated();
                else HideLoading(ShowNameScreen);
            }, true);
        }
        else
        {
            HideLoading(ShowNameScreen);
        }
    }

    /// <summary>
    /// Polled each frame because LoadScene swaps scenes only after the call returns; the flag holds
    /// until a controller with a menu screen exists.
    /// </summary>
    void Update()
    {
        // After LeaveTheGame(true, ..) the new Menu scene's controller (the one with a menu) shows the menu.
        if (showMenuOnLoad)
        {
            UIController ui = FindObjectOfType<UIController>();
            if (ui != null && ui.menuScreen != null)
            {
                showMenuOnLoad = false;
                ui.ShowMenuScreen();
                SoundManager.Instance.PlaySoundMusicOf(SoundName.MenuLoop, false, true);
            }
        }
    }

    void HideLoading(UILoading.UILVoid callback)
    {
        UILoading loading = FindObjectOfType<UILoading>();
        if (loading != null)
            loading.HideLoadingScreen(callback);
        else
            callback();
    }

    void ShowNameScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.NameMenu);
        FindObjectOfType<UIController>().ShowEnterNameScreen();
    }

    public void StorePlayerName(string name)
    {
        PlayerPrefs.SetString(KEY_PLAYER_NAME, name);
        PhotonNetwork.playerName = name;
    }

    public string GetStoredPlayerName()
    {
        return PlayerPrefs.GetString(KEY_PLAYER_NAME, string.Empty);
    }

    /// <summary>
    /// After sign-in: the name screen and the processing message go and the main menu shows; a game
    /// the program left is loaded again.
    /// </summary>
    public void SetGPAuthenticated()
    {
        FindObjectOfType<UIController>().HideEnterNameScreen();
        // When already connected the processing message just goes; otherwise "connecting" is shown
        // and flagged, so OnConnectedToMaster hides it later.
        if (hasPhotonConnecivity)
            UIProcessing.Instance.HideProcessingMessage();
        else
            ShowConnection(UIProcessing.M_CONNECTING);

        HideLoading(() =>
        {
            UIController ui = FindObjectOfType<UIController>();
            ui.ShowMenuScreen();
            // The room key exists only between LoadGame and ForgetRoom, so a game the program left
            // while playing is resumed now if Photon is ready, else on the next master connection.
            if (PlayerPrefs.HasKey(KEY_PREV_ROOM))
            {
                ui.ShowLoadingPreviousScreen();
                if (PhotonNetwork.connectedAndReady) Resume();
                else resumeOnConnect = true;
            }
        });
    }

    void Resume()
    {
        Begin(Pending.Resume);
        PhotonNetwork.ReJoinRoom(PlayerPrefs.GetString(KEY_PREV_ROOM));
    }
    #endregion

    #region Connection
    void Connect()
    {
        ShowConnection(UIProcessing.M_CONNECTING);
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    void ShowConnection(string message)
    {
        showingConnection = true;
        UIProcessing.Instance.ShowProcessingMessage(message);
    }

    public override void OnConnectedToMaster()
    {
        hasPhotonConnecivity = true;
        // The message is hidden only when this class showed it.
        if (showingConnection)
        {
            showingConnection = false;
            UIProcessing.Instance.HideProcessingMessage();
        }

        // inGame is still set when the connection dropped during a game, since only LeaveTheGame
        // clears it.
        if (inGame)
        {
            // Back into the game this connection dropped out of.
            Begin(Pending.Rejoin);
            PhotonNetwork.ReJoinRoom(PlayerPrefs.GetString(KEY_PREV_ROOM));
        }
        else if (resumeOnConnect)
        {
            resumeOnConnect = false;
            Resume();
        }
    }

    public override void OnDisconnectedFromPhoton()
    {
        // Only losing a live connection shows the message, so failed retries don't show it again.
        if (hasPhotonConnecivity)
            ShowConnection(UIProcessing.M_CONNECTION_LOST);
        hasPhotonConnecivity = false;
        // A resume cut off by the drop is retried after reconnecting; any other pending request is
        // dropped.
        if (pending == Pending.Resume)
            resumeOnConnect = true;
        pending = Pending.None;
        // Cancelled first so at most one retry is scheduled, RETRY_DELAY seconds out.
        CancelInvoke("Connect");
        Invoke("Connect", RETRY_DELAY);
    }

    /// <summary>
    /// Reconnects (and so rejoins the game) when the connection dropped, e.g. while a video played.
    /// </summary>
    public void PhotonSilentReconnect()
    {
        // Connects at once instead of waiting for the retry timer; when already connected nothing
        // happens. Once the master connects, inGame leads to the rejoin.
        if (!PhotonNetwork.connected)
        {
            CancelInvoke("Connect");
            PhotonNetwork.ConnectUsingSettings("1.0");
        }
    }
    #endregion

    #region Rooms
    RoomOptions GameRoomOptions(bool visible)
    {
        // PlayerTtl of 60000 ms keeps a dropped player's seat for a minute so ReJoinRoom can take
        // it back; custom rooms are invisible, so a random join never finds them.
        return new RoomOptions
        {
            MaxPlayers = 2,
            IsVisible = visible,
            PlayerTtl = 60000,
            CustomRoomProperties = new Hashtable { { "TD", 10f }, { "GT", 0 } }
        };
    }

    void Begin(Pending what)
    {
        pending = what;
        canceled = false;
        IsBotGame = false;
    }

    public void PNJoinCorrectGame()
    {
        Begin(Pending.QuickMatch);
        PhotonNetwork.JoinRandomRoom();
    }

    public void PNCreateCustomRoom()
    {
        Begin(Pending.CreateCustom);
        // Both custom requests use the room name stored under "ROOMNAME", so two players meet only
        // when their stored names match.
        PhotonNetwork.CreateRoom(PlayerPrefs.GetString("ROOMNAME"), GameRoomOptions(false), TypedLobby.Default);
    }

    public void PNJoinCustomRoom()
    {
        Begin(Pending.JoinCustom);
        PhotonNetwork.JoinRoom(PlayerPrefs.GetString("ROOMNAME"));
    }

    /// <summary>
    /// Stops a pending join or create: a room that is joined after this is left at once.
    /// </summary>
    public void CancelLoadingCustomeRoom(bool runCallback, OnLeavingRoomComplete callback)
    {
        canceled = true;
        resumeOnConnect = false;
        CancelInvoke("SeatBotIfAlone");
        CancelInvoke("LoadGame");
        if (!inGame)
            ForgetRoom();
        if (runCallback && callback != null)
            callback();
    }

    public void LeaveTheGame(bool loadMenu, OnLeavingRoomComplete callback)
    {
        CancelInvoke("SeatBotIfAlone");
        CancelInvoke("LoadGame");
        ForgetRoom();
        pending = Pending.None;
        inGame = quickRoom = IsBotGame = false;
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom(false);
        if (loadMenu)
        {
            showMenuOnLoad = true;
            SceneManager.LoadScene("Menu");
        }
        if (callback != null)
            callback();
    }

    void ForgetRoom()
    {
        PlayerPrefs.DeleteKey(KEY_PREV_ROOM);
        PlayerPrefs.DeleteKey(KEY_PREV_BOT);
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // With no open visible room, a visible one is created with a null name, which Photon names
        // itself; a cancel or another pending request stops this.
        if (pending == Pending.QuickMatch && !canceled)
            PhotonNetwork.CreateRoom(null, GameRoomOptions(true), TypedLobby.Default);
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Pending was = pending;
        pending = Pending.None;
        // Only a custom create reports failure; a failed quick-match create just clears pending.
        if (was == Pending.CreateCustom && !canceled && OnPhotonCustomRoomCreateFailed != null)
            OnPhotonCustomRoomCreateFailed();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Pending was = pending;
        pending = Pending.None;
        if (was == Pending.JoinCustom && !canceled && OnPhotonCustomRoomJoinFailed != null)
            OnPhotonCustomRoomJoinFailed();

        // A failed resume or rejoin forgets the stored room; only a resume reports it to the
        // screens, and a player in a game goes back to the menu.
        if (was == Pending.Resume || was == Pending.Rejoin)
        {
            ForgetRoom();
            if (was == Pending.Resume && !canceled && OnLoadingpPreviousRoomFailed != null)
                OnLoadingpPreviousRoomFailed();
            if (inGame)
                LeaveTheGame(true, null);
        }
    }

    public override void OnJoinedRoom()
    {
        Pending was = pending;
        pending = Pending.None;
        IsRoomAbanded = false;
        opponent = null;
        // A request cancelled while in flight leaves the room it just joined.
        if (canceled)
        {
            PhotonNetwork.LeaveRoom(false);
            return;
        }

        if (was == Pending.Resume || was == Pending.Rejoin)
        {
            // A bot game stored its bot's name; seating it again fills the second seat before the
            // player count is checked.
            string bot = PlayerPrefs.GetString(KEY_PREV_BOT, string.Empty);
            if (bot != string.Empty)
                SeatBot(bot);
            CancelInvoke("LoadGame");
            if (ValidateRoomWithPlayerCount())
            {
                // A start shows "loading previous room" a moment first; a rejoin after a drop loads at once.
                if (was == Pending.Resume) Invoke("LoadGame", LOAD_DELAY);
                else LoadGame();
            }
            else
            {
                // The opponent has left this game for good: nothing to come back to.
                PhotonNetwork.LeaveRoom(false);
                // Pending is put back so the call handles this as a failed resume or rejoin,
                // forgetting the room.
                pending = was;
                OnPhotonJoinRoomFailed(null);
            }
            return;
        }

        // Only a quick-match room waits for a bot; a custom room waits without one.
        quickRoom = was == Pending.QuickMatch;
        WaitOrLoad();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // During a game only the cached player changes; before it, the seats are checked again.
        opponent = newPlayer;
        if (!inGame)
            WaitOrLoad();
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (inGame)
        {
            IsRoomAbanded = true;
            if (OnPhotonRoomAbanded != null)
                OnPhotonRoomAbanded();
        }
        else
        {
            // Left before the game loaded: wait on for another.
            WaitOrLoad();
        }
    }

    /// <summary>
    /// With both players in, scene Game loads shortly (the waiting screen shows the opponent first);
    /// alone in a quick match room, the bot comes after a wait.
    /// </summary>
    void WaitOrLoad()
    {
        // Both timers go first, so at most one is pending. If the second player joins at t and
        // leaves at t + 1, the load due at t + 1.5 is cancelled and a quick room's 10 s bot wait
        // starts again.
        CancelInvoke("SeatBotIfAlone");
        CancelInvoke("LoadGame");
        if (ValidateRoomWithPlayerCount())
            Invoke("LoadGame", LOAD_DELAY);
        else if (quickRoom)
            Invoke("SeatBotIfAlone", BOT_WAIT);
    }

    void SeatBotIfAlone()
    {
        // Nothing happens when the room was left or an opponent came during the wait; the closed
        // room takes no one after the bot.
        if (!PhotonNetwork.inRoom || ValidateRoomWithPlayerCount())
            return;
        PhotonNetwork.room.IsOpen = false;
        SeatBot(botNames[Random.Range(0, botNames.Length)]);
    }

    void SeatBot(string name)
    {
        IsBotGame = true;
        PhotonPlayer bot = PhotonNetwork.SeatBot(name);
        // The bot is always ready to rematch.
        bot.SetCustomProperties(new Hashtable { { "PR", true } });
    }

    void LoadGame()
    {
        if (!PhotonNetwork.inRoom)
            return;
        inGame = true;
        // A started game takes no one else, also after a player has left it.
        PhotonNetwork.room.IsOpen = false;
        PlayerPrefs.SetString(KEY_PREV_ROOM, PhotonNetwork.room.Name);
        // The bot's name is stored only for bot games; the empty string tells OnJoinedRoom there
        // is no bot to seat.
        PlayerPrefs.SetString(KEY_PREV_BOT, IsBotGame ? GetOpponentPlayer().NickName : string.Empty);
        SceneManager.LoadScene("Game");
    }
    #endregion

    #region RoomData
    public bool ValidateRoomWithPlayerCount()
    {
        return PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers;
    }

    /// <summary>
    /// The other player of the room, still known after he has left it.
    /// </summary>
    public PhotonPlayer GetOpponentPlayer()
    {
        // With two players in the room the next one is the other; alone, GetNext gives null and
        // the cached player is returned, which stays null if no opponent was ever seen.
        PhotonPlayer next = PhotonNetwork.player.GetNext();
        if (next != null)
            opponent = next;
        return opponent;
    }

    public void SetRoomCustomProperty(Hashtable data)
    {
        // Room properties are set only while in a room; player properties are set in any case.
        if (PhotonNetwork.inRoom)
            PhotonNetwork.room.SetCustomProperties(data);
    }

    public void SetPlayerCustomProperty(Hashtable data)
    {
        PhotonNetwork.player.SetCustomProperties(data);
    }

    /// <summary>
    /// A new round: the round's keys go and WD tells every client to reload; CS, GT and the win
    /// counts stay.
    /// </summary>
    public void WipeRoomCustomProperty()
    {
        SetRoomCustomProperty(new Hashtable { { "GD", null }, { "WG", null }, { "WP", null }, { "TP", null }, { "ST", null }, { "WD", true } });
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (OnRoomCustomPropertyChanged != null)
            OnRoomCustomPropertyChanged(propertiesThatChanged);
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if (OnPlayerCustomPropertyChanged != null)
            OnPlayerCustomPropertyChanged((PhotonPlayer)playerAndUpdatedProps[0], (Hashtable)playerAndUpdatedProps[1]);
    }
    #endregion
}
