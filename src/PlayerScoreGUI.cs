/*
 * Shows one player's match panel. OnScoreChanged takes the same arguments as Player's score
 * handler, writes the formatted score and "x" plus the multiplier, and shows the multiplier label.
 * OnMultiTimeEnds hides that label again. SetPlace shows a trophy, and Reset clears all three for
 * a new match.
 */
using UnityEngine;

/// <summary>
/// One player's panel in the match: the score, the running multiplier and the place's trophy.
/// </summary>
public class PlayerScoreGUI : MonoBehaviour
{
    public UILabel scoreLabel;
    public UILabel multiplicatorLabel;
    public UISprite placeSprite;

    public void OnScoreChanged(int score, int multiplicator)
    {
        scoreLabel.text = GameController.FormatScoreNumber(score);
        multiplicatorLabel.text = "x" + multiplicator;
        multiplicatorLabel.gameObject.SetActive(true);
    }

    public void OnMultiTimeEnds()
    {
        multiplicatorLabel.gameObject.SetActive(false);
    }

    public void SetPlace(int place)
    {
        // Place 1 gives the sprite name "trophy1".
        placeSprite.spriteName = "trophy" + place;
        placeSprite.gameObject.SetActive(true);
    }

    public void Reset()
    {
        scoreLabel.text = GameController.FormatScoreNumber(0);
        OnMultiTimeEnds();
        placeSprite.gameObject.SetActive(false);
    }
}
