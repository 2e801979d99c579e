// Stand-in for UnityEngine.SceneManagement. The game runs in one scene here: loading a scene by name
// destroys every object not kept with DontDestroyOnLoad and makes that scene the active one; its objects
// come from the builder the host gives for that name (Builders), as no scene files exist.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "Main" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static readonly List<string> LoadedScenes = new List<string>();
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadedScenes.Add(sceneName);
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in EngineLoop.SceneObjects())
                    if (go.transform.parentInternal == null && !go.dontDestroy) Object.Destroy(go);
            active = new Scene { name = sceneName };
            if (Builders.TryGetValue(sceneName, out Action build)) build();
            sceneLoaded?.Invoke(active, mode);
        }
    }
}
