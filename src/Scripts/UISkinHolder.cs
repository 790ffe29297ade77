/*
 * Shows each shop skin's state, owned or its saved play count out of 2, from PlayerPrefs keys
 * built on the skin's name. ChangeCost refreshes every holder found; SetBuySkin also marks newly
 * owned skins and saves the skin's index in the Skins folder as selected, the last such holder
 * winning.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkinHolder : MonoBehaviour
{
    [SerializeField] private CharacterInfo skin;
    [SerializeField] private Text costText;

    private bool bought;

    private void Start()
    {
        bought = PlayerPrefs.GetInt(skin.name + "State") == 1;
        ShowCost();
    }

    private void ShowCost()
    {
        costText.text = bought ? "已拥有" : PlayerPrefs.GetInt(skin.name + "PlayCount") + "/2";
    }

    public static void ChangeCost()
    {
        foreach (UISkinHolder holder in FindObjectsOfType<UISkinHolder>())
        {
            holder.ShowCost();
        }
    }

    public static void SetBuySkin()
    {
        Object[] allSkins = Resources.LoadAll("Skins");

        foreach (UISkinHolder holder in FindObjectsOfType<UISkinHolder>())
        {
            if (!holder.bought && PlayerPrefs.GetInt(holder.skin.name + "State") == 1)
            {
                holder.bought = true;
                PlayerPrefs.SetInt("selectedSkin", System.Array.IndexOf(allSkins, holder.skin));
            }
            holder.ShowCost();
        }
    }
}
