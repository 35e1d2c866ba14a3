/*
 * Checks sign-up, sign-in, points and wins, the free spin and the leaderboard. Each test starts a
 * device through Harness, then drives the UI or calls GPManager directly. Points and wins are read
 * from PlayerPrefs keys after GPManager events, while the stored name, wins and free-spin day are
 * checked after a restart or a GameSparks request. The free-spin test subscribes to a static event
 * and removes its handler in finally.
 */
using System;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SignUpOpensTheMenuWithTheStartingPoints()
    {
        Harness.Start("ann");
        // Pressing enter with the name field empty leaves the name screen up.
        string screen = Harness.Play("wait 1", "press UIController.EnterName", "wait 1", "show");
        Assert.Contains("[NameScreen]", screen);

        screen = Harness.Play("type UIController.inputFieldName Ann", "press UIController.EnterName", "wait 2", "show");
        Assert.Contains("[MainMenu]", screen);
        Assert.Contains("textWelcomPlayer: Ann", screen);
        Assert.Contains("textPlayerWins: Wins:0", screen);
        // A new user starts with 50 points and no wins.
        Assert.Contains("textPoints: 50", screen);
    }

    // Another device signs up on the same data folder.
    static void SignIn(string device, string name)
    {
        Harness.Start(device, true);
        // Only short waits follow, so the caller goes on as soon as the name has been entered.
        Harness.Play("wait 0.5", "type UIController.inputFieldName " + name, "press UIController.EnterName", "wait 0.5");
    }

    [Fact]
    public void ASecondStartSignsInUnderTheStoredName()
    {
        Harness.SignUp("ann", "Ann");
        // A win adds 30 points, for 80, and one win. The local win count is reset to 0 before the
        // restart, yet Wins:1 still shows, so the count comes back on sign-in.
        GPManager.Instance.GameWonRewardEvent();
        PlayerPrefs.SetInt(GPManager.KEY_PLAYER_WINS, 0);
        Harness.Start("ann", true);
        string screen = Harness.Play("wait 2", "show");
        Assert.DoesNotContain("[NameScreen]", screen);
        Assert.Contains("textWelcomPlayer: Ann", screen);
        Assert.Contains("textPlayerWins: Wins:1", screen);
        Assert.Contains("textPoints: 80", screen);
    }

    [Fact]
    public void ATakenNameIsRefused()
    {
        Harness.SignUp("bob", "Bob");
        Harness.Start("ann", true);
        Harness.Play("wait 1", "type UIController.inputFieldName Bob", "press UIController.EnterName");
        // Bob's name is already taken, so Ann stays on the name screen with the retry message and
        // is not authenticated.
        Assert.Contains("[NameScreen]", Harness.Until("Try with other name!!", 3));
        Assert.False(GPManager.Instance.isAuthenticated);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public void TheBalanceMustCoverAGame(int aboveCost, bool enough)
    {
        Harness.Start("ann");
        Harness.Play("wait 0.1");
        // A balance exactly equal to the cost is enough; one point below it is not.
        PlayerPrefs.SetInt(GPManager.KEY_PLAYER_POINT, UIPointManager.SINGLE_GAME_COST + aboveCost);
        // The result starts as the opposite of the expected value, so a callback that never runs
        // fails the test.
        bool result = !enough;
        GPManager.Instance.CheckMinimumBalance((b) => result = b);
        Assert.Equal(enough, result);
    }

    [Fact]
    public void CostsAndRewardsChangeThePointsAndWins()
    {
        Harness.SignUp("ann", "Ann");
        GPManager gp = GPManager.Instance;
        gp.NewGameStartCostEvent();
        // 50 less the cost of 10 is 40, and LASTGAMECOST records the 10.
        Assert.Equal("40 0 10", PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT) + " " + PlayerPrefs.GetInt(GPManager.KEY_PLAYER_WINS) + " " + PlayerPrefs.GetInt("LASTGAMECOST"));
        gp.GameWonRewardEvent();
        gp.WatchVideoAdRewardEvent();
        gp.SpinWheelRewardEvent(15, "Ads");
        // 40 plus 30 for the win plus 15 from the spin is 85, so the video ad adds the remaining
        // 20 to reach 105.
        Assert.Equal("105 1", PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT) + " " + PlayerPrefs.GetInt(GPManager.KEY_PLAYER_WINS));
        // Eleven costs of 10 would take 105 to -5, but the balance stops at 0.
        for (int i = 0; i < 11; i++)
            gp.NewGameStartCostEvent();
        Assert.Equal(0, PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT));
    }

    [Fact]
    public void OneFreeSpinADay()
    {
        Harness.SignUp("ann", "Ann");
        bool free = false;
        GPManager.GSBool check = (b) => free = b;
        GPManager.OnGSFreeSpinChecked += check;
        try
        {
            // A spin paid for by an ad leaves the free spin available and a "Free" spin uses it.
            // Storing yesterday's date as FREE_SPIN_DAY makes it available again.
            GPManager.Instance.SpinWheelRewardEvent(10, "Ads");
            GPManager.Instance.CheckFreeSpinIsAvailabe();
            Assert.True(free);
            GPManager.Instance.SpinWheelRewardEvent(10, "Free");
            GPManager.Instance.CheckFreeSpinIsAvailabe();
            Assert.False(free);
            new LogEventRequest().SetEventKey("SAVE_PLAYER_DATA").SetEventAttribute("FREE_SPIN_DAY", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd")).Send(null);
            GPManager.Instance.CheckFreeSpinIsAvailabe();
            Assert.True(free);
        }
        finally
        {
            // The handler is removed even when an assert fails, because the event is static and
            // would otherwise keep calling it in later tests.
            GPManager.OnGSFreeSpinChecked -= check;
        }
    }

    [Fact]
    public void TheLeaderboardGivesThePlayersRankByWins()
    {
        Harness.SignUp("bob", "Bob");
        GPManager.Instance.GameWonRewardEvent();
        GPManager.Instance.GameWonRewardEvent();
        SignIn("cid", "Cid");
        SignIn("ann", "Ann");
        GPManager.Instance.GameWonRewardEvent();
        string me = null;
        GPManager.Instance.FetchPlayerLeaderboardDataFromGS((d) => me = d.rank + " " + d.name + " " + d.wins);
        // Bob has 2 wins, Ann 1 and Cid none, so Ann ranks second.
        Assert.Equal("2 Ann 1", me);
    }
}
