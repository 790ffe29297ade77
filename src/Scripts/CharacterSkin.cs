/*
 * Applies a material from a CharacterInfo asset to the child skinned mesh, choosing either a
 * random skin or the one whose index is saved under selectedSkin. The skin list is loaded from the
 * Resources Skins folder on first use and reused after that.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkin : MonoBehaviour
{
    public bool randomSkin = true;

    [HideInInspector]
    public CharacterInfo skin;

    private List<CharacterInfo> skinList = new List<CharacterInfo>();
    private SkinnedMeshRenderer skinnedMesh;
    private CharacterSkin character;
    private int selected;

    public void Init()
    {
        skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

        if (skinList.Count < 1)
            InitSkinList();

        if (randomSkin)
            RandomSkin();
        else
            SetUp(skinList[selected]);
    }
    private void InitSkinList()
    {
        character = FindObjectOfType<CharacterSkin>();

        Object[] allSkins = Resources.LoadAll("Skins");

        for (int i = 0; i < allSkins.Length; i++)
        {
            // Casts every loaded asset directly, so the Skins folder must hold only CharacterInfo
            // assets or the cast throws.
            skinList.Add((CharacterInfo)allSkins[i]);
        }

        selected = PlayerPrefs.GetInt("selectedSkin", 0);
    }


    public void SetUp(CharacterInfo newSkin)
    {
        // A null argument keeps the current skin; if none was ever set, nothing changes.
        if (newSkin != null)
        {
            skin = newSkin;
        }

        if (skin == null)
        {
            return;
        }


        if (skinnedMesh == null)
        {
            skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();
        }
        skinnedMesh.material = skin.skinMaterial;
    }

    public void RandomSkin()
    {
        if (skinList.Count < 1)
            InitSkinList();

        // The upper bound is exclusive, so with 5 skins rng is 0 to 4.
        int rng = UnityEngine.Random.Range(0, skinList.Count);
        SetUp(skinList[rng]);
    }
}
