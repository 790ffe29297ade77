/*
 * Bridges the game and the Android activity. ShowAD, ShowSkinAD and NeedBuyGame call same-named
 * Java methods on Unity's current activity. PlaySkinADSuccess and BuyGameSuccess store their
 * results in PlayerPrefs and update the skin UI, the buy board and level loading.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager Instance;
    public AudioClip buy;
    /// <summary>
    /// The first instance claims the static slot and survives scene loads, and any later copy
    /// destroys its whole GameObject, so one instance remains.
    /// </summary>
    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void ShowAD()
    {
        Debug.Log("-------------广告-------------");
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call("ShowAD");
        }
    }
    public void ShowSkinAD(string skinName)
    {
        Debug.Log("-------------皮肤广告-------------");
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call("ShowSkinAD", skinName);
        }
    }
    public void PlaySkinADSuccess(string skinName)
    {
        // GetInt returns 0 for an unseen key, so the first success stores 1 and the second stores
        // 2.
        int playCount = PlayerPrefs.GetInt(skinName + "PlayCount") + 1;
        PlayerPrefs.SetInt(skinName + "PlayCount", playCount);
        UISkinHolder.ChangeCost();

        // Only the second success unlocks the skin. A third call stores 3 and does not repeat the
        // unlock.
        if (playCount==2)
        {
            PlayerPrefs.SetInt(skinName + "State", 1);
            UISkinHolder.SetBuySkin();
            SoundManager.instance.PlaySound(buy);
        }
    }
    public void NeedBuyGame()
    {
        Debug.Log("-------------购买游戏-------------");
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call("NeedBuyGame");
        }
    }
    public void BuyGameSuccess()
    {
        PlayerPrefs.SetInt("isBuyGame",1);
        BuyGame.CloseBuyBoard();
        LevelLoader.instance.LoadGame();

    }
}
