/// <summary>
/// One match length of the match-length chooser.
/// </summary>
public class GameTime
{
    public int seconds;
    public string displayName;
    public int number;

    public GameTime(int seconds, string displayName, int number)
    {
        this.seconds = seconds;
        this.displayName = displayName;
        this.number = number;
    }
}
