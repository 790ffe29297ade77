// Stand-in for Unity's UI package (UnityEngine.UI): only the members the game's screens use; nothing is drawn.
namespace UnityEngine.UI;

public class Text : MonoBehaviour { public string text; }
public class Image : MonoBehaviour { public Color color = new Color(1, 1, 1); }
/// <summary>
/// Unclamped here, unlike Unity's Slider, which clamps to its range.
/// </summary>
public class Slider : MonoBehaviour { public float value; }
