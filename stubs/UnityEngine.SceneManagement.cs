// Stand-in for Unity's scene manager (UnityEngine.SceneManagement), not Unity itself: loads a scene that the host
// registered in Engine.Scenes; the load completes at the next step.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(string name)
    {
        if (Engine.Scenes.ContainsKey(name)) Engine.pending = name;
        else Debug.LogError($"Scene '{name}' can't be loaded: it is not in the build settings.");
    }
}
