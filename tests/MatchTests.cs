using UnityEngine;
using Xunit;

public class MatchTests
{
    [Fact]
    public void MultiplierRunsOutMultiplicatorTimeAfterTheLastScore()
    {
        GameController game = Play.Match(1);
        PlayerScoreGUI panel = game.scoreGUIs[0];
        game.AddScore(1, 100);
        Engine.Run(game.multiplicator_time - 0.5f);
        game.AddScore(1, 100);
        Assert.Equal("300", panel.scoreLabel.text);
        Assert.Equal("x3", panel.multiplicatorLabel.text);

        Engine.Run(game.multiplicator_time - 0.5f);
        Assert.True(panel.multiplicatorLabel.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(panel.multiplicatorLabel.gameObject.activeSelf);
        game.AddScore(1, 100);
        Assert.Equal("400", panel.scoreLabel.text);
    }
}
