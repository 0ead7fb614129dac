using UnityEngine;

/// <summary>
/// A joined player. Each score is multiplied by the running multiplier, which then rises by one;
/// it falls back to 1 once mp_time, the multiplier time, has run out without a score.
/// </summary>
public class Player
{
    public delegate void PlayerScoreHandler(int score, int multiplicator);
    public delegate void MultiTimeHandler();

    public int playerNumber;
    public InControl.InputDevice device;
    public int score;
    public bool animalChoosen;
    public Transform animalTransform;
    public float mp_time;

    private int multiplicator = 1;
    private PlayerScoreHandler scoreHandler;
    private MultiTimeHandler multiTimeHandler;

    public Player(int playerNumber, PlayerScoreHandler scoreHandler, MultiTimeHandler multiTimeHandler)
    {
        this.playerNumber = playerNumber;
        this.scoreHandler = scoreHandler;
        this.multiTimeHandler = multiTimeHandler;
    }

    public void AddScore(int points)
    {
        score += points * multiplicator;
        multiplicator++;
        mp_time = GameController.instance.multiplicator_time;

        scoreHandler(score, multiplicator);
    }

    public void MultiTimeOver()
    {
        multiplicator = 1;
        multiTimeHandler();
    }
}
