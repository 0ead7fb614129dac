// The host's part: builds in code what the main scene file holds, and a placeholder scene for each
// level when the controller loads it (the scene files themselves are not written). The example
// program and the tests both start the game through Build.
using UnityEngine;

public static class Scene
{
    public static readonly string[] animalNames =
    {
        "elephant", "zebra", "rhino", "giraffe", "crocodile", "phyton",
        "tiger", "gorilla", "snowtiger", "penguin", "polarbear", "reindeer"
    };

    /// <summary>
    /// Empties the engine and builds the main scene: the GameController with every reference set,
    /// the audio categories and the chooser prefab. The engine starts the controller on its first
    /// frame.
    /// </summary>
    public static GameController Build()
    {
        Engine.Reset();
        GameController.gamePaused = false;
        GameController.Outbreak = false;
        GameController.GameEnds = false;
        Application.sceneLoader = BuildLevel;

        AudioController.Reset();
        AudioController.AddCategory("SFX", "button_click_choose", "countdown_beep", "countdown_beep_long", "timedown",
            "game_ends", "game_paused", "alarm1", "ambience", "ocean");
        AudioController.AddCategory("Music", "seltatro audio", "jungle_drums", "fightnomore", "punkrockshow", "samba");
        AudioController.AddCategory("MusicHappy", "happy_tune", "sunny_zoo");
        AudioController.AddCategory("MusicOutbreak", "stampede", "breakout");

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject gui = new GameObject("GUI");
        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.guiCamera = Add<Camera>(gui, "GUI Camera");

        game.introTexture = Add<UITexture>(gui, "Intro", false);
        game.introTexture.mainTexture = new MovieTexture();
        game.introGameObject = game.introTexture.gameObject;

        // The menus sit on the background, so they hide with it while a level runs.
        game.guiBackground = Child(gui, "Background");
        GameObject menu = game.mainMenuGameobject = Child(game.guiBackground, "Main Menu", false);
        game.musicSlider = Add<UISlider>(menu, "Music Volume");
        game.sfxSlider = Add<UISlider>(menu, "SFX Volume");
        game.levelLabel = Label(menu, "Level Name", "  AFRICA >");
        game.levelImage = Add<UISprite>(menu, "Level Picture");
        game.levelImage.spriteName = "lvlpic_africa";
        game.gameTimeLabel = Label(menu, "Match Length", "< 02:00 >");
        game.playerSettingsNextButton = Button(menu, "Next");
        game.resolutionLabel = Label(menu, "Resolution", "");
        game.fullscreenToggle = Add<UIToggle>(menu, "Fullscreen");
        game.shadowToggle = Add<UIToggle>(menu, "Shadows");
        game.vsyncToggle = Add<UIToggle>(menu, "VSync");
        game.graphicsApplyButtonGO = Child(menu, "Apply");
        game.optionsMainBackButton = Child(menu, "Options Back");

        // The options of the pause menu share the apply question with the main menu's.
        game.optionsPauseBackButton = Child(gui, "Pause Options Back", false);
        game.resumePauseButton = Child(gui, "Resume");
        game.applyQuestionGO = Child(gui, "Apply Question", false);
        game.applyQuestionNoButtonGO = Child(game.applyQuestionGO, "No");
        game.applyQuestionLabel = Label(game.applyQuestionGO, "Question", "");

        game.loadingTopGameObject = Child(gui, "Loading Top");
        game.loadingBottomGameObject = Button(gui, "Loading Bottom");
        for (int i = 1; i <= 3; i++)
            game.factsObjects.Add(Child(game.loadingTopGameObject, "Fact " + i, false));

        game.scoreGUIsGameObject = Child(gui, "Score Panels", false);
        GameObject endScreen = Child(gui, "End Score");
        for (int i = 1; i <= 4; i++)
        {
            UIPlayerSettingTile tile = Add<UIPlayerSettingTile>(menu, "Player Tile " + i);
            tile.deviceLabel = Label(tile.gameObject, "Device", "");
            game.playerSettingTiles.Add(tile);

            PlayerScoreGUI panel = Add<PlayerScoreGUI>(game.scoreGUIsGameObject, "Score Panel " + i, false);
            panel.scoreLabel = Label(panel.gameObject, "Score", "0");
            panel.multiplicatorLabel = Label(panel.gameObject, "Multiplier", "");
            panel.multiplicatorLabel.gameObject.SetActive(false);
            panel.placeSprite = Add<UISprite>(panel.gameObject, "Place", false);
            game.scoreGUIs.Add(panel);

            EndScoreGui row = Add<EndScoreGui>(endScreen, "End Row " + i, false);
            row.playerLabel = Label(row.gameObject, "Player", "");
            row.scoreLabel = Label(row.gameObject, "Score", "");
            game.endScoreGUIs.Add(row);
        }
        game.endScoreOpenerGameObject = Button(gui, "End Score Opener");
        game.endScoreQuestionGO = Child(gui, "Continue Dialog", false);
        game.endScoreDialogNextGO = Child(game.endScoreQuestionGO, "Continue Next");

        game.countDownSprite = Add<UISprite>(gui, "Countdown", false);
        game.pauseMenuOpen = Child(gui, "Pause Open", false);
        game.pauseMenuClose = Child(gui, "Pause Close", false);
        game.timerLabel = Label(gui, "Timer", "");
        game.timerLabel.gameObject.SetActive(false);
        game.timerBackground = Child(gui, "Timer Background", false);

        GameObject chooserPrefab = new GameObject("Animal Chooser");
        chooserPrefab.AddComponent<AnimalChooser>();
        game.animalChooserPrefab = chooserPrefab;

        return game;
    }

    /// <summary>
    /// The placeholder scene of a level: the object "Level" with the level's pathfinding, an animal
    /// tagged "Animal" for every name that ChooseAnimal knows, a light, a gate and a siren.
    /// </summary>
    public static void BuildLevel(string sceneName)
    {
        GameObject level = new GameObject("Level");
        level.AddComponent<AstarPath>();

        foreach (string animalName in animalNames)
        {
            AnimalAI animal = Add<AnimalAI>(level, animalName);
            animal.animalName = animalName;
            animal.tag = "Animal";
        }

        Add<Light>(level, "Light").tag = "Light";
        Add<Animation>(level, "Gate").tag = "Gate";
        Add<Animation>(level, "Siren").tag = "Siren";
    }

    /// <summary>The chooser of player number n, on the animal it stands on; null if there is none.</summary>
    public static AnimalChooser Chooser(GameController game, int n)
    {
        foreach (AnimalLvLCache animal in game.animals)
        {
            AnimalChooser chooser = animal.animalTransform.GetComponentInChildren<AnimalChooser>();
            if (chooser != null && chooser.player.playerNumber == n)
                return chooser;
        }
        return null;
    }

    private static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(GameObject parent, string name, bool active = true) where T : Component, new()
    {
        return Child(parent, name, active).AddComponent<T>();
    }

    private static UILabel Label(GameObject parent, string name, string text)
    {
        UILabel label = Add<UILabel>(parent, name);
        label.text = text;
        return label;
    }

    private static GameObject Button(GameObject parent, string name)
    {
        return Add<SceneButton>(parent, name).gameObject;
    }
}

/// <summary>A button that the controller clicks by message: it counts and logs its clicks.</summary>
public class SceneButton : MonoBehaviour
{
    public int clicks;

    void OnClick()
    {
        clicks++;
        Debug.Log("click: " + gameObject.name);
    }
}
