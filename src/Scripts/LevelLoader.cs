/*
 * Loads scenes by build index behind an animated transition. For the main play button it chooses
 * between a race scene and a bonus scene from inclusive index ranges, and blocks play behind a
 * purchase flag after a number of plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelLoader : MonoBehaviour
{
    public static LevelLoader instance;

    [System.Serializable]
    public class Range
    {
        public int first;
        public int last;
    }

    public Range raceScenes;
    public Range bonusScenes;

    private Animator anim;

    [HideInInspector] public int selectedLevelID;

    private void Awake()
    {
        instance = this;
        if (anim==null)
        {
            anim = GetComponent<Animator>();
        }
    }

    public void LoadLevel(int index)
    {
        StartCoroutine(LoadWithTransition(index));
    }
    public void LoadGame()
    {
        int isBuyGame= PlayerPrefs.GetInt("isBuyGame");
        // PlayCount rises on every call, even when play is blocked, so once it passes 5 without
        // isBuyGame set, every later call shows the buy board.
        int playCount = PlayerPrefs.GetInt("PlayCount");
        playCount++;
        PlayerPrefs.SetInt("PlayCount", playCount);
        if (isBuyGame==0&&playCount>5)
        {
            Debug.Log("需要购买");
            BuyGame.ShowBuyBoard();
            return;
        }


        int lastBonusLevel = PlayerPrefs.GetInt("lastBonusLevel", 0);
        int playerLevel = PlayerPrefs.GetInt("playerLevel", 0);
        // Loads a bonus scene once per new playerLevel: storing playerLevel in lastBonusLevel
        // makes the next call pick a race until the level rises again.
        if (playerLevel > lastBonusLevel)
        {
            // Random.Range with ints excludes the upper bound, hence last + 1; first 2 and last 5
            // yield 2 to 5.
            int rng = Random.Range(bonusScenes.first, bonusScenes.last + 1);
            StartCoroutine(LoadWithTransition(rng));
            PlayerPrefs.SetInt("lastBonusLevel", playerLevel);
        }

        else
        {
            int rng = Random.Range(raceScenes.first, raceScenes.last + 1);
            StartCoroutine(LoadWithTransition(rng));
        }
    }

    IEnumerator LoadWithTransition(int index)
    {
        // The half-second wait lets the Load animation play before the scene is replaced.
        anim.SetTrigger("Load");
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(index);
    }
    public void PlaySelectedLevel()
    {
        StartCoroutine(LoadWithTransition(selectedLevelID));
    }
}
