// The host's part, which the Unity editor plays for the game: the build's scenes and their prefabs, made in code as
// the editor would have saved them. Menu is build index 0, the races 1 and 2, the bonus level 3.
using Cinemachine;
using PathCreation;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>
    /// Menu and Bonus are build indexes; ObstacleLayer is the layer every obstacle is put on, and
    /// the enemies' sight mask is built from it as 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int Menu = 0, Bonus = 3, ObstacleLayer = 8;

    /// <summary>
    /// Call once before the first Load: it fills the Skins folder that Resources.LoadAll serves to
    /// the shop and skin scripts, and hands SceneManager the builder it runs for each index.
    /// </summary>
    public static void Register()
    {
        // Missing art: each skin is a blank placeholder material of one colour.
        Resources.folders["Skins"] = new[] { "Ninja", "Robot", "Clown" }.Select((name, i) =>
        {
            var skin = ScriptableObject.CreateInstance<CharacterInfo>();
            skin.name = name;
            // Colours follow the index: Ninja (0, 1, 0.5), Robot (0.5, 0.5, 0.5), Clown (1, 0,
            // 0.5), so markers tinted from different skins differ.
            skin.skinMaterial = new Material { name = name, color = new Color(i / 2f, 1 - i / 2f, 0.5f) };
            return (Object)skin;
        }).ToArray();
        // LoadScene calls this with Engine.loading set, so nothing built here wakes until the
        // whole scene stands; every index but Menu, Bonus included, goes to BuildLevel.
        SceneManager.build = index =>
        {
            if (index == Menu) BuildMenu();
            else BuildLevel(index);
        };
    }

    // Loads a scene and runs its first frames, as a player waits for it.
    public static void Load(int index)
    {
        SceneManager.LoadScene(index);
        // 0.1 s is five frames; the first of them runs every Start.
        Engine.Run(0.1f);
    }

    public static void UntilGameplay() => Engine.Run(5, () => GameManager.instance.gameState == GameManager.GameState.Gameplay);
    /// <summary>
    /// GameObject.Find skips inactive objects, so this stays false until UIManager.GameOver
    /// activates the panel.
    /// </summary>
    public static bool GameOverShown() => GameObject.Find("GameOver") != null;

    private static void BuildMenu()
    {
        Make("Main Camera", tag: "MainCamera").AddComponent<Camera>();
        Make("AdManager").AddComponent<AdManager>().buy = new AudioClip { name = "buy" };
        // In the menu the sound manager is a live root, so it wakes and takes the static instance;
        // in a level it is only a template under the inactive Prefabs root.
        SoundManager(null);
        Loader();
        BuyGame();
        Transform shop = Make("Shop").transform;
        foreach (Object skin in Resources.LoadAll("Skins"))
        {
            GameObject holder = Make(skin.name, shop);
            holder.AddComponent<UISkinHolder>().Set("skin", skin).Set("costText", Make(skin.name + " Cost", holder.transform).AddComponent<Text>());
        }
    }

    private static void BuildLevel(int index)
    {
        Transform prefabs = Make("Prefabs").transform;
        // Everything under this inactive root is a template: Find and FindObjectsOfType skip it
        // and its scripts never wake, while Instantiate gives each clone its template's own active
        // state, so clones do wake.
        prefabs.gameObject.SetActive(false);

        Make("Main Camera", null, 0, 6, -8, "MainCamera").AddComponent<Camera>();
        Loader();
        BuyGame();
        var gameManager = Make("GameManager").AddComponent<GameManager>().Set("soundManager", SoundManager(prefabs));
        gameManager.levelType = index == Bonus ? GameManager.LevelType.Bonus : GameManager.LevelType.Race;

        Transform cameras = Make("Cameras").transform;
        cameras.gameObject.AddComponent<CameraController>().Set("cameras",
            new[] { "Back", "Side", "Top", "Win" }.Select(angle => Make(angle, cameras).AddComponent<CinemachineVirtualCamera>()).ToArray());

        GameObject canvas = Make("Canvas");
        canvas.AddComponent<PlayerInputUI>();
        GameObject marker = Make("Marker", prefabs);
        marker.AddComponent<Slider>();
        // The Handle's Image is what UIManager.InitTracker finds with GetComponentInChildren and
        // tints with the runner's skin colour.
        Make("Handle", marker.transform).AddComponent<Image>();
        GameObject panel = Make("GameOver", canvas.transform);
        // Starts hidden; Coins and Place are its children, so GameObject.Find reaches them only
        // after the panel is shown.
        panel.SetActive(false);
        canvas.AddComponent<UIManager>().Set("progressBar", Make("Progress", canvas.transform).transform).Set("markerPrefab", marker)
            .Set("gameOverPanel", panel).Set("coinsText", Make("Coins", panel.transform).AddComponent<Text>())
            .Set("placeText", Make("Place", panel.transform).AddComponent<Text>());

        GameObject finish = Make("Finish", null, 0, 0, 40, "Finish");
        finish.AddComponent<Finish>();
        // A 12 by 1 trigger, so the finish covers x from -6 to 6 and z from 39.5 to 40.5.
        Box(finish, 12, 1, true);

        if (index == Bonus)
        {
            Path("Path", 0);
            Make("Target Group").AddComponent<CinemachineTargetGroup>();
            GameObject crowd = Make("Bonus Characters", prefabs);
            crowd.AddComponent<BonusCharacterController>().Set("bonusCharacterPrefab", Runner(prefabs, "Player", typeof(BonusCharacter)))
                .Set("spawnPoints", Enumerable.Range(0, 20).Select(i => Make("Spawn", crowd.transform, i % 5 - 2, 0, i / 5).transform).ToArray());
            gameManager.Set("playerBonusPrefab", crowd);
            Obstacle(null, -2, 20, 0.6f);
            Obstacle(null, 2, 20, 0.6f);
            return;
        }

        // Lanes are two apart and centred on x = 0: race 1 gets 3 lanes at -2, 0, 2; race 2 gets 4
        // at -3, -1, 1, 3.
        int lanes = index + 2;
        for (int lane = 0; lane < lanes; lane++) Path("Path", 2 * lane - lanes + 1);
        Path("Event Path", 10);
        GameObject enemy = Runner(prefabs, "Enemy", typeof(AIInput));
        enemy.GetComponent<AIInput>().Set("sightDistance", 3f).Set("obstacleLayer", (LayerMask)(1 << ObstacleLayer))
            .Set("rayOrigins", new[] { Make("Eyes", enemy.transform, 0, 1, 0.3f).transform });
        enemy.AddComponent<RandomName>();
        Make("Name Label", enemy.transform, 0, 2.2f, 0).AddComponent<Billboard>();
        gameManager.Set("playerPrefab", Runner(prefabs, "Player", typeof(PlayerInput))).Set("enemyPrefab", enemy);

        Zone(CameraController.CameraAngle.Side, 8);
        Zone(CameraController.CameraAngle.Top, 30);
        // The obstacle is the gate's only child, 12 wide, which Gate.Update shows and hides; while
        // hidden, triggers and raycasts do not find it.
        Obstacle(Make("Gate", null, 0, 0, 16).AddComponent<Gate>().transform, 0, 0, 12);
    }

    private static GameObject Runner(Transform prefabs, string tag, System.Type input)
    {
        GameObject runner = Make(tag, prefabs, tag: tag);
        Box(runner, 0.5f, 0.5f, false);
        runner.AddComponent<AudioSource>().clip = new AudioClip { name = "fall" };
        GameObject model = Make("Model", runner.transform);
        model.AddComponent<Animator>();
        model.AddComponent<SkinnedMeshRenderer>();
        GameObject hips = Make("Hips", model.transform);
        Rigidbody body = hips.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = true;
        runner.AddComponent<CharacterSkin>().randomSkin = tag == "Enemy";
        runner.AddComponent<CharacterController>().hips = hips.transform;
        runner.AddComponent(input);
        return runner;
    }

    private static GameObject SoundManager(Transform parent)
    {
        GameObject sound = Make("SoundManager", parent);
        sound.AddComponent<AudioSource>();
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.win = new AudioClip { name = "win" };
        soundManager.lost = new AudioClip { name = "lost" };
        return sound;
    }

    private static void Loader()
    {
        LevelLoader loader = Make("LevelLoader").AddComponent<LevelLoader>();
        loader.gameObject.AddComponent<Animator>();
        loader.raceScenes = new LevelLoader.Range { first = 1, last = 2 };
        loader.bonusScenes = new LevelLoader.Range { first = Bonus, last = Bonus };
    }

    private static void BuyGame()
    {
        GameObject buyGame = Make("BuyGame");
        buyGame.AddComponent<BuyGame>();
        Make("Buy Board", buyGame.transform).SetActive(false);
    }

    private static void Path(string name, float x) =>
        Make(name).AddComponent<PathCreator>().points = new[] { new Vector3(x, 0, 0), new Vector3(x, 0, 50) };

    private static void Zone(CameraController.CameraAngle angle, float z)
    {
        GameObject zone = Make(angle + " Zone", null, 0, 0, z);
        zone.AddComponent<EventTrigger>().cameraAngle = angle;
        Box(zone, 12, 1, true);
    }

    private static void Obstacle(Transform parent, float x, float z, float width)
    {
        GameObject obstacle = Make("Obstacle", parent, x, 0, z, "Obstacle");
        obstacle.layer = ObstacleLayer;
        Box(obstacle, width, 0.4f, true);
    }

    private static void Box(GameObject gameObject, float width, float depth, bool trigger)
    {
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        // Two high and lifted by 1, so a box spans y from 0 to 2 above its object; width runs
        // along x and depth along z.
        box.size = new Vector3(width, 2, depth);
        box.center = new Vector3(0, 1, 0);
        box.isTrigger = trigger;
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    // A serialized field, as the inspector sets it.
    private static T Set<T>(this T component, string field, object value) where T : Component
    {
        // GetField looks on the runtime type, public or not; a misspelt field name makes it return
        // null and this line throw a NullReferenceException.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}

// Stands in for the gate's animation clip: its bar closes and opens, 1.5 s each.
public class Gate : MonoBehaviour
{
    /// <summary>
    /// The first child shows while Time.time % 3 is under 1.5: at 4 s the remainder is 1, shown; at
    /// 5 s it is 2, hidden.
    /// </summary>
    private void Update() => transform.GetChild(0).gameObject.SetActive(Time.time % 3 < 1.5f);
}
