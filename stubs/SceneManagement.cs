// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the host builds each scene.
using System;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    // The host's builder: makes the scene of a build index, as the editor saved it.
    public static Action<int> build;
    internal static int pending = -1;

    // As in Unity, the load happens at the end of the frame.
    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
}
