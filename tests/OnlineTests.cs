// Online rooms through NMPhoton on the Photon stand-in: one device here, others as host processes.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    // What the device printed up to the first line with the text.
    static string Read(Process p, string text)
    {
        // Every line read is kept for the failure message. Lines read here are consumed, so a
        // later Read continues after the match.
        StringBuilder read = new StringBuilder();
        // The line starts empty, so an empty text returns at once without reading.
        for (string line = ""; !line.Contains(text);)
        {
            var next = p.StandardOutput.ReadLineAsync();
            // Each line gets 30 seconds; a null result means the output ended, as when the process
            // exited.
            Assert.True(next.Wait(30000) && next.Result != null, "no " + text + " in:\n" + read);
            read.AppendLine(line = next.Result);
        }
        return read.ToString();
    }

    static void Within(Func<bool> done, float seconds = 10)
    {
        // Polls in 0.1 second steps of game time, then checks once more, so a timeout fails the
        // test.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            Harness.Play("wait 0.1");
        Assert.True(done());
    }

    static string See(string text, float seconds = 15)
    {
        string screen = Harness.Until(text, seconds);
        Assert.Contains(text, screen);
        return screen;
    }

    static string Screen()
    {
        return Harness.Play("show");
    }

    [Fact]
    public void QuickMatchPutsBothInOneGameThatAStartAfterTheEndResumes()
    {
        Harness.SignUp("qa", "Ann");
        // Bob's commands follow his sign-up on standard input, so he starts a quick match and
        // shows his screen twice.
        Process bob = Harness.Device("qb", "Bob", "press UIController.PlayGame", "wait 1", "show", "wait 2", "show");
        Harness.Play("press UIController.PlayGame");
        Assert.Contains("textLocalPlayerName: Ann", See("[WaitingForPlayer]"));
        See("textOpponentPlayerName: Bob");
        Assert.Contains("MineIconName: Ann", See("OpponentIconName: Bob"));
        // Reads Bob's output until he sees Ann as his opponent, showing both are matched in one
        // room.
        string seen = Read(bob, "OpponentIconName: Ann");
        Assert.Contains("textLocalPlayerName: Bob", seen);
        Assert.Contains("textOpponentPlayerName: Ann", seen);
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);

        // Ann moves first (her room), then her program ends and starts again.
        Harness.Play("wait 1", "tap 4");
        See(".O.");
        // A restart keeps the data folder, so the game finds the room it was in and reloads it
        // with Ann's mark still there.
        Harness.Start("qa", true);
        See("Loading previous room...");
        Assert.Contains(".O.", See("OpponentIconName: Bob"));

        // Once more, but she cancels: back on the menu, out of the game, which Bob sees.
        Harness.Start("qa", true);
        See("Loading previous room...");
        string screen = Harness.Play("press UIController.CancelLoadingPreviousRoom", "wait 1", "show");
        Assert.Contains("[MainMenu]", screen);
        Assert.DoesNotContain("[LoadingPreviousRoom]", screen);
        Assert.False(PhotonNetwork.inRoom);
        // Bob waits seven seconds, shows his screen and quits; Output then reads all he printed up
        // to his exit.
        Harness.Send(bob, "wait 7", "show", "quit");
        Assert.Contains("Ann has left the game", Harness.Output(bob));
    }

    [Fact]
    public void FriendsJoinByCode_NotWithAWrongCodeOrIntoAFullRoomOrUnderATakenName()
    {
        Harness.SignUp("fa", "Ann");
        Process bob = Harness.Device("fb", "Bob", "press UIController.ShowPlayWithFriendsUI", "wait 1", "press UIPlayWithFriends.ShowCreatePWFScreen", "wait 1", "show", "press UIPlayWithFriends.ShareRoomCode");
        // Cid first presses join with an empty code box, then with the code x, which matches no
        // room.
        Process cid = Harness.Device("fc", "Cid", "press UIController.ShowPlayWithFriendsUI", "wait 1", "press UIPlayWithFriends.ShowJoinPWFScreen", "wait 1",
            "press UIPlayWithFriends.OnJoinPWFScreen", "wait 1", "show", "type UIPlayWithFriends.inputFieldRoomCode x", "press UIPlayWithFriends.OnJoinPWFScreen", "wait 1", "show");
        string shared = Read(bob, "[share]");
        string code = Regex.Match(shared, @"\[share\] (\d+) Use this code to play with Bob").Groups[1].Value;
        Assert.Contains("textRoomCode: " + code, shared);

        string empty = Read(cid, "(input)");
        Assert.Contains("[JoinRoom]", empty);
        Assert.DoesNotContain("Can't find room", empty);
        Assert.Contains("textProcessing: Can't find room. Double check a code", Read(cid, "(input): x"));

        int createFailed = 0, joinFailed = 0;
        // The failure events are static, so these counters are unhooked in finally to keep later
        // tests from firing them.
        NMPhoton.PNVoid onCreate = () => createFailed++, onJoin = () => joinFailed++;
        NMPhoton.OnPhotonCustomRoomCreateFailed += onCreate;
        NMPhoton.OnPhotonCustomRoomJoinFailed += onJoin;
        try
        {
            // Ann tries to create a room under Bob's code, which is already taken, so exactly one
            // create failure must come.
            PlayerPrefs.SetString("ROOMNAME", code);
            NMPhoton.Instance.PNCreateCustomRoom();
            Within(() => createFailed == 1);

            Harness.Send(cid, "type UIPlayWithFriends.inputFieldRoomCode " + code, "press UIPlayWithFriends.OnJoinPWFScreen", "wait 3", "show");
            // Once Cid has joined Bob's room it holds two players, so Ann's join by the same code
            // must fail and leave her outside any room.
            Read(cid, "OpponentIconName: Bob");
            NMPhoton.Instance.PNJoinCustomRoom();
            Within(() => joinFailed == 1);
            Assert.False(PhotonNetwork.inRoom);
        }
        finally
        {
            NMPhoton.OnPhotonCustomRoomCreateFailed -= onCreate;
            NMPhoton.OnPhotonCustomRoomJoinFailed -= onJoin;
        }
        Harness.Send(bob, "show", "quit");
        Harness.Send(cid, "quit");
        Assert.Contains("OpponentIconName: Cid", Harness.Output(bob));
        Harness.Output(cid);
    }

    [Theory]
    [InlineData("press UIController.PlayGame", "press UIController.HideWaitingForOpponent")]
    [InlineData("press UIController.PlayGame", "key escape")]
    [InlineData("press UIController.ShowPlayWithFriendsUI|wait 1|press UIPlayWithFriends.ShowCreatePWFScreen", "press UIPlayWithFriends.HideCreatePWFScreen")]
    public void LeavingTheWaitLeavesNoRoomBehind(string open, string leave)
    {
        Harness.SignUp("la", "Ann");
        Harness.Play(open.Split('|'));
        Within(() => PhotonNetwork.inRoom);
        // The room's name is kept so that, after leaving, a join by that name can show the room no
        // longer exists.
        string room = PhotonNetwork.room.Name;
        string screen = Harness.Play("wait 1", leave, "wait 1", "show");
        Assert.DoesNotContain("[WaitingForPlayer]", screen);
        Assert.DoesNotContain("[CreateRoom]", screen);

        bool missing = false;
        NMPhoton.PNVoid onJoin = () => missing = true;
        NMPhoton.OnPhotonCustomRoomJoinFailed += onJoin;
        PlayerPrefs.SetString("ROOMNAME", room);
        NMPhoton.Instance.PNJoinCustomRoom();
        Within(() => missing);
        NMPhoton.OnPhotonCustomRoomJoinFailed -= onJoin;
    }

    [Fact]
    public void AStartWithNoGameToRejoinShowsTheFailureThenTheMenu()
    {
        Harness.SignUp("ra", "Ann");
        // A room name no server room has, so rejoining at start fails.
        PlayerPrefs.SetString("PREVIOUSROOM", "gone");
        Harness.Start("ra", true);
        See("Failed to load previous room");
        // The failure popup must go away by itself within the polling time, leaving the main menu.
        Within(() => !Screen().Contains("FailedToLoad"));
        Assert.Contains("[MainMenu]", Screen());
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void TheMenuConnectsWhenTheServerComesUpAndAgainAfterItWasLost()
    {
        Harness.SignUp("ca", "Ann");
        PhotonServer server = new PhotonServer();
        int port = server.Start(0);
        server.Stop();
        Harness.Start("ca", true);
        PhotonNetwork.ServerAddress = "127.0.0.1:" + port;
        try
        {
            Assert.Contains("textProcessing: Connecting to server...", Harness.Play("wait 2", "show"));
            (server = new PhotonServer()).Start(port);
            Within(() => !Screen().Contains("textProcessing"));
            Assert.Contains("ONLINE PLAYERS: 7", Screen());

            server.Stop();
            See("Server connection lost", 3);
            (server = new PhotonServer()).Start(port);
            Within(() => !Screen().Contains("textProcessing"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TheWipeEndsTheRoundButKeepsTurnGameCountAndWins()
    {
        Harness.SignUp("wa", "Ann");
        Harness.Play("press UIController.ShowPlayWithFriendsUI", "wait 1", "press UIPlayWithFriends.ShowCreatePWFScreen");
        Within(() => PhotonNetwork.inRoom);
        NMPhoton.Instance.SetRoomCustomProperty(new Hashtable { { "CS", 1 }, { "GT", 2 }, { "GW1", 3 }, { "GD", new byte[9] }, { "WG", new byte[3] }, { "WP", 1 }, { "TP", 1 }, { "ST", 5f } });
        // After the wipe, CS, GT and GW1 keep 1, 2 and 3 and WD reads True, while GD, WG, WP, TP
        // and ST are removed.
        NMPhoton.Instance.WipeRoomCustomProperty();
        Hashtable p = PhotonNetwork.room.CustomProperties;
        Assert.Equal("1 2 3 True", p["CS"] + " " + p["GT"] + " " + p["GW1"] + " " + p["WD"]);
        Assert.Empty(new[] { "GD", "WG", "WP", "TP", "ST" }.Where(p.ContainsKey));
    }
}
