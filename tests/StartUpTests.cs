/*
 * Checks start-up. Settings saved in PlayerPrefs before Scene.Build take effect within two
 * seconds, and then the intro movie and its audio play until the main menu takes over with looping
 * jungle drums. With nothing saved, the highest mode, fullscreen, shadows, vsync and full volumes
 * are used, and a saved mode missing from the mode list is ignored. The assembly attribute turns
 * off parallel runs, because the tests share static engine, audio, PlayerPrefs and Steam state.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartUpTests
{
    [Fact]
    public void SavedSettingsAreRestoredThenIntroAndMenuFollow()
    {
        PlayerPrefs.Load(null);
        PlayerPrefs.SetFloat("MusicVolume", 0.25f);
        PlayerPrefs.SetFloat("SFXVolume", 0.5f);
        PlayerPrefs.SetInt("Res_W", 1600);
        PlayerPrefs.SetInt("Res_H", 900);
        PlayerPrefs.SetInt("Res_FullScreen", 0);
        PlayerPrefs.SetInt("Res_Shadow", 0);
        PlayerPrefs.SetInt("Res_VSync", 0);
        GameController game = Scene.Build();

        // At one frame short of 2 seconds, every saved setting is applied but the intro is not yet
        // shown.
        Engine.Run(2 - Engine.frameTime);
        Assert.Equal(0.25f, AudioController.GetCategory("Music").Volume);
        Assert.Equal(0.5f, game.sfxSlider.value);
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("< 1600x900 >", game.resolutionLabel.text);
        Assert.False(game.shadowToggle.value);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.False(game.introGameObject.activeSelf);

        // The very next frame shows the intro and starts the movie along with its audio.
        Engine.Run(Engine.frameTime);
        Assert.True(game.introGameObject.activeSelf);
        Assert.True(((MovieTexture)game.introTexture.mainTexture).isPlaying);
        Assert.True(AudioController.IsPlaying("seltatro audio"));

        // Seven seconds later the intro is stopped and hidden, and the menu's jungle_drums loops
        // in sequence.
        Engine.Run(7);
        Assert.False(game.introGameObject.activeSelf);
        Assert.False(((MovieTexture)game.introTexture.mainTexture).isPlaying);
        Assert.False(AudioController.IsPlaying("seltatro audio"));
        Assert.True(game.mainMenuGameobject.activeInHierarchy);
        Assert.True(AudioController.IsPlaying("jungle_drums"));
        Assert.Equal(AudioItem.LoopMode.LoopSequence, AudioController.GetAudioItem("jungle_drums").Loop);
    }

    [Fact]
    public void NothingSavedGivesTheDefaults()
    {
        GameController game = Play.Menu();

        Assert.Equal(1f, AudioController.GetCategory("SFX").Volume);
        Assert.Equal(1f, game.musicSlider.value);
        Assert.Equal((2560, 1440, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("< 2560x1440", game.resolutionLabel.text);
        Assert.True(game.shadowToggle.value);
        Assert.Equal(1, QualitySettings.vSyncCount);
    }

    [Fact]
    public void ASavedModeThatIsGoneKeepsTheCurrentMode()
    {
        PlayerPrefs.Load(null);
        // 1024x768 is not one of the modes, so 2560x1440 stays and the chooser still steps down to
        // 1920x1080.
        PlayerPrefs.SetInt("Res_W", 1024);
        PlayerPrefs.SetInt("Res_H", 768);
        GameController game = Scene.Build();
        Engine.Run(9);

        Assert.Equal((2560, 1440), (Screen.width, Screen.height));
        Assert.Equal("< 2560x1440", game.resolutionLabel.text);
        game.PreviousResolution();
        Assert.Equal("< 1920x1080 >", game.resolutionLabel.text);
    }
}
