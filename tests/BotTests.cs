using System.Linq;
using ExitGames.Client.Photon;
using Xunit;

public class BotTests
{
    /// <summary>
    /// Ann in a bot game, the bot's wait cut short: it comes at once rather than after the search.
    /// </summary>
    internal static void BotGame()
    {
        Harness.SignUp("ann", "Ann");
        Harness.Play("press UIController.PlayGame", "wait 0.5");
        NMPhoton.Instance.CancelInvoke("SeatBotIfAlone");
        NMPhoton.Instance.Invoke("SeatBotIfAlone", 0);
        Harness.Until("Round:1", 6);
        Harness.Play("wait 1");
    }

    /// <summary>
    /// Puts a position on the fresh board (".", "O" Ann's, "X" the bot's) and publishes it as a move
    /// would, with the turn given to the bot or to Ann, and a result when over.
    /// </summary>
    internal static void SetBoard(string board, bool botsTurn, bool over = false)
    {
        Grid grid = Harness.Find<Grid>();
        for (int i = 0; i < 9; i++)
            grid.arraySqaures[i].UpdateSpriteTo((SquareState)".OX".IndexOf(board[i]), null);
        PhotonPlayer turn = botsTurn ? PhotonNetwork.player.GetNext() : PhotonNetwork.player;
        Hashtable move = new Hashtable { { "GD", grid.GetGridData() }, { "TP", turn.ID }, { "ST", (float)PhotonNetwork.ServerTimestamp } };
        if (over)
            move.Add("WP", 0);
        NMPhoton.Instance.SetRoomCustomProperty(move);
    }

    static string Board()
    {
        return string.Concat(Harness.Find<Grid>().arraySqaures.Select(s => ".OX"[(int)s.squareState]));
    }

    [Fact]
    public void BotGameFromPlayToResultAndRematch()
    {
        Harness.SignUp("ann", "Ann");
        string seen = Harness.Play("press UIController.PlayGame");
        for (int i = 0; i < 64 && !seen.Contains("Round:1"); i++)
            seen += Harness.Play("wait 0.25", "show");
        string bot = PhotonNetwork.player.GetNext().NickName;
        Assert.True(NMPhoton.IsBotGame);
        Assert.Contains("textOpponentPlayerName: " + bot, seen);
        Assert.Contains("OpponentIconName: " + bot, seen);
        Assert.Contains("textPoints: 40", Harness.Play("show"));

        GameManagerTTT game = Harness.Find<GameManagerTTT>();
        string screen = "";
        for (int i = 0; i < 80 && !screen.Contains("[ResultScreen]"); i++)
        {
            if (game.isMyTurn && !game.IsGameOver)
                Harness.Play("tap " + Board().IndexOf('.'));
            screen = Harness.Play("wait 0.5", "show");
        }
        Assert.Contains("OpponentDetailPlayerName: " + bot, screen);
        Assert.Contains("textOpponentRematchStatus: " + bot + " is ready to rematch", screen);
        Assert.True(Board().Count(c => c == 'X') >= 2);

        bool won = game.GetGameResult() == GameResult.Win;
        Assert.Contains("Round:2", Harness.Play("press UIResultScreen.ReMatchTheGameButton") + Harness.Until("Round:2", 5));
        Assert.Equal(won ? PhotonNetwork.player.ID : PhotonNetwork.player.GetNext().ID, (int)PhotonNetwork.room.CustomProperties["CS"]);
    }

    [Theory]
    [InlineData("XX.OO...O", true, false, "XXXOO...O")] // takes its winning move rather than blocking
    [InlineData("XO.OO..X.", true, false, "XO.OOX.X.")] // blocks Ann's line
    [InlineData("XO.OO..X.", false, false, "XO.OO..X.")] // not on Ann's turn
    [InlineData("XO.OO..X.", true, true, "XO.OO..X.")] // not after the game is over
    public void BotMovesByItsRules(string board, bool botsTurn, bool over, string expected)
    {
        BotGame();
        SetBoard(board, botsTurn, over);
        Harness.Play("wait 3");
        Assert.Equal(expected, Board());
    }
}
