// Stand-in for the audio toolkit's AudioController: it keeps the categories and items that the scene
// sets up (AddCategory, the host's call), each category's volume, and which items play. No sound is
// made: the sound device is not rebuilt.
using System.Collections.Generic;
using System.Linq;

public class AudioItem
{
    public enum LoopMode { DoNotLoop, LoopSequence }

    public string Name;
    public LoopMode Loop;
}

public class AudioCategory
{
    public string Name;
    public float Volume = 1;
    public AudioItem[] AudioItems;
}

public static class AudioController
{
    private static readonly List<AudioCategory> categories = new List<AudioCategory>();

    /// <summary>The names of the items that play, in the order they started.</summary>
    public static readonly List<string> playing = new List<string>();

    public static void AddCategory(string name, params string[] items)
    {
        categories.Add(new AudioCategory { Name = name, AudioItems = items.Select(item => new AudioItem { Name = item }).ToArray() });
    }

    public static void Reset()
    {
        categories.Clear();
        playing.Clear();
    }

    public static AudioCategory GetCategory(string name) { return categories.FirstOrDefault(c => c.Name == name); }
    public static AudioItem GetAudioItem(string name) { return categories.SelectMany(c => c.AudioItems).FirstOrDefault(i => i.Name == name); }
    public static void SetCategoryVolume(string name, float volume) { GetCategory(name).Volume = volume; }
    public static bool IsPlaying(string name) { return playing.Contains(name); }

    /// <summary>An item that the scene has not set up does not play.</summary>
    public static void Play(string name)
    {
        if (GetAudioItem(name) != null && !playing.Contains(name))
            playing.Add(name);
    }

    public static void Stop(string name) { playing.Remove(name); }
    public static void Stop(string name, float fadeOut) { Stop(name); }
}
