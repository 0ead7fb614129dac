using InControl;
using UnityEngine;

/// <summary>Brings a new game, through the example's scene, to the point that a test starts from.</summary>
public static class Play
{
    /// <summary>Nothing saved, run to the main menu.</summary>
    public static GameController Menu()
    {
        PlayerPrefs.Load(null);
        GameController game = Scene.Build();
        Engine.Run(9);
        return game;
    }

    /// <summary>The given number of pads joined, and level number `level` loaded and shown.</summary>
    public static GameController Level(int players, int level = 1)
    {
        GameController game = Menu();
        for (int i = 1; i <= players; i++)
            game.AddPlayer(new InputDevice("pad" + i));
        for (int i = 1; i < level; i++)
            game.ChooseNextLevel();
        game.LoadLevel();
        Engine.Run(9);
        return game;
    }

    /// <summary>Every player has chosen an animal, and the countdown has run: the match is on.</summary>
    public static GameController Match(int players, int level = 1)
    {
        GameController game = Level(players, level);
        game.ChooseAnimals();
        for (int i = 1; i <= players; i++)
            Choose(game, i);
        Engine.Run(4.1f);
        return game;
    }

    public static void Choose(GameController game, int player)
    {
        AnimalChooser chooser = Scene.Chooser(game, player);
        game.ChooseAnimal(chooser.player, chooser.transform.parent);
    }
}
