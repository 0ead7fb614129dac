using UnityEngine;

/// <summary>
/// Marks the animal that a player stands on while choosing; inputStop locks it once all have chosen.
/// </summary>
public class AnimalChooser : MonoBehaviour
{
    public InControl.InputDevice device;
    public Player player;
    public bool inputStop;
}
