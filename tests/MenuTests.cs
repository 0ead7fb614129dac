/*
 * Checks the menu side of GameController on a fresh game from Play.Menu: joining pads, the level,
 * match-length and resolution choosers with their arrow labels, the volume sliders, the graphics
 * toggles, quitting, player colours and score formatting. Before each settings call the test
 * points UIProgressBar.current or UIToggle.current at the matching control. Results are checked
 * both on the live engine or audio setting and in PlayerPrefs. The resolution tests follow the
 * apply question through its countdown, where waiting it out restores the previous mode.
 */
using InControl;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void JoiningGivesTheNextNumberAndTheSamePadAgainClicksNext()
    {
        GameController game = Play.Menu();
        InputDevice pad = new InputDevice("pad A");
        // Pads get player numbers in join order: pad B is player 2 on the second tile, and with
        // two players joined, Next is shown.
        game.AddPlayer(pad);
        game.AddPlayer(new InputDevice("pad B"));
        Assert.Equal("pad B", game.playerSettingTiles[1].deviceLabel.text);
        Assert.True(game.playerSettingsNextButton.activeSelf);

        // Joining with a pad that is already in the game adds no player. It clicks Next once, the
        // next free number stays 3 and the third tile stays empty.
        game.AddPlayer(pad);
        Assert.Equal(1, game.playerSettingsNextButton.GetComponent<SceneButton>().clicks);
        Assert.Equal(3, game.GetNextFreePlayerNumber());
        Assert.Equal("", game.playerSettingTiles[2].deviceLabel.text);

        // Clearing the settings empties the tiles, hides Next and frees number 1 again.
        game.DeletePlayerSettings();
        Assert.False(game.playerSettingsNextButton.activeSelf);
        Assert.Equal("", game.playerSettingTiles[0].deviceLabel.text);
        Assert.Equal(1, game.GetNextFreePlayerNumber());
    }

    [Fact]
    public void LevelChooserFollowsAndStopsAtTheEnds()
    {
        GameController game = Play.Menu();
        // Previous at the first level stays there, and the label shows no left arrow.
        game.ChoosePreviousLevel();
        Assert.Equal("  AFRICA >", game.levelLabel.text);

        // Arrows appear only where a move is possible. Seven Next presses reach the eighth level,
        // FREE FISH, with no right arrow, and Previous goes back to SOCCER MATCH.
        game.ChooseNextLevel();
        Assert.Equal(("< JUNGLE >", "lvlpic_jungle"), (game.levelLabel.text, game.levelImage.spriteName));
        for (int i = 0; i < 6; i++)
            game.ChooseNextLevel();
        Assert.Equal(("< FREE FISH", "lvlpic_freefish"), (game.levelLabel.text, game.levelImage.spriteName));
        game.ChoosePreviousLevel();
        Assert.Equal("< SOCCER MATCH >", game.levelLabel.text);
    }

    [Fact]
    public void MatchLengthChooserStopsAtTheEnds()
    {
        GameController game = Play.Menu();
        // Two Next presses from 02:00 reach 05:00 with no right arrow, and three Previous presses
        // reach 01:00 with no left arrow.
        game.ChooseNextGameTime();
        game.ChooseNextGameTime();
        Assert.Equal("< 05:00", game.gameTimeLabel.text);

        for (int i = 0; i < 3; i++)
            game.ChoosePreviousGameTime();
        Assert.Equal("01:00 >", game.gameTimeLabel.text);
    }

    [Fact]
    public void VolumeSlidersSetAndSaveTheirCategoryAndZeroGivesAThousandth()
    {
        GameController game = Play.Menu();
        UIProgressBar.current = game.musicSlider;
        game.musicSlider.value = 0.4f;
        game.AdjustMusicVolume();
        Assert.Equal(0.4f, AudioController.GetCategory("Music").Volume);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("MusicVolume"));

        UIProgressBar.current = game.sfxSlider;
        // A slider at zero is stored as 0.001, not 0, both in the SFX category and in PlayerPrefs.
        game.sfxSlider.value = 0;
        game.AdjustSFXVolume();
        Assert.Equal(0.001f, AudioController.GetCategory("SFX").Volume);
        Assert.Equal(0.001f, PlayerPrefs.GetFloat("SFXVolume"));
    }

    [Fact]
    public void GraphicsTogglesAreSavedAndShadowsReachTheLevelsLights()
    {
        GameController game = Play.Level(1);
        // Turning shadows off reaches the light of the loaded level and is saved as 0.
        UIToggle.current = game.shadowToggle;
        game.shadowToggle.value = false;
        game.SetShadow();
        Assert.Equal(LightShadows.None, GameObject.FindGameObjectsWithTag("Light")[0].light.shadows);
        Assert.Equal(0, PlayerPrefs.GetInt("Res_Shadow"));

        UIToggle.current = game.vsyncToggle;
        game.vsyncToggle.value = false;
        game.SetVSync();
        Assert.Equal((0, 0), (QualitySettings.vSyncCount, PlayerPrefs.GetInt("Res_VSync")));

        UIToggle.current = game.fullscreenToggle;
        game.fullscreenToggle.value = false;
        // Fullscreen off is saved as 0, while Screen.fullScreen still reads true right after the
        // call.
        game.SetFullscreen();
        Assert.Equal(0, PlayerPrefs.GetInt("Res_FullScreen"));
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void ApplyingANewResolutionAsksAndYesKeepsIt()
    {
        GameController game = Play.Menu();
        // 2560x1440 is the default and highest mode, and one step down is 1920x1080.
        // ChangeResolution applies the mode at once and asks whether to keep it.
        game.PreviousResolution();
        Assert.Equal("< 1920x1080 >", game.resolutionLabel.text);
        game.ChangeResolution();
        Assert.Equal(1920, Screen.width);
        Assert.True(game.applyQuestionGO.activeSelf);

        // After accepting, the question closes, and 10 seconds later the mode has not reverted and
        // is saved in Res_W and Res_H.
        game.AcceptNewResolution();
        Engine.Run(10);
        Assert.False(game.applyQuestionGO.activeSelf);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Assert.Equal((1920, 1080), (PlayerPrefs.GetInt("Res_W"), PlayerPrefs.GetInt("Res_H")));
    }

    [Fact]
    public void TheApplyQuestionCountsDownAndRevertsAndNoRevertsAtOnce()
    {
        GameController game = Play.Menu();
        // Applying the mode already in use asks nothing.
        game.ChangeResolution();
        Assert.False(game.applyQuestionGO.activeSelf);

        game.PreviousResolution();
        game.ChangeResolution();
        // One frame after applying, the question shows 9 seconds left and 8 seconds later it shows
        // 1. At 10 seconds 2560x1440 is restored and the question closes.
        Engine.Run(Engine.frameTime);
        Assert.EndsWith("restored in 9 seconds.", game.applyQuestionLabel.text);
        Engine.Run(8);
        Assert.EndsWith("restored in 1 seconds.", game.applyQuestionLabel.text);
        Assert.Equal(1920, Screen.width);
        Engine.Run(1);
        Assert.Equal(2560, Screen.width);
        Assert.Equal("< 2560x1440", game.resolutionLabel.text);
        Assert.False(game.applyQuestionGO.activeSelf);

        game.PreviousResolution();
        game.ChangeResolution();
        // ResetNewResolution reverts at once and saves no Res_W.
        game.ResetNewResolution();
        Assert.Equal(2560, Screen.width);
        Assert.False(game.applyQuestionGO.activeSelf);
        Assert.False(PlayerPrefs.HasKey("Res_W"));
    }

    [Fact]
    public void NextResolutionFromTheFirstModeShowsBothArrows()
    {
        GameController game = Play.Menu();
        // Three steps down from 2560x1440 reach 1280x720, the lowest mode, with no left arrow; one
        // step up gives 1600x900 with both arrows.
        for (int i = 0; i < 3; i++)
            game.PreviousResolution();
        Assert.Equal("1280x720 >", game.resolutionLabel.text);

        game.NextResolution();
        Assert.Equal("< 1600x900 >", game.resolutionLabel.text);
    }

    [Fact]
    public void ExitGameTellsTheEngineToQuit()
    {
        Play.Menu().ExitGame();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PlayerColoursAndScoreFormat()
    {
        GameController game = Play.Menu();
        // Players 1 to 4 get fixed colours, and 5 gets white. Scores are grouped in thousands with
        // commas.
        Assert.Equal(Color.red, game.PlayerNumberToColor(1));
        Assert.Equal((Color)new Color32(88, 207, 238, 255), game.PlayerNumberToColor(2));
        Assert.Equal(Color.green, game.PlayerNumberToColor(3));
        Assert.Equal(Color.yellow, game.PlayerNumberToColor(4));
        Assert.Equal(Color.white, game.PlayerNumberToColor(5));
        Assert.Equal("1,234,567", GameController.FormatScoreNumber(1234567));
    }
}
