// What the scene files and the Inspector would hold: the objects of scenes "Menu" and "Game" with
// every reference the scripts read, blank placeholder art, one blank clip per SoundName, and the
// screens and popups inactive until shown.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    // The buttons whose On Click list calls a method, by "Type.Method": `press` goes through them.
    public static readonly Dictionary<string, Button> Wired = new Dictionary<string, Button>();

    /// <summary>
    /// Dispatches on the exact scene name, so any other name, including one in different case or
    /// null, builds nothing. Wired is not cleared here. Entries from an earlier Menu build stay,
    /// and a later build replaces any entry with the same key.
    /// </summary>
    public static void Build(string scene)
    {
        if (scene == "Menu")
            BuildMenu();
        else if (scene == "Game")
            BuildGame();
    }

    #region Menu
    /// <summary>
    /// Each component's fields are set right after AddComponent. On an active object Unity has
    /// already run Awake by then, so these references are in place only from Start onward.
    /// </summary>
    static void BuildMenu()
    {
        Camera();
        Background();

        // Each manager gets its own root object. GPManager's Awake keeps its object across loads
        // and destroys any second one.
        Obj("NMPhoton").AddComponent<NMPhoton>();
        Obj("GPManager").AddComponent<GPManager>();
        Obj("AdManager").AddComponent<AdManager>();
        Sound();

        EscapeButtonManager escape = Obj("EscapeButtonManager").AddComponent<EscapeButtonManager>();
        // This is an outer popup: the popup object starts inactive and its panel active, so
        // ShowPopUpMenu alone makes it visible.
        escape.uiQuitTheGameMenu = PopUp<UIPopUp>("QuitTheGamePopUp", escape.transform);
        Text("textQuit", escape.uiQuitTheGameMenu.popuop, "Do you want to quit?");

        UIProcessing processing = Obj("UIProcessing").AddComponent<UIProcessing>();
        // ProcessingUI starts hidden. BlockPanel and the message text sit inside it, so showing
        // ProcessingUI shows both.
        processing.processingUI = Obj("ProcessingUI", processing.transform, false);
        processing.blockPanel = Add<Image>("BlockPanel", processing.processingUI.transform);
        processing.messageText = Text("textProcessing", processing.processingUI.transform);

        // Kept across scenes with no single-instance guard, so it is made on the first load only.
        if (UnityEngine.Object.FindObjectOfType<UIPointManager>() == null)
            Points();

        // The controller's own transform is the parent of every screen and popup below, so they
        // hang under one root in build order.
        UIController ui = Obj("UIController").AddComponent<UIController>();
        Transform canvas = ui.transform;
        // Screen makes the object inactive, so it stays hidden until it is turned on.
        ui.nameScreen = Screen<UINameScreen>("NameScreen", canvas);
        Text("textEnterName", ui.nameScreen.transform, "Enter your name");
        ui.inputFieldName = Input("inputFieldName", ui.nameScreen.transform);

        ui.menuScreen = Screen<UIMainMenu>("MainMenu", canvas);
        ui.textWelcomPlayer = Text("textWelcomPlayer", ui.menuScreen.transform);
        ui.textPlayerWins = Text("textPlayerWins", ui.menuScreen.transform);
        ui.textOnlinePlayerCount = Text("textOnlinePlayerCount", ui.menuScreen.transform);
        // The button gets the listener on its onClick and is stored in Wired. The key is the
        // listener target's type name plus the method name, here "UIController.ShowSettingMenu".
        Button("SettingButton", ui.menuScreen.transform, null, ui.ShowSettingMenu);
        Button("LeaderboardButton", ui.menuScreen.transform, null, ui.ShowLoeaderloardMenu);
        Button("HelpButton", ui.menuScreen.transform, null, ui.ShowHelpMenu);

        ui.loadingPrevScreen = Screen<UIScreen>("LoadingPreviousRoom", canvas);
        Text("textLoadingPrevious", ui.loadingPrevScreen.transform, "Loading previous room...");
        ui.failedToLoadPrecScreen = Screen<UIScreen>("FailedToLoadPreviousRoom", canvas);
        Text("textFailedPrevious", ui.failedToLoadPrecScreen.transform, "Failed to load previous room");

        ui.waitingForPlayerScreen = Screen<UIWaitingForPlayer>("WaitingForPlayer", canvas);
        ui.waitingForPlayerScreen.localPlayerName = Text("textLocalPlayerName", ui.waitingForPlayerScreen.transform);
        ui.waitingForPlayerScreen.opponetPlayerName = Text("textOpponentPlayerName", ui.waitingForPlayerScreen.transform);
        // The cancel button is stored on the screen but gets no listener here.
        ui.waitingForPlayerScreen.cancelButton = Button("CancelButton", ui.waitingForPlayerScreen.transform);

        UIPlayWithFriends friends = PopUp<UIPlayWithFriends>("PlayWithFriends", canvas);
        // Inner popups start with their objects active and their panels hidden. UIPlayWithFriends
        // can therefore swap the CreateRoom and JoinRoom panels with ShowPopUp and HidePopUp while
        // the outer popup stays open.
        friends.createPWFScreen = PopUp<UIPopUp>("CreateRoom", friends.transform, true);
        friends.textRoomCode = Text("textRoomCode", friends.createPWFScreen.popuop);
        friends.joinPWFScreen = PopUp<UIPopUp>("JoinRoom", friends.transform, true);
        friends.inputFieldRoomCode = Input("inputFieldRoomCode", friends.joinPWFScreen.popuop);
        ui.playWithFriendsScreen = friends;

        ui.uiSettingMenu = PopUp<UISettingMenu>("SettingMenu", canvas);
        // With a toggle key the button gets two state sprites, here "MusicButtonOn" then
        // "MusicButtonOff". The key itself is kept on PrefButtonToggleKey.
        Button("MusicButton", ui.uiSettingMenu.popuop, "SOUNDON", ui.uiSettingMenu.ToggleMusic);
        Button("FxSoundButton", ui.uiSettingMenu.popuop, "FXON", ui.uiSettingMenu.ToggleFxSound);
        Button("ChangeNameButton", ui.uiSettingMenu.popuop, null, ui.uiSettingMenu.ShowChangeNameMenu);
        // This popup is nested in the setting popup and is inner, so its object is active and only
        // its panel needs showing.
        ui.uiSettingMenu.changeNameMenu = PopUp<UIPopUp>("ChangeNameMenu", ui.uiSettingMenu.transform, true);
        ui.uiSettingMenu.inputName = Input("inputName", ui.uiSettingMenu.changeNameMenu.popuop);
        Button("OkButton", ui.uiSettingMenu.changeNameMenu.popuop, null, ui.uiSettingMenu.ChangeName);

        ui.uiLeaderboardMenu = PopUp<UILeaderboardMenu>("LeaderboardMenu", canvas);
        // One row template sits under the leaderboard panel. Its texts are set on the same object
        // after it is stored, so playerCell holds them.
        ReuseScroller.MyCell cell = Add<ReuseScroller.MyCell>("PlayerCell", ui.uiLeaderboardMenu.popuop);
        ui.uiLeaderboardMenu.playerCell = cell;
        // Both CloseButtons are wired under different keys,
        // "UILeaderboardMenu.HideLeaderboardMenu" and "UIHelpMenu.HideHelpMenu", so neither
        // replaces the other in Wired.
        Button("CloseButton", ui.uiLeaderboardMenu.popuop, null, ui.uiLeaderboardMenu.HideLeaderboardMenu);
        cell.textRank = Text("textRank", cell.transform);
        cell.textName = Text("textName", cell.transform);
        cell.textWins = Text("textWins", cell.transform);

        ui.uiHelpMenu = PopUp<UIHelpMenu>("HelpMenu", canvas);
        Text("textHelp", ui.uiHelpMenu.popuop, "Place three of your signs in a row to win");
        Button("CloseButton", ui.uiHelpMenu.popuop, null, ui.uiHelpMenu.HideHelpMenu);
        ui.uiNoEnoughPoints = NoEnoughPoints(canvas);

        Blend();

        UILoading loading = Obj("UILoading").AddComponent<UILoading>();
        loading.blockPanel = Screen<UIScreen>("LoadingBlockPanel", loading.transform);
        loading.loadingText = Text("textLoading", loading.blockPanel.transform);

        UISpinButton spin = Obj("UISpinButton").AddComponent<UISpinButton>();
        // The toggle key "SPINTYPEFREE" gives the button "SpinButtonOn" and "SpinButtonOff"
        // sprites. No listener is added, and the button is then hidden together with its label.
        spin.spinButton = Button("SpinButton", spin.transform, "SPINTYPEFREE");
        Text("textSpinButton", spin.spinButton.transform, "SPIN");
        spin.spinButton.gameObject.SetActive(false);
        UISpinWheelOfCoins wheel = PopUp<UISpinWheelOfCoins>("SpinWheelOfCoins", spin.transform);
        // Obj always creates a RectTransform, so GetComponent finds one here and on the collect
        // button.
        wheel.spinWheel = Obj("SpinWheel", wheel.popuop).GetComponent<RectTransform>();
        wheel.collectButton = Button("CollectButton", wheel.popuop).GetComponent<RectTransform>();
        wheel.startParticalSystem = Add<ParticleSystem>("Stars", wheel.popuop);
        spin.uiSpinWheelOfCoins = wheel;
    }

    static void Points()
    {
        // A root object, made only when the check before the call finds none.
        UIPointManager pointManager = Obj("UIPointManager").AddComponent<UIPointManager>();
        UICoinCollector coins = Add<UICoinCollector>("UICoinCollector", pointManager.transform);
        // The coin background and the coin template start inactive. prefCoin keeps the coin's
        // RectTransform, not its Image.
        coins.backroundPanel = Add<Image>("CoinBackground", coins.transform, false);
        coins.prefCoin = Add<Image>("Coin", coins.transform, false).rectTransform;
        coins.MainCointIconPosition = Obj("CoinIcon", pointManager.transform).GetComponent<RectTransform>();
        UIPointText pointText = Add<UIPointText>("UIPointText", pointManager.transform);
        pointText.pointsText = Text("textPoints", pointText.transform);
        pointText.pointsAddText = Text("textPointsAdd", pointText.transform);
    }

    /// <summary>
    /// All six AudioSources share one object: four for effects and two for music.
    /// </summary>
    static void Sound()
    {
        GameObject go = Obj("SoundManager");
        SoundManager sound = go.AddComponent<SoundManager>();
        sound.audioSourceFX1 = go.AddComponent<AudioSource>();
        sound.audioSourceFX2 = go.AddComponent<AudioSource>();
        sound.audioSourceFX3 = go.AddComponent<AudioSource>();
        sound.audioSourceFX4 = go.AddComponent<AudioSource>();
        sound.audioSourceBackgroundMusic1 = go.AddComponent<AudioSource>();
        sound.audioSourceBackgroundMusic2 = go.AddComponent<AudioSource>();
        sound.musicsAndSounds = new MyDictionary();
        // Enum.GetValues lists a value once per name. BackroundLoop has BGM's value, so that value
        // comes up twice, and the ContainsKey check keeps the first clip.
        foreach (SoundName name in Enum.GetValues(typeof(SoundName)))
        {
            // Music clips get 44100 × 30 = 1,323,000 samples, which is 30 seconds of mono at 44100
            // Hz. Every other sound gets 44100 samples, one second.
            bool music = name == SoundName.BGM || name == SoundName.MenuLoop || name == SoundName.ResultLoop;
            if (!sound.musicsAndSounds.ContainsKey(name))
                sound.musicsAndSounds[name] = AudioClip.Create(name.ToString(), 44100 * (music ? 30 : 1), 1, 44100, false);
        }
    }
    #endregion

    #region Game
    /// <summary>
    /// Builds the same camera and background as the menu, then the game managers, the board and the
    /// in-game UI. No button here gets a listener, so Wired gains nothing.
    /// </summary>
    static void BuildGame()
    {
        Camera();
        Background();

        Obj("GameManagerTTT").AddComponent<GameManagerTTT>();
        Obj("GameManagerBot").AddComponent<GameManagerBot>();
        Obj("MySwipe").AddComponent<MySwipe>();

        // The returned Grid is not kept here.
        Grid();

        UIController ui = Obj("UIController").AddComponent<UIController>();
        Transform canvas = ui.transform;

        // Added active, unlike the screens, so the in-game menu shows from the start.
        UIInGameMenu inGame = Add<UIInGameMenu>("InGameMenu", canvas);
        inGame.playerStatics = Obj("PlayerStatics", inGame.transform).GetComponent<RectTransform>();
        inGame.turnStatics = Obj("TurnStatics", inGame.transform).GetComponent<RectTransform>();
        // The highlight sits inside TurnStatics, and its background image sits inside the
        // highlight.
        inGame.turnHighLightsImage = Obj("TurnHighLights", inGame.turnStatics).GetComponent<RectTransform>();
        inGame.turnHighLightsBGImage = Add<Image>("TurnHighLightsBG", inGame.turnHighLightsImage);
        inGame.localPlayerBgImage = Add<Image>("LocalPlayerBG", inGame.playerStatics);
        inGame.opponentPlayerBgImage = Add<Image>("OpponentPlayerBG", inGame.playerStatics);
        inGame.textReady = Text("textReady", inGame.transform);
        inGame.textReady.gameObject.SetActive(false);
        ui.inGameMenu = inGame;

        // Both icons sit under PlayerStatics. Each gets name and win-count texts named after it,
        // e.g. "MineIconName" and "MineIconWinCount".
        ui.mineIcon = Icon("MineIcon", inGame.playerStatics);
        ui.opponentIcon = Icon("OpponentIcon", inGame.playerStatics);
        ui.textPlayerTurnName = Text("textPlayerTurnName", inGame.turnStatics);
        ui.textGameTotalRound = Text("textGameTotalRound", inGame.turnStatics);
        ui.imageTurnTime = Add<Image>("imageTurnTime", inGame.turnStatics);

        // Starts inactive until something turns it on.
        ui.uiWaitYourTurn = Add<UIWaitYoutTurn>("WaitYourTurn", canvas, false);
        Text("textWaitYourTurn", ui.uiWaitYourTurn.transform, "Wait for your turn!");

        ui.winScreen = ResultScreen(canvas);
        ui.quitRunningGameScreen = PopUp<UIPopUp>("QuitRunningGamePopUp", canvas);
        Text("textQuitRunningGame", ui.quitRunningGameScreen.popuop, "Do you want to leave the game?");
        ui.gameAbandedScreen = PopUp<UIPopUp>("GameAbandedPopUp", canvas);
        ui.textAbandedGameCounter = Text("textAbandedGameCounter", ui.gameAbandedScreen.popuop);
        // The same popup as in the menu is made again, because each scene builds its own
        // UIController.
        ui.uiNoEnoughPoints = NoEnoughPoints(canvas);

        Blend();
    }

    /// <summary>
    /// The board with its look for each SquareState and its square prefab.
    /// </summary>
    public static Grid Grid()
    {
        // Built without a RectTransform, as a world object seen by the orthographic camera, unlike
        // the UI objects made by Obj.
        Grid grid = new GameObject("Grid").AddComponent<Grid>();
        // A SquareState's value is the index into this array: 0 empty, 1 circle, 2 cross.
        grid.sqaureProperty = new[]
        {
            new Grid.SquareProperty { squarSprite = Art("empty", 160), squareColour = Color.white },
            new Grid.SquareProperty { squarSprite = Art("circle", 160), squareColour = new Color(0.2f, 0.6f, 1f, 1f) },
            new Grid.SquareProperty { squarSprite = Art("cross", 160), squareColour = new Color(1f, 0.3f, 0.3f, 1f) },
        };
        GameObject square = new GameObject("Square");
        // The template stays inactive, so it never shows or takes clicks. CreateGrid activates
        // each copy it instantiates.
        square.SetActive(false);
        square.AddComponent<SpriteRenderer>().sprite = grid.sqaureProperty[0].squarSprite;
        // 1.6 units matches the 160-pixel sprite at 100 pixels a unit. Grid's 1.7 spacing then
        // leaves a 0.1-unit gap between squares.
        square.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
        grid.squarePrefab = square.AddComponent<Square>();
        return grid;
    }

    static UIPlayerIcon Icon(string name, Transform parent)
    {
        UIPlayerIcon icon = Add<UIPlayerIcon>(name, parent);
        icon.textPlayerName = Text(name + "Name", icon.transform);
        icon.textPlayerWinCount = Text(name + "WinCount", icon.transform);
        return icon;
    }

    static UIResultScreen ResultScreen(Transform canvas)
    {
        // An outer popup, inactive until shown. Every part below sits on its panel.
        UIResultScreen result = PopUp<UIResultScreen>("ResultScreen", canvas);
        Transform panel = result.popuop;
        result.textResultStatus = Text("textResultStatus", panel);
        result.opponentDetailPanel = Detail("OpponentDetail", panel, PlayerType.Opponent);
        result.vsTextPanel = Text("textVs", panel, "VS").rectTransform;
        result.localPlayerDetailPanel = Detail("LocalDetail", panel, PlayerType.Local);
        result.rematchButton = Button("RematchButton", panel);
        // Starts inactive, with its status text inside.
        result.OpponentRematchStatusBg = Obj("OpponentRematchStatus", panel, false);
        result.textOpponentRematchStatus = Text("textOpponentRematchStatus", result.OpponentRematchStatusBg.transform);
        result.startParticalSystem = Add<ParticleSystem>("Stars", panel);
        return result;
    }

    /// <summary>
    /// Fills one player's result block and returns its RectTransform for the result screen's panel
    /// fields.
    /// </summary>
    static RectTransform Detail(string name, Transform parent, PlayerType type)
    {
        UIPlayerResultDetail detail = Add<UIPlayerResultDetail>(name, parent);
        detail.playerType = type;
        // winLogo is the "Winner" text's GameObject, so it can be shown or hidden as a whole.
        detail.winLogo = Text(name + "WinLogo", detail.transform, "Winner").gameObject;
        // Cross art comes first, circle art second.
        detail.bgImages = new[] { Art("crossBG", 100), Art("circleBG", 100) };
        detail.bgImage = Add<Image>(name + "BG", detail.transform);
        detail.PlayerName = Text(name + "PlayerName", detail.transform);
        detail.winRoundText = Text(name + "WinRound", detail.transform);
        return detail.GetComponent<RectTransform>();
    }
    #endregion

    #region Common
    /// <summary>
    /// The MainCamera tag lets Camera.main find it. An orthographic size of 5 shows 10 units of
    /// height, and z -10 places the camera in front of objects at z 0.
    /// </summary>
    static void Camera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        UnityEngine.Camera camera = go.AddComponent<UnityEngine.Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5;
    }

    static void Background()
    {
        GameObject go = new GameObject("Background");
        // 512 pixels at 100 a unit makes the background 5.12 units square.
        go.AddComponent<SpriteRenderer>().sprite = Art("background", 512);
        go.AddComponent<BackroundResizer>();
    }

    static void Blend()
    {
        UIScreenBlend blend = Obj("UIScreenBlend").AddComponent<UIScreenBlend>();
        // The blend image starts inactive.
        blend.blendImage = Add<Image>("BlendImage", blend.transform, false);
    }

    static UINoEnoughPoints NoEnoughPoints(Transform canvas)
    {
        UINoEnoughPoints popUp = PopUp<UINoEnoughPoints>("NoEnoughPoints", canvas);
        Text("textNoEnoughPoints", popUp.popuop, "Not enough points. Watch a video to get more");
        return popUp;
    }

    /// <summary>
    /// Every object made here gets a RectTransform when it is created. SetParent with
    /// worldPositionStays false keeps the default local values, and with no parent the object stays
    /// at the root. The active state is set only after parenting.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component goes on after the active state is set. On an inactive object, its Awake waits
    /// until the object is activated.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Text defaults to an empty string.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI tmp = Add<TextMeshProUGUI>(name, parent);
        tmp.text = text;
        return tmp;
    }

    static TMP_InputField Input(string name, Transform parent)
    {
        return Add<TMP_InputField>(name, parent);
    }

    static T Screen<T>(string name, Transform parent) where T : UIScreen
    {
        // Screens start inactive.
        return Add<T>(name, parent, false);
    }

    /// <summary>
    /// A popup with its background and panel; a panel inside another popup starts with its
    /// object active and its panel hidden.
    /// </summary>
    static T PopUp<T>(string name, Transform parent, bool inner = false) where T : UIPopUp
    {
        // With inner false, the popup object starts inactive and its panel active.
        T popUp = Add<T>(name, parent, inner);
        popUp.backroundPanel = Add<Image>(name + "Background", popUp.transform);
        popUp.popuop = Obj(name + "Panel", popUp.transform, !inner).GetComponent<RectTransform>();
        return popUp;
    }

    /// <summary>
    /// A button; with onClick, wired to that method as its On Click list would be.
    /// </summary>
    static UIButtonExtension Button(string name, Transform parent, string toggleKey = null, UnityAction onClick = null)
    {
        // The Image goes on first and is set as the button's image, which is the graphic the
        // button tints on state changes.
        GameObject go = Obj(name, parent);
        Image image = go.AddComponent<Image>();
        UIButtonExtension button = go.AddComponent<UIButtonExtension>();
        button.image = image;
        button.PrefButtonToggleKey = toggleKey;
        // Without a toggle key the sprite array is empty, not null. With one, it holds the On
        // sprite then the Off sprite.
        button.stateSprites = toggleKey == null ? new Sprite[0] : new[] { Art(name + "On", 100), Art(name + "Off", 100) };
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
            // Example: passing ui.ShowSettingMenu gives the key "UIController.ShowSettingMenu". A
            // later button with the same key replaces the earlier one.
            Wired[onClick.Target.GetType().Name + "." + onClick.Method.Name] = button;
        }
        return button;
    }

    /// <summary>
    /// Blank placeholder art of the given size in pixels (100 pixels a unit).
    /// </summary>
    static Sprite Art(string name, int pixels)
    {
        // The sprite covers the whole texture with its pivot in the center. At 100 pixels a unit,
        // a 160-pixel sprite spans 1.6 units.
        Sprite sprite = Sprite.Create(new Texture2D(pixels, pixels), new Rect(0, 0, pixels, pixels), new Vector2(0.5f, 0.5f), 100f);
        sprite.name = name;
        return sprite;
    }
    #endregion
}
