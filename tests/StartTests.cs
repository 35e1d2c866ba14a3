using Xunit;

public class StartTests
{
    [Fact]
    public void SignUpOpensTheMenuWithTheStartingPoints()
    {
        Harness.Start("ann");
        string screen = Harness.Play("wait 1", "press UIController.EnterName", "wait 1", "show");
        Assert.Contains("[NameScreen]", screen);

        screen = Harness.Play("type UIController.inputFieldName Ann", "press UIController.EnterName", "wait 2", "show");
        Assert.Contains("[MainMenu]", screen);
        Assert.Contains("textWelcomPlayer: Ann", screen);
        Assert.Contains("textPlayerWins: Wins:0", screen);
        Assert.Contains("textPoints: 50", screen);
    }
}
