// Starts the game as Unity would: builds the scenes, runs the frame loop and presses what a player presses.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// A fixed seed makes every run draw the same random numbers, so the logged results repeat from run
// to run.
Random.InitState(1);
Scenes.Register();
Scenes.Load(Scenes.Menu);

Debug.Log("== Menu: the Robot skin's ad button, pressed twice");
AdManager.Instance.ShowSkinAD("Robot");
AdManager.Instance.ShowSkinAD("Robot");
Debug.Log($"Robot: {GameObject.Find("Robot Cost").GetComponent<Text>().text}; selected skin: {PlayerPrefs.GetInt("selectedSkin")}");

// The loop has no end condition; it stops only at the break once the buy board shows.
for (int play = 1; ; play++)
{
    Debug.Log($"== Play #{play}: LevelLoader.LoadGame");
    LevelLoader.instance.LoadGame();
    // 0.6 s is 30 frames of 0.02 s.
    Engine.Run(0.6f);
    if (BuyGame.buyBoard.activeSelf)
    {
        Debug.Log("the buy board shows; the buy button is pressed");
        Object.FindObjectOfType<BuyGame>().BuyGameFunc();
        Engine.Run(2);
        Debug.Log($"buy board still shown: {BuyGame.buyBoard.activeSelf}; game bought: {PlayerPrefs.GetInt("isBuyGame")}");
        break;
    }

    // Waits up to 5 s for the new level to reach Gameplay before the hold button is looked up.
    Scenes.UntilGameplay();
    var holdButton = Object.FindObjectOfType<PlayerInputUI>();
    holdButton.Move(true);
    if (GameManager.instance.levelType == GameManager.LevelType.Race)
    {
        // In a race the hold is released after 2 s for 1 s, then held again until the end.
        Engine.Run(2);
        holdButton.Move(false);
        Engine.Run(1);
        holdButton.Move(true);
    }
    // Up to 60 s of play, cut short as soon as the game-over panel becomes active.
    Engine.Run(60, Scenes.GameOverShown);

    if (GameManager.instance.levelType == GameManager.LevelType.Race)
        Debug.Log($"finish order: {string.Join(", ", GameManager.instance.finishedPlayers.Select(p => p.name))}; " +
                  $"player's place: {GameObject.Find("Place").GetComponent<Text>().text}");
    else
        Debug.Log($"survivors: {BonusCharacterController.instance.bonusCharacters.Count}");
    Debug.Log($"coins: {GameObject.Find("Coins").GetComponent<Text>().text}; player level: {PlayerPrefs.GetInt("playerLevel")}");
    if (play == 1) AdManager.Instance.ShowAD();
}
