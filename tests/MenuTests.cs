using Xunit;

public class MenuTests
{
    [Fact]
    public void NextResolutionFromTheFirstModeShowsBothArrows()
    {
        GameController game = Play.Menu();
        for (int i = 0; i < 3; i++)
            game.PreviousResolution();
        Assert.Equal("1280x720 >", game.resolutionLabel.text);

        game.NextResolution();
        Assert.Equal("< 1600x900 >", game.resolutionLabel.text);
    }
}
