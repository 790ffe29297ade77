/*
 * Drives the level's race tracker and game-over screen. InitTracker clones the marker prefab under
 * the progress bar, tints its image with the skin's colour, scales it and pairs it by list index
 * with the runner. During Gameplay, Update sets each marker's value from its runner's normalised
 * position. GameOver shows the panel with the saved coin count, 0 when none is saved, and in a
 * race also the player's place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [Header("Race tracker")]
    [SerializeField] private Transform progressBar;
    [SerializeField] private GameObject markerPrefab;

    [Header("Game over")]
    [SerializeField] private GameObject gameOverPanel;
    [SerializeField] private Text coinsText;
    [SerializeField] private Text placeText;

    private List<CharacterController> runners = new List<CharacterController>();
    private List<Slider> markers = new List<Slider>();

    private void Awake()
    {
        instance = this;
    }

    public void InitTracker(CharacterController runner, CharacterInfo skin, float size)
    {
        Slider marker = Instantiate(markerPrefab, progressBar).GetComponent<Slider>();
        marker.GetComponentInChildren<Image>().color = skin.skinMaterial.color;
        marker.transform.localScale = Vector3.one * size;

        runners.Add(runner);
        markers.Add(marker);
    }

    private void Update()
    {
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            for (int f = 0; f < runners.Count; f++)
            {
                markers[f].value = runners[f].GetCurrentPosNormilized();
            }
        }
    }

    public void GameOver()
    {
        gameOverPanel.SetActive(true);
        coinsText.text = PlayerPrefs.GetInt("coins", 0).ToString();

        if (GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            GameObject player = FindObjectOfType<PlayerInput>().gameObject;
            // Place is the list position plus one: the first finisher reads 1, and a player not in
            // the list reads 0, since IndexOf gives -1.
            placeText.text = (GameManager.instance.finishedPlayers.IndexOf(player) + 1).ToString();
        }
    }
}
