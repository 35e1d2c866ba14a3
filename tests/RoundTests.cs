// A round: this device and a host process matched on the server play to a win, a draw, a
// rematch and a leave; the rules run in this device's room, where Bob sits idle and his moves are set
// in the room.
using System;
using System.Diagnostics;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Upper-cases the first letter of a device name to give the player name, so "ann" shows as
    /// "Ann". An empty string throws, because device[0] does not exist.
    /// </summary>
    static string Name(string device)
    {
        return char.ToUpper(device[0]) + device.Substring(1);
    }

    /// <summary>
    /// The other device's screens, the last one last.
    /// </summary>
    static string[] Quit(Process device)
    {
        // After "quit", the device's whole output is split on the screen marker. Element 0 is the
        // text before the first screen, so callers find the first shown screen at index 1.
        Harness.Send(device, "quit");
        return Harness.Output(device).Split("--- screen");
    }

    /// <summary>
    /// This device (the master, so first and circle) and the other, both new users, in scene Game.
    /// </summary>
    static Process Match(string me, string other)
    {
        // The other device starts already pressing Play, while this one presses only after its
        // menu shows the online count. Round:1 is then awaited with a limit of 20, and the
        // still-running other process is returned so moves can be sent to it.
        Harness.SignUp(me, Name(me));
        Process device = Harness.Device(other, Name(other), "press UIController.PlayGame");
        Harness.Until("ONLINE PLAYERS: 8");
        Harness.Play("press UIController.PlayGame");
        Assert.Contains("Round:1", Harness.Until("Round:1", 20));
        return device;
    }

    /// <summary>
    /// The moves in turn, this device's first; each waits for the other's mark to come in.
    /// </summary>
    static void Turns(Process other, string me, params string[] moves)
    {
        // Even indices are this device's moves and odd ones are the other's. With "tap 4", "tap
        // 0", "tap 8", this device taps 4, "tap 0" goes to the other process at once, and this
        // device waits for its own turn line before tapping 8.
        for (int i = 0; i < moves.Length; i++)
        {
            if (i % 2 == 1)
            {
                // The other's move is sent without waiting; the next even move's wait for the turn
                // line is what keeps the order.
                Harness.Send(other, moves[i]);
                continue;
            }
            // Waiting (limit 5) for this player's turn line means the other's previous mark has
            // arrived before this device taps.
            Harness.Until(Name(me) + "'s turn", 5);
            Harness.Play(moves[i], "wait 0.3");
        }
    }

    [Fact]
    public void ARoundIsPlayedToAWinAndRewardedOnce()
    {
        // Ann starts at 50 points, so paying 10 for the game leaves the 40 checked below.
        Process bob = Match("ann", "bob");
        string screen = Harness.Until("Ready!", 5);
        foreach (string text in new[] { "textReady: Ready! <size=50>Your Turn", "textPlayerTurnName: Ann's turn",
            "MineIconName: Ann", "OpponentIconName: Bob", "OpponentIconWinCount: Win:0", "textPoints: 40" })
            Assert.Contains(text, screen);
        Assert.Equal(SquareState.circle, Harness.Find<GameManagerTTT>().localPlayerSign);
        // The turn timer's fill must be neither empty nor full.
        Assert.InRange(Harness.Find<UIController>().imageTurnTime.fillAmount, 0.01f, 0.9f);

        // Squares are numbered row by row from 0. Bob's second move first drags a mark off the
        // board, then drags onto square 1. The moves leave O at 0, 2, 4, 6 and X at 1, 3, 8, so
        // Ann's last tap on 2 completes the 2-4-6 diagonal and the board reads OXO/XO./O.X.
        Turns(bob, "ann", "tap 4", "show\ndrag 0 off\nwait 0.3\nshow\ndrag 0 1", "tap 0", "tap 8", "tap 6", "tap 3", "tap 2");
        screen = Harness.Play("wait 3.5", "show");
        Harness.Send(bob, "wait 2", "show");

        // Splitting on the coin sound and skipping the leading piece leaves one piece per
        // occurrence, so exactly one reward sound must have played.
        Assert.Single(screen.Split("Play MultiCoins").Skip(1));
        // 70 is the 40 left after the entry cost plus a 30 win reward.
        foreach (string text in new[] { "textResultStatus: You Win", "LocalDetailPlayerName: Ann", "LocalDetailWinRound: Win:1",
            "LocalDetailWinLogo: Winner", "OpponentDetailWinRound: Win:0", "textPoints: 70", "OXO\nXO.\nO.X" })
            Assert.Contains(text, screen);
        Grid grid = Harness.Find<Grid>();
        // Square 1 is an X outside the winning line and ends fully transparent, while square 4 is
        // in the line and stays opaque.
        Assert.Equal(0, grid.arraySqaures[1].GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, grid.arraySqaures[4].GetComponent<SpriteRenderer>().color.a);

        string[] screens = Quit(bob);
        // Bob's first two shows, before and after dragging off the board, both contain only Ann's
        // centre mark, so the dragged-off mark was not placed.
        Assert.Contains("Bob's turn", screens[1]);
        Assert.Contains("...\n.O.\n...", screens[1]);
        Assert.Contains("...\n.O.\n...", screens[2]);
        // Bob's last screen shows his loss, and his points stay at 40 after paying 10.
        foreach (string text in new[] { "textResultStatus: You Lose", "OpponentDetailWinLogo: Winner", "OpponentDetailWinRound: Win:1",
            "LocalDetailWinRound: Win:0", "textPoints: 40", "-   10", "OXO\nXO.\nO.X" })
            Assert.Contains(text, screens.Last());
    }

    [Fact]
    public void AFullBoardWithNoLineIsADrawOnBoth()
    {
        Process bob = Match("ann", "bob");
        // O takes 0, 8, 7, 2, 3 and X takes 4, 1, 6, 5. That fills all nine squares (OXO/OXX/XOO)
        // with no three in a row.
        Turns(bob, "ann", "tap 0", "tap 4", "tap 8", "tap 1", "tap 7", "tap 6", "tap 2", "tap 5", "tap 3");
        Harness.Send(bob, "wait 2.5", "show");
        string screen = Harness.Until("textResultStatus", 5);
        Assert.Contains("textResultStatus: Draw", screen);
        Assert.Contains("OXO\nOXX\nXOO", screen);
        // Quit's last screen is Bob's show after his wait, so both sides report the draw.
        Assert.Contains("textResultStatus: Draw", Quit(bob).Last());
    }

    [Fact]
    public void ARematchStartsRoundTwoWithTheWinnerAndBothPayAgain()
    {
        Process bob = Match("ann", "bob");
        // Ann's marks on 0, 1, 2 complete the top row on her third move.
        Turns(bob, "ann", "tap 0", "tap 3", "tap 1", "tap 4", "tap 2");
        Harness.Until("You Win", 6);
        // After only Ann presses rematch, her screen shows that she is waiting for Bob.
        Assert.Contains("Waiting for Bob", Harness.Play("wait 0.5", "press UIResultScreen.ReMatchTheGameButton", "wait 0.5", "show"));
        Harness.Send(bob, "show", "press UIResultScreen.ReMatchTheGameButton", "wait 1.5", "show");

        // Round 2 starts on an empty board with the winner, Ann, to move.
        string screen = Harness.Until("Round:2", 5);
        Assert.Contains("...\n...\n...", screen);
        Assert.Contains("Ann's turn", screen);
        // 60 is Ann's 70 after her win less another 10 entry; Bob's 30 below is his 40 less 10.
        Assert.Contains("textPoints: 60", Harness.Until("textPoints: 60", 3));
        string[] screens = Quit(bob);
        // Bob's show before his own press is the second-to-last screen and already carries Ann's
        // rematch notice.
        Assert.Contains("Ann is ready to rematch", screens[^2]);
        Assert.Contains("Round:2", screens[^1]);
        Assert.Contains("textPoints: 30", screens[^1]);
    }

    [Fact]
    public void LeavingARoundGivesTheOtherTheWinAfterTheCountdown()
    {
        // Bob loses round 1, so round 2's abandoned win is not the last result shown again.
        Process ann = Match("bob", "ann");
        // Bob, on this device and first, taps 0, 1, 8 while Ann completes the middle row 3, 4, 5.
        // Ann therefore wins round 1 and starts round 2.
        Turns(ann, "bob", "tap 0", "tap 3", "tap 1", "tap 4", "tap 8", "tap 5");
        Harness.Until("You Lose", 6);
        Harness.Play("press UIResultScreen.ReMatchTheGameButton");
        Harness.Send(ann, "press UIResultScreen.ReMatchTheGameButton");
        Harness.Until("Round:2", 5);
        // Ann leaves on Bob's turn; his turn then runs out with no one left to pass it to.
        Harness.Send(ann, "wait 0.5", "tap 4", "wait 0.5", "key escape", "wait 0.5", "show", "press UIController.CancelQuitRunningGameUI", "wait 0.5", "show",
            "key escape", "wait 0.5", "press UIController.OnQuitRunningGameUI", "wait 1.5", "show");

        // Bob first sees the abandoned popup with its countdown, then the result screen with his
        // win.
        string screen = Harness.Until("You will win in", 8);
        Assert.Contains("[GameAbandedPopUp]", screen);
        screen = Harness.Until("[ResultScreen]", 6);
        Assert.Contains("textResultStatus: You Win", screen);
        Assert.Contains("Ann has left the game", screen);
        // With the other player gone, the rematch button is not interactable, and ten more seconds
        // on the result screen must log no exception.
        Assert.False(Harness.Find<UIResultScreen>().rematchButton.IsInteractable());
        Assert.DoesNotContain("Exception", Harness.Play("wait 10"));
        Harness.Play("key escape");
        Assert.Contains("[MainMenu]", Harness.Until("[MainMenu]", 5));

        string[] screens = Quit(ann);
        // Ann's first escape opens the quit popup and cancel closes it; the second escape plus the
        // quit button take her to the main menu.
        Assert.Contains("[QuitRunningGamePopUp]", screens[^3]);
        Assert.DoesNotContain("[QuitRunningGamePopUp]", screens[^2]);
        Assert.Contains("[MainMenu]", screens[^1]);
    }

    [Fact]
    public void ATimedOutTurnPassesAlsoFromAPlayerWhoseProgramEnded()
    {
        // Bob's program ends right after the match, so his turns can only pass by running out.
        Quit(Match("ann", "bob"));
        Harness.Play("tap 4");
        // Ann's tap hands the turn to Bob. With room property TD set to 2f, the turn then moves
        // back to Ann and on to Bob again, each within a limit of 5.
        NMPhoton.Instance.SetRoomCustomProperty(new Hashtable { { "TD", 2f } });
        Assert.Contains("Bob's turn", Harness.Play("show"));
        Assert.Contains("Ann's turn", Harness.Until("Ann's turn", 5));
        Assert.Contains("Bob's turn", Harness.Until("Bob's turn", 5));
    }
}

public class RoundRuleTests
{
    /// <summary>
    /// Bob is kept across tests so the room is built only once. NewRound rebuilds it when Bob is
    /// null or no longer in the player list.
    /// </summary>
    static PhotonPlayer bob;

    static void Set(string key, object value)
    {
        NMPhoton.Instance.SetRoomCustomProperty(new Hashtable { { key, value } });
    }

    static object Room(string key)
    {
        return PhotonNetwork.room.CustomProperties[key];
    }

    /// <summary>
    /// A new round of Ann's room, Ann first; the room is made once: hidden, with Bob seated by the
    /// bot seat but not as a bot game, so nothing plays for him.
    /// </summary>
    static GameManagerTTT NewRound()
    {
        if (bob == null || !PhotonNetwork.playerList.Contains(bob))
        {
            Harness.SignUp("ann", "Ann");
            // A fresh 32-hex-digit name from Guid format "N" gives each room made here its own
            // name.
            PlayerPrefs.SetString("ROOMNAME", Guid.NewGuid().ToString("N"));
            NMPhoton.Instance.PNCreateCustomRoom();
            Harness.Play("wait 0.5");
            bob = PhotonNetwork.SeatBot("Bob");
            Harness.Until("Round:1");
        }
        // CS is set to Ann's ID before the wipe. The rematch test reads CS back as the starting
        // player's ID.
        Set("CS", PhotonNetwork.player.ID);
        NMPhoton.Instance.WipeRoomCustomProperty();
        Harness.Play("wait 2");
        return Harness.Find<GameManagerTTT>();
    }

    /// <summary>
    /// The marks come in as the board says (O Ann's, X Bob's), then Ann taps the square.
    /// </summary>
    static void TapOn(string board, int square)
    {
        // Each board character maps to its index in ".OX", so '.' is 0, 'O' is 1 and 'X' is 2;
        // "OO.X....." becomes {1,1,0,2,0,0,0,0,0}. Any other character gives -1, which the cast
        // turns into 255.
        Set("GD", board.Select(c => (byte)".OX".IndexOf(c)).ToArray());
        Harness.Play("tap " + square, "wait 0.2");
    }

    /// <summary>
    /// In each case Ann's O is one short of a line, with an X elsewhere, and her tap completes it.
    /// WG must hold the squares in the listed order, such as {4,0,8} for the diagonal finished at
    /// 0, because array equality compares order.
    /// </summary>
    [Theory]
    [InlineData("OO.X.....", 2, new byte[] { 0, 1, 2 })]
    [InlineData("...OO.X..", 5, new byte[] { 3, 4, 5 })]
    [InlineData("X.....OO.", 8, new byte[] { 6, 7, 8 })]
    [InlineData("O..O....X", 6, new byte[] { 0, 3, 6 })]
    [InlineData("XO.....O.", 4, new byte[] { 1, 4, 7 })]
    [InlineData("..O..OX..", 8, new byte[] { 2, 5, 8 })]
    [InlineData(".X..O...O", 0, new byte[] { 4, 0, 8 })]
    [InlineData("..OX..O..", 4, new byte[] { 2, 4, 6 })]
    public void EachLineWins(string board, int square, byte[] line)
    {
        NewRound();
        TapOn(board, square);
        Assert.Equal(PhotonNetwork.player.ID, Room("WP"));
        Assert.Equal(line, Room("WG"));
    }

    [Fact]
    public void ANinthMoveThatMakesALineIsAWinNotADraw()
    {
        NewRound();
        // O at 0, 2, 4 and X at 1, 3, 5, 6, 7 leave only square 8 free. Tapping it fills the board
        // and also makes the 0-4-8 diagonal, which must count as Ann's win.
        TapOn("OXOXOXXO.", 8);
        Assert.Equal(PhotonNetwork.player.ID, Room("WP"));
        Assert.Contains("textResultStatus: You Win", Harness.Until("textResultStatus", 4));
    }

    [Fact]
    public void AMoveOnATakenSquareOrOutOfTurnIsRefused()
    {
        NewRound();
        // Square 0 already holds Bob's X, so Ann's tap leaves it a cross, and TP stays Ann's ID.
        TapOn("X........", 0);
        Grid grid = Harness.Find<Grid>();
        Assert.Equal(SquareState.cross, grid.arraySqaures[0].squareState);
        Assert.Equal(PhotonNetwork.player.ID, Room("TP"));

        // With TP set to Bob, a tap on an empty square shows the wait message and leaves the
        // square None.
        Set("TP", bob.ID);
        Assert.Contains("Wait for your turn!", Harness.Play("tap 1", "show"));
        Assert.Equal(SquareState.None, grid.arraySqaures[1].squareState);
    }

    [Theory]
    [InlineData(true, "Ann")]
    [InlineData(false, "Bob")]
    public void TheRematchIsStartedByTheWinnerOrAfterADrawByTheOther(bool annWins, string first)
    {
        GameManagerTTT game = NewRound();
        int round = game.GameCount;
        // Ann's ID in WP is her win and 0 is the draw case; Bob is marked ready with PR.
        // ReMatchTheGame must raise GameCount by one and put the starter in CS: Ann after her win,
        // Bob after the draw.
        Set("WP", annWins ? PhotonNetwork.player.ID : 0);
        bob.SetCustomProperties(new Hashtable { { "PR", true } });
        Harness.Play("wait 0.5");
        game.ReMatchTheGame();
        Harness.Play("wait 0.5");
        Assert.Equal(round + 1, game.GameCount);
        Assert.Equal(first, PhotonPlayer.Find((int)Room("CS")).NickName);
    }

    [Fact]
    public void TheRewardIsPaidOnceForOneGameCode()
    {
        NewRound();
        int points = PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT);
        // The second call with the same code "room" and 1 pays nothing; only the new count 2 pays
        // a second reward.
        GameManagerTTT.OnGameWonByLocatPlayer("room", 1);
        GameManagerTTT.OnGameWonByLocatPlayer("room", 1);
        Harness.Play("wait 0.5");
        Assert.Equal(points + UIPointManager.SINGLE_GAME_REWARD, PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT));
        GameManagerTTT.OnGameWonByLocatPlayer("room", 2);
        Harness.Play("wait 0.5");
        Assert.Equal(points + 2 * UIPointManager.SINGLE_GAME_REWARD, PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT));
    }
}
