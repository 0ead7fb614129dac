using UnityEngine;

/// <summary>
/// One row of the end screen: a player's number and final score.
/// </summary>
public class EndScoreGui : MonoBehaviour
{
    public UILabel playerLabel;
    public UILabel scoreLabel;

    public void SetScore(int playerNumber, int score)
    {
        playerLabel.text = "Player " + playerNumber;
        scoreLabel.text = GameController.FormatScoreNumber(score);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
