// The program's start: builds the main scene, then plays the engine, the game pads and the scene's
// buttons from events typed on standard input, one a line, and prints after each what a player sees
// and hears. It stops when the input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One device object per pad name: a name seen again hands AddPlayer the same InputDevice, not
    /// a new one.
    /// </summary>
    private static readonly Dictionary<string, InControl.InputDevice> pads = new Dictionary<string, InControl.InputDevice>();

    public static void Main()
    {
        // Loaded before the scene exists; from here on every PlayerPrefs set rewrites this file.
        PlayerPrefs.Load("playerprefs.txt");
        GameController game = Scene.Build();

        string line;
        // The quit flag is tested before each read, so once the game quits no further line is
        // read; null means input has ended.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Split on spaces only, empty pieces dropped: "  wait   2 " gives two words, while a
            // tab stays inside a word.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try
            {
                // Only a false result skips the state line; an event that throws is logged by the
                // catch and still followed by one.
                if (!Play(game, words))
                {
                    Console.WriteLine("not an event: " + line);
                    continue;
                }
            }
            catch (Exception e)
            {
                // As in the engine, a script's error is logged and the game goes on.
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            // Describe also stops the one-shot sound effects, so each shows in just one state
            // line.
            Console.WriteLine(Describe(game));
        }
    }

    /// <summary>
    /// The switch keys on word count and first word together, so an event with the wrong number of
    /// words matches no case and goes on to the button lookup, which takes only a lone word.
    /// </summary>
    private static bool Play(GameController game, string[] words)
    {
        float value = 0;
        // Parsed with the invariant culture, so "0.5" reads the same on any locale; on failure
        // value is 0 and number is false.
        bool number = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        // For example "score 2 10" has three words and becomes the key "3 score".
        switch (words.Length + " " + words[0])
        {
            case "2 wait":
                // Runs round(value × 64) frames: "wait 1" runs 64, while "wait 0.001" or a
                // negative value runs none.
                if (number)
                    Engine.Run(value);
                return number;
            case "2 join":
                if (!pads.ContainsKey(words[1]))
                    pads[words[1]] = new InControl.InputDevice(words[1]);
                game.AddPlayer(pads[words[1]]);
                return true;
            case "2 choose":
            case "2 cancel":
                // The number is a player number, truncated by the cast, so "choose 1.9" means
                // player 1; with no chooser of that player on an animal the line is not an event.
                AnimalChooser chooser = number ? Scene.Chooser(game, (int)value) : null;
                if (chooser == null)
                    return false;
                if (words[0] == "choose")
                    game.ChooseAnimal(chooser.player, chooser.transform.parent);
                else
                    game.CancelAnimal(chooser.player);
                return true;
            case "3 score":
                int points;
                // The points use int.TryParse with the current culture, unlike the player number.
                if (!number || !int.TryParse(words[2], out points))
                    return false;
                game.AddScore((int)value, points);
                return true;
            case "1 outbreak":
                GameController.Outbreak = true;
                return true;
            case "2 music":
                // The value goes through unchecked, so "music 2" reaches the handler as 2.
                return number && Slide(game.musicSlider, value, game.AdjustMusicVolume);
            case "2 sfx":
                return number && Slide(game.sfxSlider, value, game.AdjustSFXVolume);
            case "2 fullscreen":
                // Only "on" and "off" are accepted; anything else, even "On", makes the line not
                // an event.
                return Toggle(game.fullscreenToggle, words[1], game.SetFullscreen);
            case "2 shadow":
                return Toggle(game.shadowToggle, words[1], game.SetShadow);
            case "2 vsync":
                return Toggle(game.vsyncToggle, words[1], game.SetVSync);
        }

        // Any other word is the button wired to the controller's public method of that name.
        MethodInfo button = words.Length == 1 ? typeof(GameController).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) : null;
        // Only a public, parameterless instance method declared on GameController itself
        // qualifies, matched case-sensitively; DoNotWrapExceptions lets its own exception type
        // reach the catch in Main.
        if (button != null)
            button.Invoke(game, BindingFlags.DoNotWrapExceptions, null, null, null);
        return button != null;
    }

    /// <summary>The slider moved: its change is handled with it as the current one.</summary>
    private static bool Slide(UIProgressBar slider, float value, Action changed)
    {
        // Set first because the handler takes no argument: current is how it can tell which slider
        // moved. It stays set afterwards.
        UIProgressBar.current = slider;
        slider.value = value;
        changed();
        return true;
    }

    private static bool Toggle(UIToggle toggle, string state, Action changed)
    {
        if (state != "on" && state != "off")
            return false;
        // As with sliders, current is set before value and handler and left set afterwards.
        UIToggle.current = toggle;
        toggle.value = state == "on";
        changed();
        return true;
    }

    /// <summary>What a player sees and hears now, on one line.</summary>
    private static string Describe(GameController game)
    {
        // After 96 frames of 1/64 s this prints t=1.5s.
        List<string> parts = new List<string> { "t=" + Time.time.ToString("0.##", CultureInfo.InvariantCulture) + "s" };
        if (Shown(game.introGameObject))
            parts.Add("intro movie");
        if (Shown(game.mainMenuGameobject))
        {
            // Tiles with an empty label are dropped, so only joined pads' names appear, in tile
            // order.
            string joined = string.Join(" ", game.playerSettingTiles.Select(t => t.deviceLabel.text).Where(t => t.Length > 0));
            parts.Add("menu: level [" + game.levelLabel.text + "] " + game.levelImage.spriteName + ", time [" + game.gameTimeLabel.text
                + "], resolution [" + game.resolutionLabel.text + "], screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed") + ", pads [" + joined + "]" + (Shown(game.playerSettingsNextButton) ? ", Next" : ""));
        }
        if (Shown(game.applyQuestionGO))
            parts.Add("question: " + game.applyQuestionLabel.text);
        // The facts sit under Loading Top, so one counts only while that parent is active as well.
        foreach (GameObject fact in game.factsObjects.Where(Shown))
            parts.Add("loading: " + fact.name);
        if (Shown(game.countDownSprite.gameObject))
            parts.Add("countdown " + game.countDownSprite.spriteName);
        if (Shown(game.timerLabel.gameObject))
            parts.Add("timer " + game.timerLabel.text);
        foreach (PlayerScoreGUI panel in game.scoreGUIs.Where(p => Shown(p.gameObject)))
        {
            // The player's colour, as the other game scripts ask the controller for it.
            Color color = game.PlayerNumberToColor(game.scoreGUIs.IndexOf(panel) + 1);
            // "Score Panel 2" prints as "P2"; each channel is scaled and truncated, so 1.0 gives
            // FF and 0.5 gives 7F.
            parts.Add(panel.gameObject.name.Replace("Score Panel ", "P") + " " + string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255))
                + " " + panel.scoreLabel.text
                + (Shown(panel.multiplicatorLabel.gameObject) ? " " + panel.multiplicatorLabel.text : "")
                + (Shown(panel.placeSprite.gameObject) ? " " + panel.placeSprite.spriteName : ""));
        }
        // The end screen shows from the match's end until a button of its dialog tears the level down.
        if (GameController.GameEnds && Shown(game.scoreGUIsGameObject))
        {
            IEnumerable<string> rows = game.endScoreGUIs.Where(r => Shown(r.gameObject)).Select(r => r.playerLabel.text + " " + r.scoreLabel.text);
            parts.Add("end: " + string.Join(", ", rows));
        }
        if (Shown(game.endScoreQuestionGO))
            parts.Add("continue?");
        if (Shown(game.pauseMenuOpen))
            parts.Add("pause button");
        if (Shown(game.pauseMenuClose))
            parts.Add("pause close");
        if (GameController.gamePaused)
            parts.Add("PAUSED");
        if (GameController.Outbreak)
            parts.Add("OUTBREAK");
        // Playing items in start order, then both volumes as invariant floats.
        parts.Add("sound: " + string.Join(", ", AudioController.playing) + " (music " + AudioController.GetCategory("Music").Volume.ToString(CultureInfo.InvariantCulture)
            + ", sfx " + AudioController.GetCategory("SFX").Volume.ToString(CultureInfo.InvariantCulture) + ")");

        // A sound effect that does not loop is heard once.
        foreach (AudioItem item in AudioController.GetCategory("SFX").AudioItems.Where(i => i.Loop != AudioItem.LoopMode.LoopSequence))
            AudioController.Stop(item.Name);
        return string.Join(" | ", parts);
    }

    private static bool Shown(GameObject go)
    {
        // An object whose own flag is on still counts as hidden while any parent is inactive.
        return go.activeInHierarchy;
    }
}
