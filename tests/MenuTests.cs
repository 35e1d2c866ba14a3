/*
 * Checks the settings menu, name change, popups and back key through the printed screen, and
 * SoundManager's choice of audio sources directly. Sources gathers the two music and four effect
 * sources. Playing and Clips read what those sources play by clip name. Image gives a named
 * button's sprite, and Popups lists the bracketed screens in the last screen dump other than the
 * main menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static AudioSource[] Sources(SoundManager s) => new[] { s.audioSourceBackgroundMusic1, s.audioSourceBackgroundMusic2,
        s.audioSourceFX1, s.audioSourceFX2, s.audioSourceFX3, s.audioSourceFX4 };

    /// <summary>
    /// Matches on the clip's name, so a SoundName must equal the name of the clip it plays.
    /// </summary>
    static bool Playing(SoundName name) => Sources(SoundManager.Instance).Any(a => a.isPlaying && a.clip.name == name.ToString());

    // What the given sources play, "-" for a silent one.
    static string Clips(params AudioSource[] sources) => string.Join(" ", sources.Select(a => a.isPlaying ? a.clip.name : "-"));

    static string Image(string button) => Object.FindObjectsOfType<UIButtonExtension>().First(b => b.name == button).image.sprite.name;

    // The popups and screens shown over the main menu.
    static string Popups(string screen) => string.Join(",", screen.Substring(screen.LastIndexOf("--- screen")).Split('\n')
        .Where(l => l.StartsWith("[") && l != "[MainMenu]"));

    [Theory]
    [InlineData("ToggleMusic", "MusicButton", SoundName.MenuLoop)]
    [InlineData("ToggleFxSound", "FxSoundButton", SoundName.ButtonClickFX)]
    public void EachToggleCutsItsSoundAndKeepsItsSetting(string toggle, string button, SoundName sound)
    {
        Harness.SignUp("ann", "Ann");
        Harness.Play("press UIController.ShowSettingMenu", "wait 0.5");
        SoundManager.Instance.PlaySoundMusicOf(sound, true, true);
        // Turning the setting off must stop the sound already playing and swap the button to its
        // Off sprite.
        Harness.Play("press UISettingMenu." + toggle);
        Assert.False(Playing(sound));
        Assert.Equal(button + "Off", Image(button));

        Harness.Play("press UISettingMenu." + toggle);
        // The sound is asked for again because turning it off stopped it; with the setting back on
        // it must play.
        SoundManager.Instance.PlaySoundMusicOf(sound, true, true);
        Assert.True(Playing(sound));
        Assert.Equal(button + "On", Image(button));

        Harness.Play("press UISettingMenu." + toggle);
        // Restarting on the same data folder checks that the Off setting left by the third toggle
        // is stored and read back at start.
        Harness.Start("ann", true);
        Harness.Play("wait 2", "press UIController.ShowSettingMenu", "wait 0.5");
        SoundManager.Instance.PlaySoundMusicOf(sound, true, true);
        Assert.False(Playing(sound));
        Assert.Equal(button + "Off", Image(button));
    }

    [Fact]
    public void TheNameChangesOnlyToAFreeName()
    {
        Harness.SignUp("bob", "Bob");
        Harness.Start("ann", true);
        // The first ChangeName press comes with an empty box, the second with Bob, a name the
        // earlier sign-up on this data folder already took.
        string screen = Harness.Play("wait 1", "type UIController.inputFieldName Ann", "press UIController.EnterName", "wait 2",
            "press UIController.ShowSettingMenu", "wait 0.5", "press UISettingMenu.ShowChangeNameMenu", "wait 0.5",
            "press UISettingMenu.ChangeName", "type UISettingMenu.inputName Bob", "press UISettingMenu.ChangeName", "wait 0.5", "show");
        // A refused name keeps the change-name popup open and the welcome text unchanged.
        Assert.Equal("[ChangeNameMenu]", Popups(screen));
        Assert.Contains("textWelcomPlayer: Ann", screen);

        screen = Harness.Play("type UISettingMenu.inputName Anna", "press UISettingMenu.ChangeName", "wait 0.5", "show");
        Assert.Contains("textProcessing: Name has been changed", screen);
        Assert.Equal("[SettingMenu]", Popups(screen));
        Assert.Contains("textWelcomPlayer: Anna", screen);
    }

    [Theory]
    [InlineData("UIController.ShowLoeaderloardMenu", "UILeaderboardMenu.HideLeaderboardMenu", "[LeaderboardMenu]", "textRank: 1|textName: Ann|textWins: 0")]
    [InlineData("UIController.ShowHelpMenu", "UIHelpMenu.HideHelpMenu", "[HelpMenu]", "textHelp: Place three")]
    public void LeaderboardAndHelpOpenWithTheirContentAndClose(string open, string close, string popup, string texts)
    {
        Harness.SignUp("ann", "Ann");
        string screen = Harness.Play("press " + open, "wait 0.5", "show");
        Assert.Equal(popup, Popups(screen));
        Assert.All(texts.Split('|'), t => Assert.Contains(t, screen));
        Assert.Equal("", Popups(Harness.Play("press " + close, "wait 0.5", "show")));
    }

    [Fact]
    public void TheBackKeyBacksOutOfEachMenu()
    {
        Harness.SignUp("ann", "Ann");
        // Pairs of a command and the popups expected after it, read two at a time; an empty string
        // means only the main menu shows.
        string[] steps =
        {
            "key escape", "[QuitTheGamePopUp]",
            "key escape", "",
            "press UIController.ShowSettingMenu", "[SettingMenu]",
            "press UISettingMenu.ShowChangeNameMenu", "[ChangeNameMenu]",
            "key escape", "[SettingMenu]",
            "key escape", "",
            "press UIController.ShowLoeaderloardMenu", "[LeaderboardMenu]",
            "key escape", "",
            "press UIController.ShowHelpMenu", "[HelpMenu]",
            "key escape", "",
            "press UIController.ShowPlayWithFriendsUI", "[PlayWithFriends]",
            "press UIPlayWithFriends.ShowJoinPWFScreen", "[JoinRoom]",
            "key escape", "[PlayWithFriends]",
            "press UIPlayWithFriends.ShowCreatePWFScreen", "[CreateRoom]",
            "key escape", "[PlayWithFriends]",
            "key escape", "",
            "press UIController.ShowNoEnoughPointsScreen", "[NoEnoughPoints]",
            "key escape", "",
            "press UIController.PlayGame", "[WaitingForPlayer]",
            "key escape", "",
        };
        // Prefixing the step index and command to both sides makes a failed comparison show which
        // step broke, e.g. 4press UIController.ShowSettingMenu[SettingMenu].
        for (int i = 0; i < steps.Length; i += 2)
            Assert.Equal(i + steps[i] + steps[i + 1], i + steps[i] + Popups(Harness.Play(steps[i], "wait 0.5", "show")));
    }

    [Theory]
    [InlineData("SOUNDON", SoundName.BGM, SoundName.WinFX)]
    [InlineData("FXON", SoundName.WinFX, SoundName.ResultLoop)]
    public void MusicAndEffectsEachHaveTheirOwnSetting(string setting, SoundName off, SoundName on)
    {
        Harness.Start("ann");
        Harness.Play("wait 0.1");
        // The setting is switched off in stored preferences directly, without the menu, before
        // either sound is requested.
        PlayerPrefsX.SetBool(setting, false);
        SoundManager.Instance.PlaySoundMusicOf(off, true, true);
        SoundManager.Instance.PlaySoundMusicOf(on, true, true);
        // Each setting silences only its own kind: SOUNDON off stops BGM but not WinFX, and FXON
        // off stops WinFX but not ResultLoop.
        Assert.False(Playing(off));
        Assert.True(Playing(on));
    }

    [Fact]
    public void EffectsTakeTheFirstIdleSourceAndTheFourthWhenAllAreBusy()
    {
        Harness.Start("ann");
        Harness.Play("wait 0.1");
        SoundManager s = SoundManager.Instance;
        foreach (SoundName name in new[] { SoundName.WinFX, SoundName.LoseFX, SoundName.DrawFX, SoundName.MultiCoins, SoundName.SpinWheelFX })
            s.PlaySoundMusicOf(name);
        // Five effects on four sources: the first three fill sources one to three, and MultiCoins
        // takes the fourth. SpinWheelFX, arriving with every source busy, replaces it there.
        Assert.Equal("WinFX LoseFX DrawFX SpinWheelFX", Clips(s.audioSourceFX1, s.audioSourceFX2, s.audioSourceFX3, s.audioSourceFX4));
        s.audioSourceFX2.Stop();
        s.PlaySoundMusicOf(SoundName.MatchFound);
        // Stopping the second source makes it the first idle one, so MatchFound goes there while
        // the others keep playing.
        Assert.Equal("WinFX MatchFound DrawFX SpinWheelFX", Clips(s.audioSourceFX1, s.audioSourceFX2, s.audioSourceFX3, s.audioSourceFX4));
    }

    [Fact]
    public void ARepeatedMusicRequestKeepsTheTrackAndAnotherCrossFades()
    {
        Harness.Start("ann");
        Harness.Play("wait 0.7");
        SoundManager s = SoundManager.Instance;
        s.PlaySoundMusicOf(SoundName.MenuLoop, false, true);
        s.PlaySoundMusicOf(SoundName.MenuLoop, false, true);
        Assert.Equal("MenuLoop -", Clips(s.audioSourceBackgroundMusic1, s.audioSourceBackgroundMusic2));
        s.PlaySoundMusicOf(SoundName.ResultLoop, false, true);
        Harness.Play("wait 0.7");
        // A different track moves to the other music source, and after 0.7 seconds the first has
        // faded out.
        Assert.Equal("- ResultLoop", Clips(s.audioSourceBackgroundMusic1, s.audioSourceBackgroundMusic2));

        // Stopped music starts again when the same track is asked for.
        s.MuteBackgroundMusic();
        s.PlaySoundMusicOf(SoundName.ResultLoop, false, true);
        Harness.Play("wait 0.7");
        // After muting, asking for the same track starts it again on the first source instead of
        // keeping it stopped.
        Assert.Equal("ResultLoop -", Clips(s.audioSourceBackgroundMusic1, s.audioSourceBackgroundMusic2));
    }
}
