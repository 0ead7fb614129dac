/// <summary>
/// One level of the level chooser. The defaults fit the zoo levels; Start changes them on the
/// special levels.
/// </summary>
public class GameLevel
{
    /// <summary>
    /// Destruction is the enum's first member and so its zero value; levelType below also defaults
    /// to it explicitly.
    /// </summary>
    public enum Type
    {
        Destruction,
        Fun
    }

    public string name;
    public string displayName;
    public int number;
    public float cameraFieldOfView;
    public bool special;

    public SteamAchievement startAchievement = SteamAchievement.ACH_NONE;
    public SteamAchievement finishAchievement = SteamAchievement.ACH_NONE;

    public bool playAlarmByOutbreak = true;
    public bool startWithOutbreak = false;
    public bool playHappyMusic = true;
    public bool playOutbreakMusic = true;
    public bool removeUnusedAnimals = false;

    public string alternativeMusic = "";
    /// <summary>
    /// Each instance gets a new array here, so changing one level's ambience list leaves the other
    /// levels' lists untouched.
    /// </summary>
    public string[] ambienceSounds = new string[] { "ambience" };

    public Type levelType = Type.Destruction;

    /// <summary>
    /// Sets only the five identifying values; the flags, sounds and achievements keep their field
    /// defaults, which are assigned before this body runs.
    /// </summary>
    public GameLevel(string name, string displayName, int number, float cameraFieldOfView, bool special)
    {
        this.name = name;
        this.displayName = displayName;
        this.number = number;
        this.cameraFieldOfView = cameraFieldOfView;
        this.special = special;
    }
}
