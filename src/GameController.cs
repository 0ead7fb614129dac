/*
 * Drives the whole match flow of a local multiplayer animal game: an intro movie, the main menu,
 * player joining by input device, level and match-length selection, level loading, animal picking,
 * a start countdown, the match timer, scoring, the end screen and graphics and audio options. Most
 * steps are chained with Unity's Invoke, so each timed method schedules the next by name. The
 * level-load path is LoadLevel, then LoadTheLevel, then UpdateLevel and HideTheLoadingScreen, then
 * ChooseAnimal for every player, then StartCountdown, StartGame and TimeDown. State is shared
 * through static flags (Outbreak, GameEnds, gamePaused), the players list, the animals cache and
 * the current level and game time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Cached result of the lazy scene lookup done by the instance property.
    /// </summary>
    private static GameController s_Instance = null;

	/// <summary>
	/// Static so that any script can trigger the outbreak phase without a controller reference.
	/// </summary>
	public static bool Outbreak
	{
		get { return outbreak; }
		set 
		{ 
			// SetOutbreak runs before the backing field changes, so its own Outbreak check still
			// sees the old value: only a false-to-true change plays the alarm and music, and
			// setting true twice or setting false does nothing more.
			if( value )
				SetOutbreak(); 
			outbreak = value;
		}
	}

    /// <summary>
    /// True from the moment the match timer hits zero until the next level finishes loading;
    /// AddScore ignores points while it is set.
    /// </summary>
    public static bool GameEnds
    {
        get { return gameEnds; }
        set { gameEnds = value; }
    }

    /// <summary>
    /// Finds the scene's GameController on first use and caches it; later calls return the cached
    /// object without searching again.
    /// </summary>
    public static GameController instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(GameController)) as GameController;
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Set and cleared only by PauseGame and UnPauseGame, which keep it in step with
    /// Time.timeScale.
    /// </summary>
    public static bool gamePaused = false;

    public                          GameObject introGameObject;
    public UITexture                introTexture;

    public                          GameObject mainMenuGameobject;

    public                          UISlider musicSlider;
    public                          UISlider sfxSlider;

    public                          UILabel levelLabel;
    public                          UISprite levelImage;
    public                          UILabel gameTimeLabel;

    public GameObject               playerSettingsNextButton;

    private static bool             outbreak;
    private static bool             gameEnds = false;

    public GameObject               loadingTopGameObject;
    public GameObject               loadingBottomGameObject;

    /// <summary>
    /// One entry per object tagged "Animal" in the loaded level. HideTheLoadingScreen fills it,
    /// ChooseAnimal may shrink it to the chosen animals, StartGame tags the entries, and every exit
    /// path resets it to empty.
    /// </summary>
    public AnimalLvLCache[]         animals = new AnimalLvLCache[0];

    /// <summary>
    /// Filled in Start; each level's number is its 1-based position, so levels[number - 1] is the
    /// level itself and levels[number] is the one after it.
    /// </summary>
    private GameLevel[]             levels = new GameLevel[7];
    /// <summary>
    /// Three match lengths, also stored so that each entry's number is its 1-based index, which the
    /// next/previous choosers rely on.
    /// </summary>
    private GameTime[]              gameTimes = new GameTime[3];

    public Camera                   guiCamera;

    public static bool				player1Attack = false;
	public static bool				player2Attack = false;
	public static bool				player3Attack = false;
	public static bool				player4Attack = false;
	public float					multiplicator_time = 3;

    /// <summary>
    /// Indexed by player number minus one, so player 1 always uses the first score panel.
    /// </summary>
    public List<PlayerScoreGUI>     scoreGUIs = new List<PlayerScoreGUI>();
    /// <summary>
    /// Indexed by final rank, not by player number: the winner's result goes into the first entry.
    /// </summary>
    public List<EndScoreGui>        endScoreGUIs = new List<EndScoreGui>();
    /// <summary>
    /// Joined players, in join order; the list is kept across NextLevel and RestartLevel and
    /// cleared only by DeletePlayerSettings.
    /// </summary>
    private List<Player>            players = new List<Player>();    
    public List<UIPlayerSettingTile> playerSettingTiles = new List<UIPlayerSettingTile>();

    /// <summary>
    /// First number shown by the start countdown; StartCountdown counts it down through zero ("GO")
    /// to -1, when the match begins.
    /// </summary>
    private int                     startCountDown = 3;

    /// <summary>
    /// Seconds the graphics-confirm dialog waits before reverting; CountApplyQuestion treats the
    /// value 10 as its first tick.
    /// </summary>
    private int                     applyCountDown = 10;

    public GameObject               guiBackground;
    public GameObject               endScoreOpenerGameObject;

    public UnityEngine.Object       animalChooserPrefab;

    public UISprite                 countDownSprite;

    public GameObject               scoreGUIsGameObject;

    public List<GameObject>         factsObjects = new List<GameObject>();

    public GameObject               pauseMenuOpen;
    public GameObject               pauseMenuClose;

    public UILabel                  timerLabel;
    public GameObject               timerBackground;

    private GameLevel               currentLevel;
    private GameTime                currentGameTime;

    /// <summary>
    /// Working value of the start countdown, reset from startCountDown each time all players have
    /// picked an animal.
    /// </summary>
    private int                     currentCountDown;
    /// <summary>
    /// Seconds left in the running match, loaded from the chosen game time in ChooseAnimals and
    /// decreased once a second by TimeDown.
    /// </summary>
    private int                     currentTimeDown;

    /// <summary>
    /// Root object named "Level" of the additively loaded scene; destroying it is how a level is
    /// unloaded.
    /// </summary>
    public static Transform         levelTransform;

    /// <summary>
    /// The randomly picked happy and outbreak tracks, kept so the exit paths can stop exactly the
    /// track that is playing; null means none was started.
    /// </summary>
    private static AudioItem        musicHappyItem;
    private static AudioItem        musicOutbreakItem;

    #region "Graphics Properties

    public UILabel                  resolutionLabel;

    /// <summary>
    /// The last pair is the applied-and-kept screen mode; the current pair is what the options menu
    /// currently shows, which may still need confirming.
    /// </summary>
    private Resolution              lastResolution;
    private Resolution              currentResolution;

    private bool                    lastFullscreen;
    private bool                    currentFullscreen;

    public UIToggle                 fullscreenToggle;
    public UIToggle                 shadowToggle;
    public UIToggle                 vsyncToggle;

    public GameObject               graphicsApplyButtonGO;
    public GameObject               applyQuestionGO;
    public GameObject               applyQuestionNoButtonGO;
    public UILabel                  applyQuestionLabel;

    public GameObject               optionsMainBackButton;
    public GameObject               optionsPauseBackButton;
    public GameObject               resumePauseButton;

    public GameObject               endScoreQuestionGO;
    public GameObject               endScoreDialogNextGO;

    /// <summary>
    /// Shadow mode given to every light tagged "Light", now and after each level load.
    /// </summary>
    private LightShadows            currentShadow;
    #endregion

    /// <summary>
    /// Restores audio and graphics settings from PlayerPrefs, builds the level and game-time
    /// tables, applies the saved screen mode and schedules the intro.
    /// </summary>
    void Start()
    {
        Screen.showCursor = false;
        Application.targetFrameRate = -1;

        // Both cameras are forced to 16:9 whatever the window shape.
        Camera.main.aspect = 16.0f / 9.0f;
        guiCamera.aspect = 16.0f / 9.0f;

        // Missing volume keys fall back to full volume, 1.0.
        float sfxLevel = PlayerPrefs.HasKey("SFXVolume") ? PlayerPrefs.GetFloat("SFXVolume") : 1.0f;
        float musicLevel = PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 1.0f;

        sfxSlider.value = sfxLevel;
        AudioController.SetCategoryVolume("SFX", sfxLevel);

        musicSlider.value = musicLevel;
        AudioController.SetCategoryVolume("Music", musicLevel);

		// The seven levels; the third constructor argument is the 1-based number the level
		// navigation indexes with, so levels must stay in that order in the array.
		GameLevel africaLevel = new GameLevel("Africa", "  Africa >", 1, 33.2f, false);
		africaLevel.startAchievement = SteamAchievement.ACH_START_LVL_AFRICA;
		africaLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_AFRICA;

		levels[0] = africaLevel;

		GameLevel jungleLevel = new GameLevel("Jungle", "< Jungle >", 2, 33.2f, false);
		jungleLevel.startAchievement = SteamAchievement.ACH_START_LVL_JUNGLE;
		jungleLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_JUNGLE;

		levels[1] = jungleLevel;

		GameLevel arcticLevel = new GameLevel("Arctic", "< Arctic >", 3, 33.2f, false);
		arcticLevel.startAchievement = SteamAchievement.ACH_START_LVL_ARCTIC;
		arcticLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_ARCTIC;

		levels[2] = arcticLevel;

		GameLevel outbreakLevel = new GameLevel("Outbreak", "< Outbreak >", 4, 33.2f, false);
		outbreakLevel.startAchievement = SteamAchievement.ACH_START_LVL_OUTBREAK;
		outbreakLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_OUTBREAK;
		outbreakLevel.playAlarmByOutbreak = false;
		outbreakLevel.startWithOutbreak = true;
		outbreakLevel.playHappyMusic = false;
		outbreakLevel.playOutbreakMusic = false;
		outbreakLevel.removeUnusedAnimals = true;
		outbreakLevel.alternativeMusic = "fightnomore";

		levels[3] = outbreakLevel;

		GameLevel noescapeLevel = new GameLevel("NoEscape", "< No Escape >", 5, 33.2f, false);
		noescapeLevel.startAchievement = SteamAchievement.ACH_START_LVL_NOESCAPE;
		noescapeLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_NOESCAPE;
		noescapeLevel.playAlarmByOutbreak = false;
		noescapeLevel.startWithOutbreak = true;
		noescapeLevel.playHappyMusic = false;
		noescapeLevel.playOutbreakMusic = false;
		noescapeLevel.removeUnusedAnimals = true;
        noescapeLevel.alternativeMusic = "punkrockshow";

		levels[4] = noescapeLevel;

		GameLevel footballLevel = new GameLevel("Football", "< Soccer Match >", 6, 28f, true);
		footballLevel.startAchievement = SteamAchievement.ACH_START_LVL_SOCCER_MATCH;
		footballLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_SOCCER_MATCH;
		footballLevel.ambienceSounds = new string[0];
        footballLevel.alternativeMusic = "samba";
		footballLevel.playAlarmByOutbreak = false;
		footballLevel.playHappyMusic = false;
		footballLevel.playOutbreakMusic = false;
		footballLevel.removeUnusedAnimals = true;
		footballLevel.levelType = GameLevel.Type.Fun;

		levels[5] = footballLevel;

		GameLevel freefishLevel = new GameLevel("FreeFish", "< Free Fish", 7, 27.9f, true);
		freefishLevel.startAchievement = SteamAchievement.ACH_START_LVL_FREE_FISH;
		freefishLevel.finishAchievement = SteamAchievement.ACH_FINISH_LVL_FREE_FISH;
		freefishLevel.ambienceSounds = new string[] {"ocean"};
		freefishLevel.playAlarmByOutbreak = false;
		freefishLevel.removeUnusedAnimals = true;
		freefishLevel.levelType = GameLevel.Type.Fun;
        
		levels[6] = freefishLevel;

		// The menu starts on the first level and the middle game time.
		currentLevel = levels [0];

        gameTimes[0] = new GameTime(60, "01:00 >", 1);
        gameTimes[1] = new GameTime(120, "< 02:00 >", 2);
        gameTimes[2] = new GameTime(300, "< 05:00", 3);

        currentGameTime = gameTimes[1];

        playerSettingsNextButton.SetActive(false);
        guiBackground.SetActive(false);

        // init gfx
        
        // set resolution
        if (PlayerPrefs.HasKey("Res_H") == true)
        {
            // Searches the available modes for the saved width and height. If none match,
            // the current screen mode is kept.
            currentResolution = Screen.currentResolution;
            Resolution[] ress = Screen.resolutions;

            foreach (Resolution res in ress)
            {
                if (res.height == PlayerPrefs.GetInt("Res_H"))
                {
                    if (res.width == PlayerPrefs.GetInt("Res_W"))
                    {
                        currentResolution = res;
                        break;
                    }
                }
            }
        }
        else
        {
            currentResolution = Screen.currentResolution;
        }

        if (PlayerPrefs.HasKey("Res_FullScreen") == true)
        {
            // Fullscreen defaults to on when no preference was saved.
            currentFullscreen = (PlayerPrefs.GetInt("Res_FullScreen") == 1) ? true : false;
            lastFullscreen = currentFullscreen;
        }
        else
        {
            currentFullscreen = true;
            lastFullscreen = currentFullscreen;
        }

        lastFullscreen = currentFullscreen;
        fullscreenToggle.value = currentFullscreen;

        Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullscreen);
        lastResolution = currentResolution;

        resolutionLabel.text = currentResolution.width.ToString() + "x" + currentResolution.height.ToString();

        // Arrows in the label show which directions can still be stepped: the last entry of
        // Screen.resolutions gets only "< ", the first only " >", any other both.
        if (currentResolution.Equals(Screen.resolutions[Screen.resolutions.Length - 1]))
        {
            resolutionLabel.text = "< " + resolutionLabel.text;
        }
        else if (currentResolution.Equals(Screen.resolutions[0]))
        {
            resolutionLabel.text = resolutionLabel.text + " >";
        }
        else
        {
            resolutionLabel.text = "< " + resolutionLabel.text + " >";
        }

        // set shadow
        if (PlayerPrefs.HasKey("Res_Shadow") == true)
        {
            // The saved value 1 means hard shadows and any other value none; with no saved key,
            // hard shadows are the default.
            currentShadow = (PlayerPrefs.GetInt("Res_Shadow") == 1) ? LightShadows.Hard : LightShadows.None;
            shadowToggle.value = (PlayerPrefs.GetInt("Res_Shadow") == 1) ? true : false;
        }
        else
        {
            currentShadow = LightShadows.Hard;
            shadowToggle.value = true;
        }

        // set vsync
        if (PlayerPrefs.HasKey("Res_VSync") == true)
        {
            // The saved flag maps to a vSyncCount of 1 or 0; vsync is on by default.
            QualitySettings.vSyncCount = (PlayerPrefs.GetInt("Res_VSync") == 1) ? 1 : 0;
            vsyncToggle.value = (PlayerPrefs.GetInt("Res_VSync") == 1) ? true : false;
        }
        else
        {
            QualitySettings.vSyncCount = 1;
            vsyncToggle.value = true;
        }

        // The intro starts two seconds after start-up; PlayIntro then schedules the main menu
        // seven seconds later.
        Invoke("PlayIntro", 2.0f);
    }

    /// <summary>
    /// Shows the intro object and starts its movie texture with a separate audio item, since the
    /// movie and its sound are played through different systems.
    /// </summary>
    private void PlayIntro()
    {
        introGameObject.SetActive(true);

        var movieTexture = (MovieTexture)introTexture.mainTexture;

		AudioController.Play("seltatro audio");

        movieTexture.Play();

        Invoke("InitMainMenu", 7.0f);
    }

    /// <summary>
    /// Stops the intro movie and its audio, shows the main menu and starts the menu drum loop.
    /// </summary>
    private void InitMainMenu()
    {
        introGameObject.SetActive(false);
        var movieTexture = (MovieTexture)introTexture.mainTexture;
        movieTexture.Stop();

		AudioController.Stop ("seltatro audio");

        guiBackground.SetActive(true);
        mainMenuGameobject.SetActive(true);

        AudioItem item = AudioController.GetAudioItem("jungle_drums");
        // The loop mode is set on the audio item before Play so the menu music repeats; the same
        // three steps recur whenever the game returns to the menu.
        item.Loop = AudioItem.LoopMode.LoopSequence;
        AudioController.Play("jungle_drums");
    }

    void Update()
    {
        UpdateMultiplicators();
    }

    /// <summary>
    /// Each frame takes the frame time off every player's multiplier timer and calls MultiTimeOver
    /// while it is at or below zero; since deltaTime is zero at timeScale 0, pausing freezes these
    /// timers.
    /// </summary>
    private void UpdateMultiplicators()
    {
        foreach (Player player in players)
        {
            player.mp_time -= Time.deltaTime;
            if (player.mp_time <= 0)
            {
                player.MultiTimeOver();
            }
        }
    }

    /// <summary>
    /// Activates one fact object chosen at random; the integer Range excludes its upper bound, so
    /// every index from 0 to Count - 1 can be picked. HideTheLoadingScreen hides them all again.
    /// </summary>
    private void ShowRandomFact()
    {
        int indexFact = UnityEngine.Random.Range(0, factsObjects.Count);
        factsObjects[indexFact].SetActive(true);
    }

    /// <summary>
    /// Joins a device as a new player with the lowest free number and wires that number's score
    /// panel to the player; a device that has already joined instead acts as a click on the Next
    /// button.
    /// </summary>
    public void AddPlayer(InControl.InputDevice device)
    {
        if (!PlayerExists(device))
        {
            // add player
            int nextFreeNumber = GetNextFreePlayerNumber();

            // Player numbers start at 1, so panel and tile lists are indexed with number - 1.
            PlayerScoreGUI scoreGUI = scoreGUIs[nextFreeNumber - 1];

            // The player reports score changes and multiplier expiry through these delegates
            // straight to its own score panel.
            Player player = new Player(nextFreeNumber, new Player.PlayerScoreHandler(scoreGUI.OnScoreChanged), new Player.MultiTimeHandler( scoreGUI.OnMultiTimeEnds ));
            player.device = device;
            players.Add(player);

            playerSettingTiles[nextFreeNumber - 1].SetDevice(device);
            AudioController.Play("button_click_choose");

            // one player ready
            playerSettingsNextButton.SetActive(true);

        }
        else
        {
            Debug.Log("Player already there");
            // Pressing join again with an already joined device acts as a click on the Next
            // button.
            UICamera.Notify(playerSettingsNextButton, "OnClick", null);
        }
    }

    /// <summary>
    /// Walks the list once, raising the candidate each time a player holds it. With players
    /// numbered 1, 2, 3 in that order it returns 4; with no players it returns 1.
    /// </summary>
    public int GetNextFreePlayerNumber()
    {
        int number = 1;
        foreach (Player player in players)
        {
            if (player.playerNumber == number)
                number++;
        }

        return number;
    }

    /// <summary>
    /// Devices are compared by reference, so one physical controller can join only once.
    /// </summary>
    public bool PlayerExists(InControl.InputDevice device)
    {
        foreach (Player player in players)
        {
            if (player.device == device)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Iterates over a copy because removing from the list being enumerated would throw; every
    /// player with the given number is removed.
    /// </summary>
    private void RemovePlayer(int number)
    {
        List<Player> playersCopy = new List<Player>(players);
        foreach (Player player in playersCopy)
        {
            if (player.playerNumber == number)
            {
                players.Remove(player);
            }
        }
    }

    /// <summary>
    /// Clears the device tiles and each player's animal choice and score, but keeps the players
    /// themselves, so the same group can play the next level.
    /// </summary>
    private void ResetPlayerSettings()
    {
        foreach (UIPlayerSettingTile playerSettingTile in playerSettingTiles)
        {
            playerSettingTile.ResetDevice();
        }

        foreach (Player player in players)
        {
            player.animalChoosen = false;
            player.animalTransform = null;
            player.score = 0;
        }
    }

    /// <summary>
    /// Full reset to the no-player state: the Next button is hidden again until someone joins.
    /// </summary>
    public void DeletePlayerSettings()
    {
        ResetPlayerSettings();
        players.Clear();
        playerSettingsNextButton.SetActive(false);
    }

    /// <summary>
    /// Adds points to the player with the matching number and re-ranks; does nothing after the
    /// timer has ended the match.
    /// </summary>
    public void AddScore(int playerNumber, int score)
    {
        if (GameEnds)
            return;

        foreach (Player player in players)
        {
            if (player.playerNumber == playerNumber)
            {
                player.AddScore(score);
                break;
            }
        }

        RefreshTrophys();
    }

    /// <summary>
    /// Ranks by descending score and tells each player's panel its place, 1 for the leader. LINQ
    /// ordering is stable, so tied players keep their join order.
    /// </summary>
    private void RefreshTrophys()
    {
        List<Player> rankedPlayers = (from player in players
                         orderby player.score descending
                         select player).ToList();

        int counter = 1;
        foreach (Player player in rankedPlayers)
        {
            scoreGUIs[player.playerNumber - 1].SetPlace(counter);
            counter++;            
        }
    }

    public void HidePauseOpenObject()
    {
        pauseMenuOpen.SetActive(false);
    }

    public void ShowPauseOpenObject()
    {
        pauseMenuOpen.SetActive(true);
    }

    public void ShowPauseCloseObject()
    {
        pauseMenuClose.SetActive(true);
    }

    public void HidePauseCloseObject()
    {
        pauseMenuClose.SetActive(false);
    }

    /// <summary>
    /// Tears the current level down and loads the following one, wrapping from the last level back
    /// to the first. Players stay joined, but their scores and animal choices are cleared.
    /// </summary>
    public void NextLevel()
    {
        foreach (PlayerScoreGUI scoreGUI in scoreGUIs)
        {
            scoreGUI.Reset();
            scoreGUI.gameObject.SetActive(false);
        }

        endScoreQuestionGO.SetActive(false);
        scoreGUIsGameObject.SetActive(false);
        HidePauseOpenObject();
        HidePauseCloseObject();
        timerLabel.gameObject.SetActive(false);
        timerBackground.gameObject.SetActive(false);

        foreach (string ambienceSound in currentLevel.ambienceSounds)
        {
            AudioController.Stop(ambienceSound);
            AudioController.Stop(ambienceSound); // fast isnt there
        }

        if (currentLevel.alternativeMusic.Length > 0)
            AudioController.Stop(currentLevel.alternativeMusic);

        if (musicHappyItem != null)
            AudioController.Stop(musicHappyItem.Name);

        if (musicOutbreakItem != null)
            AudioController.Stop(musicOutbreakItem.Name);            

        AudioItem item = AudioController.GetAudioItem("jungle_drums");
        item.Loop = AudioItem.LoopMode.LoopSequence;
        AudioController.Play("jungle_drums");

		// The level scene was loaded additively, so its root must be destroyed explicitly before
		// the next one is loaded.
		Destroy (levelTransform.gameObject);

		// Lets the pathfinding system release the old level's graph before UpdateLevel scans the
		// new one.
		AstarPath.active.OnDestroy( );

        CancelInvoke("TimeDown");
        CancelStartCountdown();

		// Setting false only stores the flag; it never triggers SetOutbreak.
		Outbreak = false;
		animals = new AnimalLvLCache[0];

        ResetPlayerSettings();

        // Level numbers are 1-based, so levels[number] is the next level. For example, Jungle (2)
        // leads to levels[2], Arctic, and the last level (7) wraps to levels[0].
        if (currentLevel.number == levels.Length)
        {
            currentLevel = levels[0];
        }
        else
        {
            currentLevel = levels[currentLevel.number];
        }

        levelLabel.text = currentLevel.displayName.ToUpper();
        levelImage.spriteName = "lvlpic_" + currentLevel.name.ToLower();

        LoadLevel();
    }

    /// <summary>
    /// Same teardown as NextLevel, then reloads the same level with the same players.
    /// </summary>
    public void RestartLevel()
	{
        // Stats are stored before the score GUIs and player scores are reset below, unless the
        // match end has already stored them.
        if (!GameEnds)
            SetPlayerPoints(players);

        foreach (PlayerScoreGUI scoreGUI in scoreGUIs)
        {
            scoreGUI.Reset();
            scoreGUI.gameObject.SetActive(false);
        }

        endScoreQuestionGO.SetActive(false);
        scoreGUIsGameObject.SetActive(false);
        HidePauseOpenObject();
        HidePauseCloseObject();
        timerLabel.gameObject.SetActive(false);
        timerBackground.gameObject.SetActive(false);

        foreach( string ambienceSound in currentLevel.ambienceSounds )
		{
			AudioController.Stop( ambienceSound );
			AudioController.Stop( ambienceSound ); // fast isnt there
		}

        if (currentLevel.alternativeMusic.Length > 0)
            AudioController.Stop(currentLevel.alternativeMusic);

		if( musicHappyItem != null )
			AudioController.Stop( musicHappyItem.Name );

		if( musicOutbreakItem != null )
			AudioController.Stop( musicOutbreakItem.Name );		

        AudioItem item = AudioController.GetAudioItem("jungle_drums");
        item.Loop = AudioItem.LoopMode.LoopSequence;
        AudioController.Play("jungle_drums");

        Destroy(levelTransform.gameObject);

        AstarPath.active.OnDestroy( );

        CancelInvoke("TimeDown");
        CancelStartCountdown();

		Outbreak = false;
		animals = new AnimalLvLCache[0];

        ResetPlayerSettings();

        LoadLevel();
    }

    /// <summary>
    /// Same teardown as RestartLevel, but returns to the menu background and removes all players
    /// instead of loading a level.
    /// </summary>
    public void ExitLevel()
    {
        if (!GameEnds)
            SetPlayerPoints(players);

        foreach (PlayerScoreGUI scoreGUI in scoreGUIs)
        {
            scoreGUI.Reset();
            scoreGUI.gameObject.SetActive(false);
        }

        endScoreQuestionGO.SetActive(false);
        scoreGUIsGameObject.SetActive(false);
        HidePauseOpenObject();
        HidePauseCloseObject();
        timerLabel.gameObject.SetActive(false);
        timerBackground.gameObject.SetActive(false);

        foreach (string ambienceSound in currentLevel.ambienceSounds)
        {
            AudioController.Stop(ambienceSound);
            AudioController.Stop(ambienceSound); // fast isnt there
        }

        if (currentLevel.alternativeMusic.Length > 0)
            AudioController.Stop(currentLevel.alternativeMusic);

        if (musicHappyItem != null)
            AudioController.Stop(musicHappyItem.Name);

        if (musicOutbreakItem != null)
            AudioController.Stop(musicOutbreakItem.Name);            
		
        guiBackground.SetActive(true);

        AudioItem item = AudioController.GetAudioItem("jungle_drums");
        item.Loop = AudioItem.LoopMode.LoopSequence;
        AudioController.Play("jungle_drums");

        Destroy(levelTransform.gameObject);

        AstarPath.active.OnDestroy( );

        CancelInvoke("TimeDown");
        CancelStartCountdown();

		Outbreak = false;
		animals = new AnimalLvLCache[0];

        DeletePlayerSettings();
    }

    /// <summary>
    /// Shows a random fact as a loading screen and loads the level after three seconds.
    /// </summary>
    public void LoadLevel()
    {
        guiBackground.SetActive(false);

        ShowRandomFact();

        Invoke("LoadTheLevel", 3.0f);
    }

    /// <summary>
    /// Adds the level scene, named after the lowercase level name, to the running scene, then
    /// schedules the setup steps: one second later the pathfinding scan and lights, six seconds
    /// later the loading screen is hidden. The menu drums fade out over two seconds.
    /// </summary>
    private void LoadTheLevel()
    {
        endScoreQuestionGO.SetActive(false);

        Application.LoadLevelAdditive(currentLevel.name.ToLower());

        Invoke("UpdateLevel", 1.0f);
        Invoke("HideTheLoadingScreen", 6.0f);
        AudioController.Stop("jungle_drums", 2.0f);
    }

    /// <summary>
    /// Runs once the added scene is in place: builds the pathfinding graph, applies the shadow
    /// setting to the new lights and uses the level's camera field of view.
    /// </summary>
    private void UpdateLevel()
    {
        AstarPath.active.Scan();
        UpdateLights();

        Camera.main.fieldOfView = currentLevel.cameraFieldOfView;
    }

    /// <summary>
    /// Final load step: re-arms scoring, starts the level's music and ambience, caches the level's
    /// animals and gives each player an animal chooser.
    /// </summary>
    private void HideTheLoadingScreen()
    {
        GameEnds = false;

        // The loaded scene must contain an object named "Level"; the exit paths destroy it to
        // unload the level.
        levelTransform = GameObject.Find( "Level" ).transform;

        if (currentLevel.playHappyMusic)
        {
            AudioCategory levelMusic = AudioController.GetCategory("MusicHappy");
            int levelMusicIndex = UnityEngine.Random.Range(0, levelMusic.AudioItems.Length);            
            AudioItem audioItem = levelMusic.AudioItems[levelMusicIndex];
            musicHappyItem = audioItem;
            audioItem.Loop = AudioItem.LoopMode.LoopSequence;
            AudioController.Play(audioItem.Name);
        }
        else
        {
            // Cleared so the exit paths do not stop a track from an earlier level.
            musicHappyItem = null;
        }

        foreach (string ambienceSound in currentLevel.ambienceSounds)
        {
            AudioItem item = AudioController.GetAudioItem(ambienceSound);
            item.Loop = AudioItem.LoopMode.LoopSequence;
            AudioController.Play(ambienceSound);
        }

        if (currentLevel.alternativeMusic.Length > 0)
        {
            AudioItem item = AudioController.GetAudioItem(currentLevel.alternativeMusic);
            item.Loop = AudioItem.LoopMode.LoopSequence;
            AudioController.Play(currentLevel.alternativeMusic);
        }

        foreach (PlayerScoreGUI scoreGUI in scoreGUIs)
        {
            scoreGUI.gameObject.SetActive(false);
        }

		// Every animal in the level is cached, whether or not a player picks it later.
		GameObject[] animalObjects = GameObject.FindGameObjectsWithTag ("Animal");
		List<AnimalLvLCache> newAnimals = new List<AnimalLvLCache>();
		foreach( GameObject animalGameObject in animalObjects )
		{
			AnimalLvLCache animalCache = new AnimalLvLCache();
			animalCache.animalTransform = animalGameObject.transform;
			newAnimals.Add( animalCache );
        }
        animals = newAnimals.ToArray();

        // Player k's chooser starts on the k-th tagged animal, so the level needs at least as many
        // animals as players.
        int counter = 0;
        foreach (Player player in players)
        {
			GameObject animalChooserObject = Instantiate(this.animalChooserPrefab) as GameObject;
			Transform animalChooserTransform = animalChooserObject.transform;
            animalChooserTransform.parent = animals[counter].animalTransform;
            animalChooserTransform.localPosition = Vector3.zero;
            animalChooserTransform.localRotation = Quaternion.identity;
            animalChooserTransform.localScale = Vector3.one;

			// Small animals get an enlarged chooser: with a parent scale of 0.5 the local scale
			// becomes 1 + 0.5 + 0.05 = 1.55 per axis, which shows at 0.775 in the world after the
			// parent's scale is applied.
			if( animalChooserTransform.parent.localScale.x < 1f )
			{
				animalChooserTransform.localScale = Vector3.one + animalChooserTransform.parent.localScale + (animalChooserTransform.parent.localScale * 0.1f);
			}

            AnimalChooser animalChooser = animalChooserObject.GetComponent<AnimalChooser>();
            animalChooser.device = player.device;
            animalChooser.player = player;

            counter++;
        }

        foreach (GameObject factObject in factsObjects)
            factObject.SetActive(false);

        // Acts as a click on the loading-screen object to close it.
        UICamera.Notify(loadingBottomGameObject, "OnClick", null);
    }

    /// <summary>
    /// Shows the score panels of joined players and the pause button, and loads the timer from the
    /// chosen game time; the timer only starts running in StartGame.
    /// </summary>
    public void ChooseAnimals()
    {
        guiBackground.SetActive(false);

        foreach (Player player in players)
        {
            scoreGUIs[player.playerNumber - 1].gameObject.SetActive(true);
        }

        scoreGUIsGameObject.SetActive(true);

        ShowPauseOpenObject();

        timerLabel.text = SecondsToString(currentGameTime.seconds);
        currentTimeDown = currentGameTime.seconds;
        timerLabel.gameObject.SetActive(true);
        timerBackground.gameObject.SetActive(true);
    }

    /// <summary>
    /// Formats seconds as mm:ss using only the minute and second parts of the TimeSpan: 300 gives
    /// "05:00", 119 gives "01:59"; whole hours would be dropped.
    /// </summary>
    private string SecondsToString(int secs)
    {
        TimeSpan t = TimeSpan.FromSeconds(secs);
        return string.Format("{0:D2}:{1:D2}",
                                t.Minutes,
                                t.Seconds);
    }

    /// <summary>
    /// Groups thousands with no decimals in the current culture, for example 12345 as "12,345" in
    /// English.
    /// </summary>
    public static string FormatScoreNumber( int score )
    {
        return string.Format( "{0:n0}", score );
    }

    /// <summary>
    /// Records one player's pick; once every player has picked, it locks the choosers, unlocks a
    /// per-animal achievement, optionally removes unpicked animals and starts the countdown.
    /// </summary>
    public void ChooseAnimal(Player player, Transform animalTransform)
    {
        player.animalChoosen = true;
        player.animalTransform = animalTransform;

        // A single player without a pick keeps the countdown from starting.
        bool allChosen = true;
        foreach (Player player2 in players)
        {
            if (!player2.animalChoosen)
                allChosen = false;
        }

        if (allChosen)
        {
            // The first number is shown right away; the first StartCountdown call sets the same
            // sprite again and plays its beep.
            currentCountDown = startCountDown;
            countDownSprite.spriteName = "woodnumber" + currentCountDown;
            countDownSprite.gameObject.SetActive(true);

            foreach (Player player3 in players)
            {
                AnimalChooser animalChooser = player3.animalTransform.GetComponentInChildren<AnimalChooser>();
                // Stops chooser input so players cannot switch animals during the countdown.
                animalChooser.inputStop = true;

                AnimalAI animalAI = player3.animalTransform.GetComponentInChildren<AnimalAI>();

                // Names not listed keep ACH_NONE, which is still passed to UnlockAchievement
                // below.
                SteamAchievement playCharacter = SteamAchievement.ACH_NONE;

                if (animalAI.animalName == "elephant")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_ELEPHANT;
                }
                else if (animalAI.animalName == "zebra")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_ZEBRA;
                }

                if (animalAI.animalName == "rhino")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_RHINO;
                }

                if (animalAI.animalName == "giraffe")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_GIRAFFE;
                }

                if (animalAI.animalName == "crocodile")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_CROCODILE;
                }

                if (animalAI.animalName == "phyton")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_PHYTON;
                }

                if (animalAI.animalName == "tiger")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_TIGER;
                }

                if (animalAI.animalName == "gorilla")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_GORILLA;
                }

                if (animalAI.animalName == "snowtiger")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_SNOWTIGER;
                }

                if (animalAI.animalName == "penguin")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_PENGUIN;
                }

                if (animalAI.animalName == "polarbear")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_POLARBEAR;
                }

                if (animalAI.animalName == "reindeer")
                {
                    playCharacter = SteamAchievement.ACH_PLAY_REINDEER;
                }

                SteamManager.StatsAndAchievements.UnlockAchievement(playCharacter);

            }

            // Levels marked this way destroy every cached animal nobody picked and keep only the
            // picked ones in the cache.
            if (currentLevel.removeUnusedAnimals)
            {
                bool isPlayer = false;
                List<AnimalLvLCache> animalLvls = new List<AnimalLvLCache>();
                foreach (AnimalLvLCache animalLvl in GameController.instance.animals)
                {
                    isPlayer = false;
                    foreach (Player player2 in players)
                    {
                        if (player2.animalTransform == animalLvl.animalTransform)
                        {
                            isPlayer = true;
                            break;
                        }
                    }

                    if (isPlayer)
                    {
                        animalLvls.Add(animalLvl);
                    }
                    else
                    {
                        Destroy(animalLvl.animalTransform.gameObject);
                    }
                }

                GameController.instance.animals = animalLvls.ToArray();
            }

            // Delay 0 starts the countdown chain on the next Invoke check rather than inside this
            // call.
            Invoke("StartCountdown", 0);
        }
    }

    /// <summary>
    /// Undoes a pick; the countdown only starts once ChooseAnimal finds every player has picked
    /// again.
    /// </summary>
    public void CancelAnimal(Player player)
    {
        player.animalChoosen = false;
        player.animalTransform = null;
    }

    /// <summary>
    /// Puts each picked animal under its player's control, tags it, marks it in the animal cache,
    /// starts an outbreak for levels that begin with one, and starts the match timer.
    /// </summary>
    private void StartGame()
    {
        Debug.Log("GO");
        foreach (Player player in players)
        {
            // The controller is added at match start, so the animals stay idle during selection
            // and the countdown.
            PlayerController playerController = player.animalTransform.gameObject.AddComponent<PlayerController>();
            playerController.device = player.device;

            string playerTag = "Player " + player.playerNumber;

            // Every child of the animal gets the "Player N" tag, so any collider on it can be
            // traced back to its player.
            Transform[] childTransforms = player.animalTransform.GetComponentsInChildren<Transform>();
            foreach (Transform child in childTransforms)
            {
                child.tag = playerTag;
            }

            // set tag to animalCache
            foreach (AnimalLvLCache animalLvl in GameController.instance.animals)
            {
                if (player.animalTransform == animalLvl.animalTransform)
                {
                    animalLvl.animalTag = playerTag;
                    animalLvl.isPlayer = true;
                    break;
                }
            }
        }

        // Levels that begin in outbreak go through the same setter, so SetOutbreak runs here.
        if (currentLevel.startWithOutbreak)
        {
            Outbreak = true;
        }

        SteamManager.StatsAndAchievements.UnlockAchievement(currentLevel.startAchievement);

        // Delay 0 means the first tick already takes one second off: a 120-second match shows
        // 01:59 at once.
        Invoke("TimeDown", 0);
    }

    /// <summary>
    /// One tick per second: it lowers the remaining time and reschedules itself until zero, when
    /// the match ends. Invoke runs on scaled time, so pausing with timeScale 0 also stops the
    /// timer.
    /// </summary>
    private void TimeDown()
    {
        currentTimeDown -= 1;

        timerLabel.text = SecondsToString(currentTimeDown);

        // Exactly zero ends the match, plays the end sound and shows the results; no further tick
        // is scheduled.
        if (currentTimeDown == 0)
        {
            AudioController.Play("game_ends");
            GameEnds = true;
            ShowEndScore();
        }
        else if (currentTimeDown <= 10)
        {
            // After the decrement, values 10 down to 1 play a warning sound each second.
            AudioController.Play("timedown");
            Invoke("TimeDown", 1);
        }
        else
        {
            Invoke("TimeDown", 1);
        }
    }

    /// <summary>
    /// Runs once a second from 3: shows 3, 2 and 1 with a short beep, then "GO" with a long beep,
    /// and one second after "GO" (the -1 case) hides the sprite and starts the match.
    /// </summary>
    private void StartCountdown()
    {
        if (currentCountDown == -1)
        {
            countDownSprite.gameObject.SetActive(false);
            StartGame();
        }
        else if (currentCountDown == 0)
        {
            AudioController.Play("countdown_beep_long");
            countDownSprite.spriteName = "woodgo";
        }
        else if (currentCountDown > 0)
        {
            AudioController.Play("countdown_beep");
            countDownSprite.spriteName = "woodnumber" + currentCountDown;
        }

        currentCountDown--;

        // After -1 the value becomes -2 and the chain stops, so StartGame runs only once per
        // countdown.
        if (currentCountDown >= -1)
        {
            Invoke("StartCountdown", 1);
        }
    }

    /// <summary>
    /// Used by every exit path so that a countdown still running cannot start a match in a level
    /// that has been torn down.
    /// </summary>
    private void CancelStartCountdown()
    {
        CancelInvoke("StartCountdown");
        countDownSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the final ranking, unlocks the finish achievements, records stats and opens the
    /// end-score dialog six seconds later.
    /// </summary>
    private void ShowEndScore()
    {
        pauseMenuOpen.SetActive(false);

        foreach (EndScoreGui endScoreGui in endScoreGUIs)
            endScoreGui.Hide();

        // Same descending ranking as RefreshTrophys; the result panel with index i shows the
        // player in place i + 1.
        List<Player> rankedPlayers = (from player in players
                                    orderby player.score descending
                                    select player).ToList();

        int counter = 0;
        foreach (Player player in rankedPlayers)
        {
            endScoreGUIs[counter].SetScore(player.playerNumber, player.score);
            counter++;
        }

        if (currentLevel.levelType == GameLevel.Type.Destruction)
        {
            SteamManager.StatsAndAchievements.UnlockAchievement(SteamAchievement.ACH_FINISH_A_DESTRUCTION_LVL);
        }

        SteamManager.StatsAndAchievements.UnlockAchievement(currentLevel.finishAchievement);

        // Unlocks the all-levels achievement once no level's finish achievement reports as not
        // achieved; a level whose achievement cannot be found does not block it.
        bool isRampage = true;
        foreach (GameLevel level in this.levels)
        {
            StatsAndAchievements.Achievement_t achievement = SteamManager.StatsAndAchievements.GetAchievement(level.finishAchievement);
            if (achievement != null && achievement.m_bAchieved == false)
            {
                isRampage = false;
                break;
            }
        }

        if (isRampage)
            SteamManager.StatsAndAchievements.UnlockAchievement(SteamAchievement.ACH_RAMPAGE_WORLD);

        // Records stats here and sets GameEnds, so a later RestartLevel or ExitLevel does not
        // count the same match twice.
        SetPlayerPoints(rankedPlayers);

        UICamera.Notify(endScoreOpenerGameObject, "OnClick", null);

        Invoke("ShowEndScoreDialog", 6f);
    }

    /// <summary>
    /// Adds every score to the total-points stat and raises the best-game stat only if this match's
    /// highest score beats it, then stores the stats. With scores 300 and 500 and a stored best of
    /// 400, the total grows by 800 and the best becomes 500.
    /// </summary>
    private void SetPlayerPoints(List<Player> players)
    {
        int max_points = 0;
        foreach (Player player in players)
        {
            if (player.score > max_points)
            {
                max_points = player.score;
            }

            SteamManager.StatsAndAchievements.AddStat(SteamStat.stat_points_total, player.score, false);
        }

        StatsAndAchievements.Stat_t outStat = SteamManager.StatsAndAchievements.GetStat(SteamStat.stat_max_points_in_game);
        // max_points starts at 0, so scores of zero or less never change the best-game stat, and
        // nothing is set when the stat cannot be read.
        if (outStat != null && max_points > outStat.m_value)
        {
            SteamManager.StatsAndAchievements.SetStat(SteamStat.stat_max_points_in_game, max_points, false);
        }

        SteamManager.StatsAndAchievements.StoreStats();
    }

    /// <summary>
    /// Shows the question after the result animation and gives its Next button focus for controller
    /// input.
    /// </summary>
    private void ShowEndScoreDialog()
    {
        endScoreQuestionGO.SetActive(true);
        UICamera.selectedObject = endScoreDialogNextGO;
    }

    /// <summary>
    /// Starts the outbreak phase: in levels that ask for it, an alarm, gate closing and sirens,
    /// then the ambience stops, the happy music fades and a random outbreak track plays if the
    /// level has one.
    /// </summary>
    private static void SetOutbreak()
    {
        // Reached only from the Outbreak setter before the field changes, so this returns when an
        // outbreak is already running.
        if (Outbreak)
            return;

        // Gate and siren objects are found by tag, and objects without an Animation component are
        // skipped.
        if( instance.currentLevel.playAlarmByOutbreak )
		{
			AudioController.Play( "alarm1" );

			GameObject[] gateObjects = GameObject.FindGameObjectsWithTag( "Gate" );
			foreach( GameObject gateObject in gateObjects )
			{
				Animation gateAnimation = gateObject.GetComponent<Animation>( );
				if( gateAnimation != null )
				{
					gateAnimation.Play( "closegate" );
				}
			}

			GameObject[] sirensObjects = GameObject.FindGameObjectsWithTag( "Siren" );
			foreach( GameObject sirenObject in sirensObjects )
			{
				Animation sirenAnimation = sirenObject.GetComponent<Animation>( );
				if( sirenAnimation != null )
				{
					sirenAnimation.Play( "siren" );
				}
			}
		}

        foreach (string ambienceSound in instance.currentLevel.ambienceSounds)
        {
            AudioController.Stop(ambienceSound);
            AudioController.Stop(ambienceSound);
        }

		// The happy music fades out over half a second rather than cutting off.
		if( musicHappyItem != null )
			AudioController.Stop( musicHappyItem.Name, 0.5f );

		if( instance.currentLevel.playOutbreakMusic )
		{
			AudioCategory levelMusic = AudioController.GetCategory("MusicOutbreak");
			int levelMusicIndex = UnityEngine.Random.Range(0, levelMusic.AudioItems.Length);            
			AudioItem audioItem = levelMusic.AudioItems[levelMusicIndex];
			musicOutbreakItem = audioItem;
			audioItem.Loop = AudioItem.LoopMode.LoopSequence;
			AudioController.Play(audioItem.Name);
		}
    }

    /// <summary>
    /// Freezes the game by setting the time scale to zero, which also halts Invoke chains and the
    /// multiplier timers, and turns the options menu's back button into the pause-menu version.
    /// </summary>
    public void PauseGame()
    {
        if (!gamePaused)
        {
            Debug.Log("PAUSE");

            UICamera.selectedObject = resumePauseButton;

            optionsPauseBackButton.SetActive(true);
            optionsMainBackButton.SetActive(false);

            AudioController.Play("game_paused");

            gamePaused = true;
            pauseMenuOpen.SetActive(false);

            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Reverses PauseGame and restores normal time; calls made while not paused do nothing.
    /// </summary>
    public void UnPauseGame()
    {
        if (gamePaused)
        {
            Debug.Log("UNPAUSE");

            optionsPauseBackButton.SetActive(false);
            optionsMainBackButton.SetActive(true);

            AudioController.Play("game_paused");

            gamePaused = false;
            ShowPauseOpenObject();

            Time.timeScale = 1;
        }
    }

    private Color blueColor = new Color32(88, 207, 238, 255);
    /// <summary>
    /// Maps player numbers 1 to 4 to red, a light blue, green and yellow; any other number gets
    /// white.
    /// </summary>
    public Color PlayerNumberToColor(int number)
    {
        switch(number)
        {
            case 1: return Color.red;
            case 2: return blueColor;
            case 3: return Color.green;
            case 4: return Color.yellow;
            default: return Color.white;
        }
    }

    /// <summary>
    /// Steps the menu selection forward without wrapping, using the current number as the index of
    /// the following level, and refreshes the label and preview image.
    /// </summary>
    public void ChooseNextLevel()
    {
        if (currentLevel == levels[levels.Length - 1])
        {
            return;
        }

        currentLevel = levels[currentLevel.number];
        levelLabel.text = currentLevel.displayName.ToUpper();
        levelImage.spriteName = "lvlpic_" + currentLevel.name.ToLower();
    }

    public void ChoosePreviousLevel()
    {
        if (currentLevel == levels[0])
        {
            return;
        }

        // With 1-based numbers, number - 2 is the index of the previous level: Jungle (2) goes to
        // levels[0], Africa.
        currentLevel = levels[currentLevel.number - 2];
        levelLabel.text = currentLevel.displayName.ToUpper();
        levelImage.spriteName = "lvlpic_" + currentLevel.name.ToLower();
    }

    public void ChooseNextGameTime()
    {
        if (currentGameTime == gameTimes[gameTimes.Length - 1])
        {
            return;
        }

        // The same 1-based indexing as the level choosers, without wrapping at either end.
        currentGameTime = gameTimes[currentGameTime.number];
        gameTimeLabel.text = currentGameTime.displayName.ToUpper();
    }

    public void ChoosePreviousGameTime()
    {
        if (currentGameTime == gameTimes[0])
        {
            return;
        }

        currentGameTime = gameTimes[currentGameTime.number - 2];
        gameTimeLabel.text = currentGameTime.displayName.ToUpper();
    }

    public void AdjustMusicVolume()
    {
        // A slider at zero is stored and applied as 0.001, so the saved and applied volume is
        // never exactly zero.
        float value = UIProgressBar.current.value == 0 ? 0.001f : UIProgressBar.current.value;
        AudioController.SetCategoryVolume("Music", value);
        PlayerPrefs.SetFloat("MusicVolume", value);
    }

    public void AdjustSFXVolume()
    {
        float value = UIProgressBar.current.value == 0 ? 0.001f : UIProgressBar.current.value;
        AudioController.SetCategoryVolume("SFX", value);
        PlayerPrefs.SetFloat("SFXVolume", value);
    }

    /// <summary>
    /// Moves the pending resolution one step on in Screen.resolutions, staying on the last entry;
    /// nothing is applied until ChangeResolution.
    /// </summary>
    public void NextResolution()
    {
        Resolution[] ress = Screen.resolutions;

        int counter = 0;
        foreach (Resolution res in ress)
        {
            // The counter is raised before the comparison, so on a match it already points at the
            // following entry: with the current mode at index 1, index 2 is chosen.
            counter++;
            if (res.Equals(currentResolution))
            {
                // A match at the last entry would step past the end, so it stays on the last
                // entry.
                if (counter == ress.Length)
                {
                    counter = ress.Length - 1;
                }
                break;
            }
        }

        currentResolution = ress[counter];
        resolutionLabel.text = currentResolution.width.ToString() + "x" + currentResolution.height.ToString();

        // The arrows follow the same rule as in Start: only "< " at the last entry, only " >" at
        // the first.
        if (counter == ress.Length - 1)
        {
            resolutionLabel.text = "< " + resolutionLabel.text;
        }
        else if (counter == 0)
        {
            resolutionLabel.text = resolutionLabel.text + " >";
        }
        else
        {
            resolutionLabel.text = "< " + resolutionLabel.text + " >";
        }
    }

    /// <summary>
    /// Moves the pending resolution one step back, staying on the first entry; here the counter is
    /// the match's own index, lowered by one unless it is already 0.
    /// </summary>
    public void PreviousResolution()
    {
        Resolution[] ress = Screen.resolutions;

        int counter = 0;
        foreach (Resolution res in ress)
        {
            if (res.Equals(currentResolution))
            {
                if (counter != 0)
                {
                    counter--;
                }
                break;
            }
            counter++;
        }

        currentResolution = ress[counter];
        resolutionLabel.text = currentResolution.width.ToString() + "x" + currentResolution.height.ToString();

        if (counter == ress.Length - 1)
        {
            resolutionLabel.text = "< " + resolutionLabel.text;
        }
        else if (counter == 0)
        {
            resolutionLabel.text = resolutionLabel.text + " >";
        }
        else
        {
            resolutionLabel.text = "< " + resolutionLabel.text + " >";
        }
    }

    /// <summary>
    /// Only records the choice and saves it; the screen changes when ChangeResolution applies it.
    /// </summary>
    public void SetFullscreen()
    {
        currentFullscreen = UIToggle.current.value;
        PlayerPrefs.SetInt("Res_FullScreen", currentFullscreen ? 1 : 0);
    }

    /// <summary>
    /// Unlike resolution, shadows are applied at once to the lights of the loaded level and saved.
    /// </summary>
    public void SetShadow()
    {
        currentShadow = UIToggle.current.value ? LightShadows.Hard : LightShadows.None;
        PlayerPrefs.SetInt("Res_Shadow", UIToggle.current.value ? 1 : 0);

        UpdateLights();
    }

    /// <summary>
    /// Finds lights by the "Light" tag, so untagged lights keep their own shadow setting.
    /// </summary>
    private void UpdateLights()
    {
        GameObject[] lights = GameObject.FindGameObjectsWithTag("Light");
        foreach (GameObject light in lights)
        {
            light.light.shadows = currentShadow;
        }
    }

    /// <summary>
    /// The assignment expression yields the value it sets, so one line applies vsync and saves the
    /// same 1 or 0.
    /// </summary>
    public void SetVSync()
    {
        PlayerPrefs.SetInt("Res_VSync", QualitySettings.vSyncCount = (UIToggle.current.value ? 1 : 0));
    }

    /// <summary>
    /// Applies a pending resolution or fullscreen change and opens a ten-second confirm dialog;
    /// with nothing changed it does nothing.
    /// </summary>
    public void ChangeResolution()
    {

        if (!lastResolution.Equals(currentResolution) || lastFullscreen != currentFullscreen)
        {
            Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullscreen);

            applyQuestionGO.SetActive(true);
            applyCountDown = 10;

            Invoke("CountApplyQuestion", 0);
        }
    }

    /// <summary>
    /// Ticks the confirm dialog once a second; if it reaches zero before the player accepts, the
    /// previous mode is restored.
    /// </summary>
    private void CountApplyQuestion()
    {
        // Only the first tick focuses the "No" button, so a controller press defaults to
        // reverting.
        if (applyCountDown == 10)
        {
            UICamera.selectedObject = applyQuestionNoButtonGO;
        }

        // The count is lowered before it is shown, so the text starts at 9 and the revert happens
        // nine seconds after the first tick.
        applyCountDown--;
        applyQuestionLabel.text = "Do you want to keep these settings? Previous settings will be restored in " + applyCountDown + " seconds.";

        if (applyCountDown <= 0)
        {
            ResetNewResolution();
        }
        else
        {
            Invoke("CountApplyQuestion", 1);
        }

    }

    /// <summary>
    /// Stops the countdown and returns the screen, the toggle and the label to the last kept mode.
    /// </summary>
    public void ResetNewResolution()
    {
        CancelInvoke("CountApplyQuestion");

        Screen.SetResolution(lastResolution.width, lastResolution.height, lastFullscreen);
        currentResolution = lastResolution;

        currentFullscreen = lastFullscreen;
        fullscreenToggle.value = currentFullscreen;

        resolutionLabel.text = currentResolution.width.ToString() + "x" + currentResolution.height.ToString();

        if (currentResolution.Equals(Screen.resolutions[Screen.resolutions.Length - 1]))
        {
            resolutionLabel.text = "< " + resolutionLabel.text;
        }
        else if (currentResolution.Equals(Screen.resolutions[0]))
        {
            resolutionLabel.text = resolutionLabel.text + " >";
        }
        else
        {
            resolutionLabel.text = "< " + resolutionLabel.text + " >";
        }

        applyQuestionGO.SetActive(false);

        UICamera.selectedObject = graphicsApplyButtonGO;
    }

    /// <summary>
    /// Makes the pending mode the kept one: saves width, height and fullscreen, so Start restores
    /// it on the next launch.
    /// </summary>
    public void AcceptNewResolution()
    {
        CancelInvoke("CountApplyQuestion");

        PlayerPrefs.SetInt("Res_W", currentResolution.width);
        PlayerPrefs.SetInt("Res_H", currentResolution.height);
        lastResolution = currentResolution;

        PlayerPrefs.SetInt("Res_FullScreen", currentFullscreen ? 1 : 0);
        lastFullscreen = currentFullscreen;

        applyQuestionGO.SetActive(false);

        UICamera.selectedObject = graphicsApplyButtonGO;
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
