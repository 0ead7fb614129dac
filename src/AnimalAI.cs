/*
 * Marks one animal of the level and carries its name; it has no behaviour of its own.
 */
using UnityEngine;

public class AnimalAI : MonoBehaviour
{
    public string animalName;
}
