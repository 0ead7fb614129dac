using UnityEngine;

/// <summary>
/// Put on a chosen animal when the match starts: the device that steers it.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public InControl.InputDevice device;
}
