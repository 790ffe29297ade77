/*
 * Asset that holds one character skin's material for other scripts.
 */
using UnityEngine;

public class CharacterInfo : ScriptableObject
{
    public Material skinMaterial;
}
