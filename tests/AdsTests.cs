/*
 * Drives the game through Harness to check rewarded videos, interstitials and the coin wheel,
 * asserting on printed screen text and on private fields read by reflection. SignUpWithoutPoints
 * leaves a fresh player unable to pay for a game. CollectTheWheel waits out a spin, checks the
 * wheel's angle against the drawn prize and collects it. It relies on prizes listing the wheel's
 * segments in their order around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// Six segments of 60 degrees make the full 360, and a prize's index times 60 is the angle the
    /// wheel stops at. Both the order and the distinct values matter to CollectTheWheel's IndexOf.
    /// </summary>
    static readonly int[] prizes = { 100, 30, 50, 10, 70, 20 };

    static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>
    /// A signed-up player who has paid for five games: no points left for a sixth.
    /// </summary>
    static void SignUpWithoutPoints()
    {
        Harness.SignUp("ann", "Ann");
        for (int i = 0; i < 5; i++)
            GPManager.Instance.NewGameStartCostEvent();
    }

    /// <summary>
    /// Lets the wheel stop, checks it stopped on the prize it drew and collects it: gives the prize.
    /// </summary>
    static int CollectTheWheel(int pointsBefore)
    {
        UISpinWheelOfCoins wheel = Harness.Find<UISpinWheelOfCoins>();
        Harness.Play("wait 5.5");
        int prize = (int)Field(wheel, "collectedCoins");
        Assert.Contains(prize, prizes);
        // Wraps the gap between the wheel angle and the prize's segment angle into -180..180, and
        // the extra 540 keeps C#'s sign-keeping % from leaving it negative. Example: angle 300.4
        // for prize 20 at index 5 gives 0.4 % 360 = 0.4, then 540.4 % 360 = 180.4, minus 180 =
        // 0.4, inside one degree.
        float off = ((wheel.spinWheel.eulerAngles.z - 60f * Array.IndexOf(prizes, prize)) % 360f + 540f) % 360f - 180f;
        Assert.InRange(off, -1f, 1f);
        // The press output and the polled screens are joined, so the asserts below see everything
        // printed while the points count up.
        string shown = Harness.Play("press UISpinWheelOfCoins.CollectSpinWheelCoins") + Harness.Until("textPoints: " + (pointsBefore + prize), 4);
        Assert.Contains("textPointsAdd: +   " + prize, shown);
        Assert.DoesNotContain("[SpinWheelOfCoins]", shown);
        return prize;
    }

    [Fact]
    public void VideoTopsUpThePoints()
    {
        SignUpWithoutPoints();
        string shown = Harness.Play("press UIController.PlayGame", "wait 0.5", "show");
        Assert.Contains("[NoEnoughPoints]", shown);
        Assert.DoesNotContain("[WaitingForPlayer]", shown);

        shown = Harness.Play("press UINoEnoughPoints.WatchVideoAd") + Harness.Until("textPointsAdd: +   20", 4);
        Assert.Matches("(?s)Pause.*Showing rewarded video.*UnPause", shown);
        Assert.Contains("textPoints: 20", shown);
        Assert.DoesNotContain("[NoEnoughPoints]", Harness.Play("key escape", "wait 1", "show"));
    }

    [Fact]
    public void NoVideoYetShowsTheNoAdsAlert()
    {
        SignUpWithoutPoints();
        Harness.Start("ann", true);
        string shown = Harness.Play("wait 0.3", "press UIController.ShowPlayWithFriendsUI", "press UINoEnoughPoints.WatchVideoAd", "show");
        Assert.Contains("[NoEnoughPoints]", shown);
        Assert.Contains("[alert] Sorry! | No ads availabe.", shown);
        Assert.DoesNotContain("[ads]", shown);
        Assert.DoesNotContain("[NoEnoughPoints]", Harness.Play("press UINoEnoughPoints.ClosePopUp", "wait 1", "show"));
    }

    [Fact]
    public void InterstitialComesAfterTheDrawnNumberOfResults()
    {
        BotTests.BotGame();
        AdManager ads = AdManager.Instance;
        // Calls the counter one time fewer than the drawn threshold, e.g. twice for 3, so the
        // finished game below must supply the last count for the interstitial to appear.
        for (int i = (int)Field(ads, "nextInterstatialShowCount"); i > 1; i--)
            ads.IncreaseInterstitialShowCounter();
        // Ann holds squares 0 and 1 on her turn, so tapping square 2 completes the top row and
        // ends the game.
        BotTests.SetBoard("OO.XX....", false);
        Harness.Play("tap 2");
        Harness.Until("[ResultScreen]", 4);

        string shown = Harness.Play("press UIResultScreen.ReMatchTheGameButton") + Harness.Until("Round:2", 5);
        Assert.Contains("[ads] Showing interstitial", shown);
        Assert.Contains("Round:2", shown);
    }

    [Fact]
    public void InterstitialCounterAgainstTheFrequency()
    {
        Harness.SignUp("ann", "Ann");
        AdManager ads = AdManager.Instance;
        int next = (int)Field(ads, "nextInterstatialShowCount");
        Assert.InRange(next, 2, 3);
        // Below the drawn threshold of 2 or 3 no interstitial is ready; the call after the loop
        // reaches it.
        for (int i = 1; i < next; i++)
        {
            ads.IncreaseInterstitialShowCounter();
            Assert.False(ads.HasInterstitialAd());
        }
        ads.IncreaseInterstitialShowCounter();
        Assert.True(ads.HasInterstitialAd());

        bool closed = false;
        // The callback runs when the ad closes. Afterwards the counter starts over, so no ad is
        // ready.
        ads.ShowInterstitialAd(() => closed = true);
        Harness.Play("wait 0.2");
        Assert.True(closed);
        Assert.False(ads.HasInterstitialAd());
    }

    [Fact]
    public void FreeSpinCollected()
    {
        Harness.SignUp("ann", "Ann");
        Assert.Contains("textSpinButton: SPIN", Harness.Until("textSpinButton", 3));
        string shown = Harness.Play("press UISpinButton.SpinTheWheelButtonClick", "wait 0.6", "show");
        Assert.Contains("[SpinWheelOfCoins]", shown);
        Assert.DoesNotContain("[ads]", shown);
        Assert.DoesNotContain("textSpinButton", shown);
        CollectTheWheel(50);
    }

    [Fact]
    public void AdSpinWhenTheFreeSpinIsTaken()
    {
        Harness.SignUp("ann", "Ann");
        // Takes the free spin with a zero reward, leaving only the ad-paid spin for the button to
        // offer.
        GPManager.Instance.SpinWheelRewardEvent(0, "Free");
        // The last ad spin two minutes ago.
        typeof(UISpinButton).GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Time.time - 120f);
        UISpinButton spin = Harness.Find<UISpinButton>();
        // Polls up to 30 times a quarter second, 7.5 seconds in all, for the button to switch to
        // the ad-paid kind.
        for (int i = 0; i < 30 && spin.spinButtonType != SpinButtonType.Ads; i++)
            Harness.Play("wait 0.25");
        Assert.Equal(SpinButtonType.Ads, spin.spinButtonType);

        string shown = Harness.Play("press UISpinButton.SpinTheWheelButtonClick", "wait 0.6", "show");
        Assert.Contains("[ads] Showing rewarded video", shown);
        Assert.Contains("[SpinWheelOfCoins]", shown);
        CollectTheWheel(50);
    }

    [Fact]
    public void PrizesComeByTheirWeightsAndWeightZeroNever()
    {
        Harness.Start("ann");
        Harness.Play("wait 0.1");
        UISpinWheelOfCoins wheel = Harness.Find<UISpinButton>().uiSpinWheelOfCoins;
        // Pairs the wheel's private prize values with its weights by index into a prize-to-weight
        // table; a repeated prize value would make ToDictionary throw.
        Dictionary<int, int> table = ((int[])Field(wheel, "points")).Zip((int[])Field(wheel, "waitght")).ToDictionary(p => p.First, p => p.Second);
        table[100] = 0;
        int total = table.Values.Sum(), draws = 20000;
        var counts = Enumerable.Range(0, draws).Select(i => WeightedRandomizer.From(table).TakeOne()).GroupBy(p => p).ToDictionary(g => g.Key, g => g.Count());
        Assert.False(counts.ContainsKey(100));
        // Each weighted prize must turn up within two percentage points of its share. For example,
        // weight 30 of a total of 120 expects 0.25 and accepts 0.23 to 0.27. A prize never drawn
        // throws KeyNotFoundException.
        foreach (var prize in table.Where(p => p.Value > 0))
            Assert.InRange(counts[prize.Key] / (double)draws, prize.Value / (double)total - 0.02, prize.Value / (double)total + 0.02);
    }
}
