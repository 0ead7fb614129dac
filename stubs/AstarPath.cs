// Stand-in for the A* pathfinding kit's AstarPath, the level's pathfinding component: Scan marks the
// graph scanned; no paths are searched.
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    /// <summary>The loaded level's pathfinding, set when it is added.</summary>
    public static AstarPath active;
    public bool scanned;

    public AstarPath() { active = this; }

    public void Scan() { scanned = true; }
    public void OnDestroy() { active = null; }
}
