/*
 * xUnit tests that drive the game's scripts through whole scenes. Each test loads a scene with
 * Scenes and advances time with Engine, sometimes holding the player's move input. It then checks
 * component state, PlayerPrefs and the console text the scripts log. Console output, saved prefs
 * and the current scene are process-wide, so parallel runs are turned off and the constructor
 * resets them. Race and PlayToGameOver give several tests the same starting point.
 */
using Cinemachine;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the game does, with the rules it rests on; each test drives the scripts on the example's scenes.
public class GameTests
{
    /// <summary>
    /// Collects everything written to the console during one test; checks such as Contains(": win")
    /// search it.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every one.
    /// </summary>
    public GameTests()
    {
        // A fresh writer per test keeps an earlier test's log lines from satisfying a Contains
        // check.
        Console.SetOut(output);
        // Tests that need a saved value, such as playerLevel 2 or PlayCount 5, set it after this
        // clear.
        PlayerPrefs.DeleteAll();
        // A fixed seed makes anything drawn from UnityEngine.Random repeat from run to run, so
        // asserted positions and counts stay stable.
        UnityEngine.Random.InitState(3);
        Scenes.Register();
    }

    /// <summary>
    /// Looked up on each use rather than stored, because every Scenes.Load builds new objects.
    /// </summary>
    private static CharacterController Player => Object.FindObjectOfType<PlayerInput>().GetComponent<CharacterController>();
    /// <summary>
    /// True presses the on-screen move control, false releases it.
    /// </summary>
    private static void Hold(bool value) => Object.FindObjectOfType<PlayerInputUI>().Move(value);
    /// <summary>
    /// GameObject.Find returns null for a missing name, so this throws unless the named object
    /// exists in the loaded scene.
    /// </summary>
    private static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    // A race with its gate held closed or open, from the start of gameplay.
    private static GameObject Race(bool gateClosed)
    {
        Scenes.Load(1);
        Gate gate = Object.FindObjectOfType<Gate>();
        // With the Gate component off, the bar's active state is set only by the caller.
        gate.enabled = false;
        // The first child is the bar; it is returned so tests can move it in and out of the way.
        GameObject bar = gate.transform.GetChild(0).gameObject;
        bar.SetActive(gateClosed);
        Scenes.UntilGameplay();
        return bar;
    }

    private static void PlayToGameOver()
    {
        // Runs for up to 20 s, stopping as soon as the game-over screen shows.
        Hold(true);
        Engine.Run(20, Scenes.GameOverShown);
    }

    [Fact]
    public void PlayerRunsOnlyWhileHeldInGameplayAndTrackerShowsEveryRunner()
    {
        Scenes.Load(1);
        Hold(true);
        Scenes.UntilGameplay();
        // A hold pressed before gameplay began leaves the player at position 0 after half a second
        // of play.
        Engine.Run(0.5f);
        Assert.Equal(0, Player.GetCurrentPosNormilized());

        Hold(true);
        Engine.Run(1);
        // After one held second and a release, the position must stay the same to three decimals
        // for another second, and lie between 5 and 20 percent of the track.
        Hold(false);
        Engine.Run(2);
        float stopped = Player.GetCurrentPosNormilized();
        Engine.Run(1);
        Assert.InRange(stopped, 0.05f, 0.2f);
        Assert.Equal(stopped, Player.GetCurrentPosNormilized(), 3);

        // One progress slider per runner. The first matches the player's position and is drawn at
        // 1.3 scale; the others are ahead.
        Slider[] markers = Object.FindObjectsOfType<Slider>();
        Assert.Equal(3, markers.Length);
        Assert.Equal((Player.GetCurrentPosNormilized(), 1.3f), (markers[0].value, markers[0].transform.localScale.x));
        Assert.All(markers.Skip(1), marker => Assert.True(marker.value > stopped));
    }

    [Fact]
    public void AIRunnersWaitWhileObstacleInSightAndGoOnWhenItClears()
    {
        GameObject bar = Race(true);
        // With the bar in place, after 8 s every AI runner waits between z 10 and 15.5 with its
        // animator still on.
        Engine.Run(8);
        CharacterController[] enemies = Object.FindObjectsOfType<AIInput>().Select(e => e.GetComponent<CharacterController>()).ToArray();
        Assert.Equal("玩家", Player.name);
        Assert.All(enemies, enemy =>
        {
            // Substring check: each AI name must be one of the names in this string.
            Assert.Contains(enemy.name, "小龙小虎小猫小猪小狗小花");
            Assert.InRange(enemy.transform.position.z, 10, 15.5f);
            Assert.True(enemy.anim.enabled);
        });

        // Once the bar is gone, all of them pass z 16.5 within 4 s.
        bar.SetActive(false);
        Engine.Run(4);
        Assert.All(enemies, enemy => Assert.True(enemy.transform.position.z > 16.5f));
    }

    [Fact]
    public void ObstacleFellsRunnerWhoReturnsInvulnerableForThreeSeconds()
    {
        GameObject bar = Race(true);
        Hold(true);
        // Stops as soon as the player's animator turns off, which is how a fall shows.
        Engine.Run(6, () => !Player.anim.enabled);
        Hold(false);
        Assert.Contains("玩家: fall", output.ToString());
        Assert.All(Player.GetComponentsInChildren<Rigidbody>(), body => Assert.False(body.isKinematic));
        Assert.Empty(Object.FindObjectsOfType<CinemachineVirtualCamera>());

        // After 3 s the player is back up: animator on, bodies kinematic again, four cameras
        // present.
        Engine.Run(3);
        Assert.True(Player.anim.enabled);
        Assert.All(Player.GetComponentsInChildren<Rigidbody>(), body => Assert.True(body.isKinematic));
        Assert.Equal(4, Object.FindObjectsOfType<CinemachineVirtualCamera>().Length);

        // Still in the gate: it closing on the player again fells it only once the 3 s are over.
        void Reclose()
        {
            // Switching the bar off for one step and back on makes it touch the player again as a
            // new contact.
            bar.SetActive(false);
            Engine.Step();
            bar.SetActive(true);
            Engine.Step();
        }
        Reclose();
        // Within 3 s of getting up, that contact leaves the player standing.
        Assert.True(Player.anim.enabled);
        Engine.Run(3);
        Reclose();
        // Once those 3 s have passed, the same contact fells the player.
        Assert.False(Player.anim.enabled);
    }

    [Fact]
    public void PlayerFirstAtFinishWinsCoinsAndLevelsUpByThreshold()
    {
        Race(false);
        PlayToGameOver();
        Assert.Same(Player.gameObject, GameManager.instance.finishedPlayers[0]);
        Assert.True(Player.anim.GetBool("isDancing"));
        Assert.Equal(("1", "50"), (Text("Place"), Text("Coins")));
        // The first win takes playerLevel from 0 to 2 and pays 50 coins.
        Assert.Equal(2, PlayerPrefs.GetInt("playerLevel"));
        Assert.Contains(": win", output.ToString());

        Race(false);
        PlayToGameOver();
        // A second win leaves playerLevel at 2 and counts one completed level, so the level does
        // not rise on every win.
        Assert.Equal((2, 1), (PlayerPrefs.GetInt("playerLevel"), PlayerPrefs.GetInt("levelsCompleted")));
    }

    [Fact]
    public void PlayerLastAtFinishLosesAndEarnsNothing()
    {
        Race(false);
        // Without any hold, the player is placed third of three.
        Engine.Run(20, Scenes.GameOverShown);
        Assert.Same(Player.gameObject, GameManager.instance.finishedPlayers[2]);
        Assert.Equal(("3", "0"), (Text("Place"), Text("Coins")));
        Assert.Equal(0, PlayerPrefs.GetInt("playerLevel"));
        Assert.Contains(": lost", output.ToString());
    }

    [Fact]
    public void BonusLevelPaysSurvivorsTimesPlayerLevel()
    {
        PlayerPrefs.SetInt("playerLevel", 2);
        Scenes.Load(Scenes.Bonus);
        CinemachineTargetGroup group = Object.FindObjectOfType<CinemachineTargetGroup>();
        // Twenty bonus runners start in the camera's target group.
        Assert.Equal(20, group.m_Targets.Count);

        Scenes.UntilGameplay();
        PlayToGameOver();
        // Twelve survive and the group drops the rest; pay is 12 × playerLevel 2 = 24 coins.
        Assert.Equal(12, BonusCharacterController.instance.bonusCharacters.Count);
        Assert.Equal(12, group.m_Targets.Count);
        Assert.Equal(24, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void BonusLevelEndsWhenEveryRunnerIsOut()
    {
        PlayerPrefs.SetInt("playerLevel", 2);
        Scenes.Load(Scenes.Bonus);
        // A trigger wall tagged Obstacle across the track at z 10 stops every runner, so none are
        // left and nothing is paid.
        var wall = new GameObject("Wall") { tag = "Obstacle" };
        wall.transform.position = new Vector3(0, 0, 10);
        BoxCollider box = wall.AddComponent<BoxCollider>();
        (box.size, box.isTrigger) = (new Vector3(20, 4, 1), true);

        Scenes.UntilGameplay();
        PlayToGameOver();
        Assert.Empty(BonusCharacterController.instance.bonusCharacters);
        Assert.Equal("0", Text("Coins"));
        Assert.Contains(": lost", output.ToString());
    }

    [Fact]
    public void CameraFollowsItsTargetAndZonesSwitchItsAngle()
    {
        Race(false);
        CinemachineVirtualCamera[] cameras = Object.FindObjectsOfType<CinemachineVirtualCamera>();
        Assert.Same(Player.transform, cameras[0].m_Follow);
        // Only the first camera is live at the start; past z 9 the player's zone hands priority to
        // the second.
        Assert.Equal(new[] { 1, 0, 0, 0 }, cameras.Select(c => c.Priority));
        Hold(true);
        Engine.Run(20, () => Player.transform.position.z > 9);
        Assert.Equal(new[] { 0, 1, 0, 0 }, cameras.Select(c => c.Priority));

        Scenes.Load(Scenes.Bonus);
        cameras = Object.FindObjectsOfType<CinemachineVirtualCamera>();
        Assert.Same(Object.FindObjectOfType<CinemachineTargetGroup>().transform, cameras[0].m_LookAt);
        // This makes the first camera follow bonusCharacters[10].
        BonusCharacterController.instance.ChangeCameraTarget();
        Assert.Same(BonusCharacterController.instance.bonusCharacters[10].transform, cameras[0].m_Follow);
    }

    [Fact]
    public void LoadGamePlaysTransitionThenBonusAfterLevelUpElseRace()
    {
        Scenes.Load(Scenes.Menu);
        LevelLoader.instance.LoadGame();
        Assert.True(LevelLoader.instance.GetComponent<Animator>().GetBool("Load"));
        // Level 0 gives a race. After a level-up the next game is the bonus level, and the one
        // after it is a race again.
        foreach (var (playerLevel, level) in new[] { (0, GameManager.LevelType.Race), (1, GameManager.LevelType.Bonus), (1, GameManager.LevelType.Race) })
        {
            PlayerPrefs.SetInt("playerLevel", playerLevel);
            if (playerLevel > 0) LevelLoader.instance.LoadGame();
            Engine.Run(0.6f);
            Assert.Equal(level, GameManager.instance.levelType);
        }
    }

    [Fact]
    public void SixthGameShowsBuyBoardWhichOnlyBillingSuccessCloses()
    {
        // With five games counted, this one is the sixth.
        PlayerPrefs.SetInt("PlayCount", 5);
        Scenes.Load(Scenes.Menu);
        LevelLoader.instance.LoadGame();
        Object.FindObjectOfType<BuyGame>().BuyGameFunc();
        // Billing answers unpaid, so after 1 s the board stays up, no GameManager loads and
        // isBuyGame stays 0.
        Engine.Run(1);
        Assert.True(BuyGame.buyBoard.activeSelf);
        Assert.Null(Object.FindObjectOfType<GameManager>());
        Assert.Equal(0, PlayerPrefs.GetInt("isBuyGame"));

        // Only the success callback hides the board and lets the game load.
        AdManager.Instance.BuyGameSuccess();
        Assert.False(BuyGame.buyBoard.activeSelf);
        Engine.Run(0.6f);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
    }

    [Fact]
    public void SecondSkinAdUnlocksTheSkinThePlayerThenWears()
    {
        Scenes.Load(Scenes.Menu);
        AdManager.Instance.ShowSkinAD("Robot");
        Assert.Equal("1/2", Text("Robot Cost"));
        // The second ad unlocks Robot, changes its cost label, selects it as skin 1 and logs a buy
        // line, while Ninja stays at 0/2.
        AdManager.Instance.ShowSkinAD("Robot");
        Assert.Equal(("已拥有", "0/2"), (Text("Robot Cost"), Text("Ninja Cost")));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedSkin"));
        Assert.Contains(": buy", output.ToString());

        Scenes.Load(1);
        Engine.Run(0.1f);
        // The race then dresses the player's mesh in the Robot material.
        Assert.Equal("Robot", Player.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
    }

    [Fact]
    public void InterstitialAdIsAskedOfTheAndroidActivity()
    {
        Scenes.Load(Scenes.Menu);
        AdManager.Instance.ShowAD();
        // The request to the activity is read back from the captured console output.
        Assert.Contains("[Android activity] ShowAD()", output.ToString());
    }

    [Fact]
    public void BillboardTurnsNameLabelToTheMainCamera()
    {
        Scenes.Load(1);
        Engine.Run(0.1f);
        Transform label = Object.FindObjectOfType<Billboard>().transform;
        // The label's forward must point from the label toward the main camera to within 0.01.
        Assert.True((label.forward - (Camera.main.transform.position - label.position).normalized).magnitude < 0.01f);
    }
}
