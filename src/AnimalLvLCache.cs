using System;
using UnityEngine;

/// <summary>
/// One animal of the loaded level, and the player tag it got if a player plays it.
/// </summary>
[Serializable]
public class AnimalLvLCache
{
    public Transform animalTransform;
    public string animalTag;
    public bool isPlayer;
}
