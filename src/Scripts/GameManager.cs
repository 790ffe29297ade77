/*
 * Runs a level as a singleton. At wake it gathers every path except the one named Event Path and
 * creates the sound manager. At start it spawns the racers, waits three seconds, switches to
 * Gameplay and raises OnStart. GetAPath hands out paths, and PlayerArrived records finishers,
 * decides win or loss and starts game over once. Game over raises OnGameOver, pays out coins and
 * progress in PlayerPrefs, plays a win or loss sound after two seconds and then hands off to the
 * UI manager.
 */
using PathCreation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    private List<PathCreator> pathList = new List<PathCreator>();

    [HideInInspector] public List<GameObject> players = new List<GameObject>();
    [HideInInspector] public List<GameObject> finishedPlayers = new List<GameObject>();

    [Header("Prefabs")]
    [SerializeField] private GameObject playerBonusPrefab;
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private GameObject soundManager;

    private bool playerWon;
    private bool playerLost;
    private bool bonusFinished;

    [HideInInspector] public GameState gameState;
    [System.Serializable] public enum LevelType { Race, Bonus }
    public LevelType levelType;

    public delegate void StartAction();
    public static event StartAction OnStart;

    public delegate void GameOverAction();
    public static event GameOverAction OnGameOver;

    public enum GameState { Pause, Gameplay }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        FindPaths();
        Instantiate(soundManager);
    }
    private void Start()
    {
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// SpawnPlayers runs before the wait, so characters exist during the countdown while gameState
    /// is still at its default, Pause.
    /// </summary>
    IEnumerator StartGame()
    {
        SpawnPlayers();
        yield return new WaitForSeconds(3);
        gameState = GameState.Gameplay;
        OnStart?.Invoke();
    }
    private void SpawnPlayers()
    {
        if (levelType == LevelType.Race)
        {
            // Spawns one racer per path: the human player plus pathList.Count - 1 enemies, so 4
            // paths give 1 player and 3 enemies.
            int characters = pathList.Count;
            GameObject player = Instantiate(playerPrefab);
            CameraController.instance.SetTarget(player.transform);
            players.Add(player);

            characters--;
            for (; characters > 0; characters--)
            {
                GameObject enemy = Instantiate(enemyPrefab);
                players.Add(enemy);
            }
        }
        else
        {
            GameObject player = Instantiate(playerBonusPrefab);
            players.Add(player);
        }
    }

    private void FindPaths()
    {
        PathCreator[] paths = FindObjectsOfType<PathCreator>();
        for (int f=0;f<paths.Length;f++)
        {
            if (paths[f].name!= "Event Path")
            {
                pathList.Add(paths[f]);
            }
        }
    }
    public PathCreator GetAPath()
    {
        if (pathList.Count <= 0)
        {
            return null;
        }
        else
        {
            int rng = Random.Range(0, pathList.Count);
            PathCreator path = pathList[rng];
            // Race paths are removed once drawn, so no two racers share one; on bonus levels the
            // same path can be handed out repeatedly.
            if (levelType == LevelType.Race)
            {
                pathList.RemoveAt(rng);
            }
            return path;
        }
    }
    private void SavePlayerProgress()
    {
        int levelsCompleted = PlayerPrefs.GetInt("levelsCompleted", 0);
        levelsCompleted++;
        PlayerPrefs.SetInt("levelsCompleted", levelsCompleted);

        int playerLevel = PlayerPrefs.GetInt("playerLevel", 1);

        // Integer division sets how many completed levels are needed: level 1 needs 1, level 3
        // needs 2 and level 4 needs 3. The counter resets on each rise.
        int threshold = playerLevel / 2 + 1;

        if (levelsCompleted >= threshold)
        {
            PlayerPrefs.SetInt("playerLevel", playerLevel + 1);
            PlayerPrefs.SetInt("levelsCompleted", 0);
        }
    }
    public void PlayerArrived(GameObject player)
    {
        if (levelType == LevelType.Race)
        {
            players.Remove(player);
            finishedPlayers.Add(player);
            // The human wins only by finishing while more than one racer is still running and
            // before a loss was recorded; with 4 racers, finishing first leaves 3 and sets
            // playerWon.
            if (player.tag == "Player")
            {
                if (players.Count > 1)
                {
                    if (!playerLost)
                    {
                        playerWon = true;
                    }
                }
            }
            // When one or zero racers remain the race ends: the last runner is appended to the
            // finish order and, if the human never won, a loss is recorded.
            if (players.Count <= 1)
            {
                if (players.Count > 0)
                {
                    finishedPlayers.Add(players[0]);
                }

                if (!playerWon)
                {
                    playerLost = true;
                }

                StartGameOver();
            }
        }
        else
        {
            // bonusFinished stops later arrivals on a bonus level from restarting the end
            // sequence.
            if (!bonusFinished)
            {
                bonusFinished = true;
                StartGameOver();
            }
        }
    }
    public void StartGameOver()
    {
        // Guarded by Gameplay and then set to Pause, so only the first call per level starts an
        // end sequence.
        if (gameState == GameState.Gameplay)
        {
            CameraController.instance.SetTarget(null);
            gameState = GameState.Pause;

            if (levelType == LevelType.Race)
                StartCoroutine(GameOver());
            else
                StartCoroutine(BonusGameOver());
        }
    }
    IEnumerator BonusGameOver()
    {
        OnGameOver?.Invoke();        
        // The payout is survivors times playerLevel, so 12 bonus characters at level 3 add 36
        // coins; at the default level 0 it adds nothing.
        int coins = PlayerPrefs.GetInt("coins", 0) +
            BonusCharacterController.instance.bonusCharacters.Count * PlayerPrefs.GetInt("playerLevel",0);

        PlayerPrefs.SetInt("coins", coins);
        yield return new WaitForSeconds(2);
        // The win sound depends on the total coin balance, not on this payout.
        if (coins>0)
        {
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        }
        else
        {
            SoundManager.instance.PlaySound(SoundManager.instance.lost);
        }
        UIManager.instance.GameOver();
    }
    IEnumerator GameOver()
    {
        OnGameOver?.Invoke();

        // Coins and level progress are saved before the two-second wait, and only for a win.
        if (playerWon)
        {
            AddCoins();
            SavePlayerProgress();
        }

        yield return new WaitForSeconds(2);
        if (playerWon)
        {
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        }
        else
        {
            SoundManager.instance.PlaySound(SoundManager.instance.lost);
        }

        UIManager.instance.GameOver();
    }
    public void AddCoins()
    {
        int coins = PlayerPrefs.GetInt("coins", 0);
        // Each race win adds a fixed 50 coins.
        coins += 50;

        PlayerPrefs.SetInt("coins", coins);
    }
}
