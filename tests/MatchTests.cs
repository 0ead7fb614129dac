/*
 * Drives whole matches and checks what the GameController shows and stores: level loading, animal
 * choosing and the countdown, scoring with its multiplier, outbreaks, the match timer and end
 * screen, restart, pause, next level and exit. Every test builds a fresh game through Play.Menu,
 * Play.Level or Play.Match, advances simulated time with Engine.Run, and then reads back labels,
 * sprites, active flags, playing audio and Steam stats. Run lengths are picked to land just before
 * or just after a change, so the exact seconds matter. Static state such as
 * GameController.Outbreak and the Steam achievements outlives a single scene.
 */
using System.Linq;
using InControl;
using Steamworks;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Read on each use, so it always returns whatever StatsAndAchievements the SteamManager holds
    /// at that moment.
    /// </summary>
    private static StatsAndAchievements Stats { get { return SteamManager.StatsAndAchievements; } }

    /// <summary>
    /// GetAchievement returns null for ACH_NONE, so this helper is only used for real achievements.
    /// </summary>
    private static bool Achieved(SteamAchievement achievement)
    {
        return Stats.GetAchievement(achievement).m_bAchieved;
    }

    [Fact]
    public void LoadLevelShowsAFactThenLoadsScansAndRevealsTheLevel()
    {
        GameController game = Play.Menu();
        game.AddPlayer(new InputDevice("pad1"));
        game.AddPlayer(new InputDevice("pad2"));
        // Play.Menu has already run for 9 seconds, so the menu is up, and LoadLevel shows exactly
        // one fact object straight away.
        game.LoadLevel();
        Assert.Single(game.factsObjects, f => f.activeSelf);
        // Stops one frame short of 3 seconds after LoadLevel, and no Level object exists yet.
        Engine.Run(3 - Engine.frameTime);
        Assert.Null(GameObject.Find("Level"));

        // This brings the total to exactly 4 seconds. The pathfinding graph is scanned and the
        // camera and light are set, but the ambience has not started yet.
        Engine.Run(1 + Engine.frameTime);
        Assert.True(AstarPath.active.scanned);
        Assert.Equal(33.2f, Camera.main.fieldOfView);
        Assert.Equal(LightShadows.Hard, GameObject.FindGameObjectsWithTag("Light")[0].light.shadows);
        Assert.False(AudioController.IsPlaying("ambience"));

        // After five more seconds (9 in all, the same wait Play.Level uses), the ambience and
        // exactly one happy track play, the 12 animals exist and the fact is hidden.
        Engine.Run(5);
        Assert.True(AudioController.IsPlaying("ambience"));
        Assert.Single(AudioController.GetCategory("MusicHappy").AudioItems, i => AudioController.IsPlaying(i.Name));
        Assert.Equal(12, game.animals.Length);
        // Player 2's chooser is a child of the second animal's transform, which is the parent
        // Play.Choose hands to ChooseAnimal.
        Assert.Same(game.animals[1].animalTransform, Scene.Chooser(game, 2).transform.parent);
        Assert.DoesNotContain(game.factsObjects, f => f.activeSelf);
    }

    [Fact]
    public void ChoosingEveryAnimalCountsDownThenStartsTheMatch()
    {
        GameController game = Play.Level(2);
        game.ChooseAnimals();
        // Only the panels for the two joined players are shown, and the timer shows the default
        // length before anyone has chosen.
        Assert.Equal(new[] { true, true, false, false }, game.scoreGUIs.Select(p => p.gameObject.activeSelf));
        Assert.Equal("02:00", game.timerLabel.text);

        // Player 1 chooses and then cancels, so when player 2 chooses, the countdown must stay
        // hidden until both players hold a choice.
        Play.Choose(game, 1);
        game.CancelAnimal(Scene.Chooser(game, 1).player);
        Play.Choose(game, 2);
        Assert.False(game.countDownSprite.gameObject.activeSelf);
        // Player 1 choosing again completes the set: the countdown starts at 3, the chooser stops
        // taking input and ACH_PLAY_ZEBRA unlocks.
        Play.Choose(game, 1);
        Assert.Equal("woodnumber3", game.countDownSprite.spriteName);
        Assert.True(Scene.Chooser(game, 1).inputStop);
        Assert.True(Achieved(SteamAchievement.ACH_PLAY_ZEBRA));

        // After 3.1 seconds the sprite shows go, yet no animal has a PlayerController; control is
        // handed over only after this.
        Engine.Run(3.1f);
        Assert.Equal("woodgo", game.countDownSprite.spriteName);
        Assert.Null(game.animals[0].animalTransform.GetComponent<PlayerController>());
        // One second later the countdown is hidden, player 2's animal is driven by pad2 and
        // tagged, no animal was removed, and the clock has already ticked once.
        Engine.Run(1);
        Assert.False(game.countDownSprite.gameObject.activeSelf);
        Transform animal = game.animals[1].animalTransform;
        Assert.Equal("pad2", animal.GetComponent<PlayerController>().device.Name);
        Assert.Equal(("Player 2", "Player 2", true), (animal.tag, game.animals[1].animalTag, game.animals[1].isPlayer));
        Assert.True(Achieved(SteamAchievement.ACH_START_LVL_AFRICA));
        Assert.False(GameController.Outbreak);
        Assert.Equal(12, game.animals.Length);
        Assert.Equal("01:59", game.timerLabel.text);
    }

    [Fact]
    public void ScoresShowOnThePanelsAndThePlacesAreReRanked()
    {
        GameController game = Play.Match(2);
        // AddScore takes a player number, not an index, so player 2 is scoreGUIs[1]. The first
        // score counts at x1 and raises the label to x2, which puts player 2 ahead of player 1 on
        // 0.
        game.AddScore(2, 50);
        Assert.Equal(("50", "x2"), (game.scoreGUIs[1].scoreLabel.text, game.scoreGUIs[1].multiplicatorLabel.text));
        Assert.Equal(("trophy2", "trophy1"), (game.scoreGUIs[0].placeSprite.spriteName, game.scoreGUIs[1].placeSprite.spriteName));

        // 1000 points move player 1 into first place, and the label groups thousands as
        // FormatScoreNumber does.
        game.AddScore(1, 1000);
        Assert.Equal(("1,000", "trophy1"), (game.scoreGUIs[0].scoreLabel.text, game.scoreGUIs[0].placeSprite.spriteName));
        Assert.Equal("trophy2", game.scoreGUIs[1].placeSprite.spriteName);
    }

    [Fact]
    public void MultiplierRunsOutMultiplicatorTimeAfterTheLastScore()
    {
        GameController game = Play.Match(1);
        PlayerScoreGUI panel = game.scoreGUIs[0];
        // The second 100 arrives within the window and counts at x2: 100×1 + 100×2 = 300, and the
        // multiplier then shows x3.
        game.AddScore(1, 100);
        Engine.Run(game.multiplicator_time - 0.5f);
        game.AddScore(1, 100);
        Assert.Equal("300", panel.scoreLabel.text);
        Assert.Equal("x3", panel.multiplicatorLabel.text);

        // The window runs from the last score: at multiplicator_time − 0.5 the label is still up,
        // and 0.6 seconds later (0.1 past the window) it is hidden.
        Engine.Run(game.multiplicator_time - 0.5f);
        Assert.True(panel.multiplicatorLabel.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(panel.multiplicatorLabel.gameObject.activeSelf);
        // Once the multiplier has expired, scoring counts at x1 again: 300 + 100 = 400.
        game.AddScore(1, 100);
        Assert.Equal("400", panel.scoreLabel.text);
    }

    [Fact]
    public void OutbreakSoundsTheAlarmAndSwapsTheMusicOnlyOnTheChange()
    {
        GameController game = Play.Match(1);
        // Setting the static to true sounds alarm1, closes the gate, runs the siren, stops the
        // ambience and happy music, and starts exactly one outbreak track that loops in sequence.
        GameController.Outbreak = true;
        Assert.True(AudioController.IsPlaying("alarm1"));
        Assert.True(GameObject.FindGameObjectsWithTag("Gate")[0].GetComponent<Animation>().IsPlaying("closegate"));
        Assert.True(GameObject.FindGameObjectsWithTag("Siren")[0].GetComponent<Animation>().IsPlaying("siren"));
        Assert.False(AudioController.IsPlaying("ambience"));
        Assert.DoesNotContain(AudioController.GetCategory("MusicHappy").AudioItems, i => AudioController.IsPlaying(i.Name));
        AudioItem track = Assert.Single(AudioController.GetCategory("MusicOutbreak").AudioItems, i => AudioController.IsPlaying(i.Name));
        Assert.Equal(AudioItem.LoopMode.LoopSequence, track.Loop);

        // Setting it to true again while it is already true does not replay alarm1 after it was
        // stopped by hand.
        AudioController.Stop("alarm1");
        GameController.Outbreak = true;
        Assert.False(AudioController.IsPlaying("alarm1"));
    }

    [Fact]
    public void TheOutbreakLevelStartsInOutbreakWithItsOwnMusicAndOnlyThePlayersAnimals()
    {
        // Level 4 starts already in outbreak but plays fightnomore instead of alarm1 or an
        // outbreak track, and it spawns only the one player's animal.
        GameController game = Play.Match(1, 4);
        Assert.True(GameController.Outbreak);
        Assert.True(AudioController.IsPlaying("fightnomore"));
        Assert.False(AudioController.IsPlaying("alarm1"));
        Assert.DoesNotContain(AudioController.GetCategory("MusicOutbreak").AudioItems, i => AudioController.IsPlaying(i.Name));
        Assert.Single(game.animals);
        Assert.Null(GameObject.Find("zebra"));
        Assert.True(Achieved(SteamAchievement.ACH_START_LVL_OUTBREAK));
    }

    [Fact]
    public void TheTimerEndsTheMatchRanksTheEndScreenAndStoresStats()
    {
        GameController game = Play.Match(2);
        // The total is read before scoring so that the stored stat can be checked as a difference.
        int total = Stats.GetStat(SteamStat.stat_points_total).m_value;
        game.AddScore(1, 100);
        game.AddScore(2, 300);
        // The clock already read 01:59 when Play.Match returned, so 108 more seconds leave 00:11.
        // The timedown sound begins one second later, with 10 seconds left.
        Engine.Run(108);
        Assert.Equal("00:11", game.timerLabel.text);
        Assert.False(AudioController.IsPlaying("timedown"));
        Engine.Run(1);
        Assert.True(AudioController.IsPlaying("timedown"));

        // Ten more seconds run the clock out. The active end rows list the players highest score
        // first.
        Engine.Run(10);
        Assert.True(GameController.GameEnds);
        Assert.True(AudioController.IsPlaying("game_ends"));
        Assert.Equal(new[] { "Player 2 300", "Player 1 100" }, game.endScoreGUIs.Where(r => r.gameObject.activeSelf).Select(r => r.playerLabel.text + " " + r.scoreLabel.text));
        Assert.Equal(1, game.endScoreOpenerGameObject.GetComponent<SceneButton>().clicks);
        Assert.True(Achieved(SteamAchievement.ACH_FINISH_LVL_AFRICA) && Achieved(SteamAchievement.ACH_FINISH_A_DESTRUCTION_LVL));
        // The stored total grows by exactly the 100 + 300 scored in this match.
        Assert.Equal(total + 400, SteamUserStats.storedStats["stat_points_total"]);

        // Once the game has ended, AddScore no longer changes the panel.
        game.AddScore(1, 1000);
        Assert.Equal("100", game.scoreGUIs[0].scoreLabel.text);
        // Six seconds after the end, the end-score question appears.
        Engine.Run(6);
        Assert.True(game.endScoreQuestionGO.activeSelf);
    }

    [Fact]
    public void WorldRampageOnlyOnceEveryLevelIsFinished()
    {
        // Unlocking ACH_NONE records nothing, and GetAchievement returns null for it.
        Stats.UnlockAchievement(SteamAchievement.ACH_NONE);
        Assert.Null(Stats.GetAchievement(SteamAchievement.ACH_NONE));
        foreach (SteamAchievement level in new[] { SteamAchievement.ACH_FINISH_LVL_JUNGLE, SteamAchievement.ACH_FINISH_LVL_ARCTIC,
            SteamAchievement.ACH_FINISH_LVL_OUTBREAK, SteamAchievement.ACH_FINISH_LVL_NOESCAPE, SteamAchievement.ACH_FINISH_LVL_SOCCER_MATCH })
            Stats.UnlockAchievement(level);

        // Running 120 seconds exhausts the roughly 119 seconds left on the default clock.
        // Finishing level 1 on top of the five unlocked by hand still leaves the world rampage
        // locked.
        Play.Match(1);
        Engine.Run(120);
        Assert.False(Achieved(SteamAchievement.ACH_RAMPAGE_WORLD));

        // This builds a new scene, but the achievements unlocked so far carry over, and finishing
        // level 7 as well unlocks the rampage.
        Play.Match(1, 7);
        Engine.Run(120);
        Assert.True(Achieved(SteamAchievement.ACH_RAMPAGE_WORLD));
        // ACH_NONE never reaches the stored achievements.
        Assert.DoesNotContain("ACH_NONE", SteamUserStats.storedAchievements);
    }

    [Fact]
    public void RestartStoresStatsAndTheBestGameIsNeverLowered()
    {
        GameController game = Play.Match(1, 2);
        game.AddScore(1, 1000000);
        // Restarting records the million as the best game, keeps level 2 (JUNGLE) selected and
        // removes the level, which is back 9 seconds later.
        game.RestartLevel();
        Assert.Equal(1000000, Stats.GetStat(SteamStat.stat_max_points_in_game).m_value);
        Assert.Equal("< JUNGLE >", game.levelLabel.text);
        Assert.Null(GameObject.Find("Level"));
        Engine.Run(9);
        Assert.NotNull(GameObject.Find("Level"));

        // The total is read after the restart, so the exit should add only the 5 new points. The
        // best game stays 1,000,000 even though this game scored only 5.
        int total = Stats.GetStat(SteamStat.stat_points_total).m_value;
        game.ChooseAnimals();
        Play.Choose(game, 1);
        Engine.Run(4.1f);
        game.AddScore(1, 5);
        game.ExitLevel();
        Assert.Equal(1000000, SteamUserStats.storedStats["stat_max_points_in_game"]);
        Assert.Equal(total + 5, SteamUserStats.storedStats["stat_points_total"]);
    }

    [Fact]
    public void PauseStopsTimeAndSwapsTheBackButtons()
    {
        GameController game = Play.Match(1);
        // Pausing sets timeScale to 0, shows the pause back button in the options instead of the
        // main one, and hides the pause opener.
        game.PauseGame();
        Assert.Equal(0, Time.timeScale);
        Assert.True(game.optionsPauseBackButton.activeSelf && !game.optionsMainBackButton.activeSelf && !game.pauseMenuOpen.activeSelf);
        game.ShowPauseCloseObject();
        Assert.True(game.pauseMenuClose.activeSelf);
        // Five seconds while paused leave the timer at the 01:59 it read when Play.Match returned.
        Engine.Run(5);
        Assert.Equal("01:59", game.timerLabel.text);

        game.HidePauseCloseObject();
        game.UnPauseGame();
        Assert.True(!game.optionsPauseBackButton.activeSelf && game.optionsMainBackButton.activeSelf && game.pauseMenuOpen.activeSelf);
        Assert.False(game.pauseMenuClose.activeSelf);
        // One second after unpausing, the timer ticks on to 01:58.
        Engine.Run(1);
        Assert.Equal("01:58", game.timerLabel.text);
    }

    [Fact]
    public void PauseHaltsTheCountdown()
    {
        GameController game = Play.Level(1);
        game.ChooseAnimals();
        Play.Choose(game, 1);
        // Pausing right after the only choice freezes the countdown, so it still shows 3 after 5
        // seconds.
        game.PauseGame();
        Engine.Run(5);
        Assert.Equal("woodnumber3", game.countDownSprite.spriteName);
        game.UnPauseGame();
        // After unpausing, the full 4.1 seconds are still needed to get through go to hidden.
        Engine.Run(4.1f);
        Assert.False(game.countDownSprite.gameObject.activeSelf);
    }

    [Fact]
    public void NextLevelTearsDownTheLevelAndLoadsTheFollowingOne()
    {
        GameController game = Play.Match(1);
        game.AddScore(1, 100);
        // Outbreak is set first so that the test can show NextLevel clears it.
        GameController.Outbreak = true;
        game.NextLevel();
        // NextLevel hides the score panels and timer, zeroes the scores, drops the level,
        // pathfinding and animals, and leaves jungle_drums as the only sequence loop playing.
        Assert.False(game.scoreGUIsGameObject.activeSelf || game.scoreGUIs[0].gameObject.activeSelf || game.timerLabel.gameObject.activeSelf);
        Assert.Equal("0", game.scoreGUIs[0].scoreLabel.text);
        Assert.Null(GameObject.Find("Level"));
        Assert.Null(AstarPath.active);
        Assert.False(GameController.Outbreak);
        Assert.Empty(game.animals);
        Assert.Equal(new[] { "jungle_drums" }, AudioController.playing.Where(n => AudioController.GetAudioItem(n).Loop == AudioItem.LoopMode.LoopSequence));
        Assert.Equal("< JUNGLE >", game.levelLabel.text);

        // Nine seconds later the next level has a chooser for player 1, so joined players are
        // kept, while the timer stays hidden until animals are chosen.
        Engine.Run(9);
        Assert.NotNull(Scene.Chooser(game, 1));
        Assert.False(game.timerLabel.gameObject.activeSelf);
    }

    [Fact]
    public void NextLevelAfterTheLastWrapsToTheFirst()
    {
        GameController game = Play.Match(1, 7);
        // Level 7 is last in NextLevel's order and wraps to level 1, whose label has no left
        // arrow.
        game.NextLevel();
        Assert.Equal("  AFRICA >", game.levelLabel.text);
    }

    [Fact]
    public void ExitLevelReturnsToTheMenuAndDropsThePlayers()
    {
        GameController game = Play.Match(2);
        // ExitLevel returns to the menu and forgets both players, so the next free number is 1
        // again and Next is hidden.
        game.ExitLevel();
        Assert.True(game.mainMenuGameobject.activeInHierarchy);
        Assert.Null(GameObject.Find("Level"));
        Assert.False(game.playerSettingsNextButton.activeSelf);
        Assert.Equal(1, game.GetNextFreePlayerNumber());
        Assert.Equal(new[] { "jungle_drums" }, AudioController.playing.Where(n => AudioController.GetAudioItem(n).Loop == AudioItem.LoopMode.LoopSequence));
    }
}
