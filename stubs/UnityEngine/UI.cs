// The stand-in's UI and scene loading (see UnityEngine.cs).
namespace UnityEngine.UI {
    public class Image : Component {
        public Color color = Color.white;
    }

    public class Button : Component {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        // As in Unity, the scene loads in the next frame: a fresh copy of what the host registered
        // under that name with Resources.Register.
        public static void LoadScene(string sceneName) => Engine.loads.Add(Resources.Load(sceneName));
    }
}
