// Stand-in for the Unity engine (not Unity's code): scenes. A scene's content is what the host
// registered with StandIn.RegisterScene under its name, else empty; loads and unloads take effect
// at the end of the frame, as the engine's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public sealed class Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }
        public int buildIndex => SceneManager.BuildIndex(name);

        public GameObject[] GetRootGameObjects() =>
            StandIn.gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.m_scene == this).ToArray();
    }

    public static class SceneManager
    {
        internal static Scene dontDestroyScene = new Scene { name = "DontDestroyOnLoad", isLoaded = true };
        internal static Scene sceneBeingBuilt;
        static Scene active = new Scene { name = "Untitled", isLoaded = true };
        static readonly List<Scene> loaded = new List<Scene> { active };
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool unload)> pending =
            new List<(string, LoadSceneMode, AsyncOperation, bool)>();

        internal static int BuildIndex(string name) => StandIn.scenes.Keys.ToList().IndexOf(name);
        internal static string NameOf(int buildIndex) => StandIn.scenes.Keys.ElementAt(buildIndex);

        internal static void ResetScenes()
        {
            active = new Scene { name = "Untitled", isLoaded = true };
            loaded.Clear();
            loaded.Add(active);
            pending.Clear();
        }

        public static Scene GetActiveScene() => active;

        public static Scene GetSceneByName(string name) =>
            loaded.FirstOrDefault(s => s.name == name) ?? new Scene { name = name, isLoaded = false };

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            pending.Add((sceneName, mode, new AsyncOperation(), false));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op, false));
            return op;
        }

        /// <summary>
        /// Unloading the only loaded scene is queued and carried out here, whereas Unity refuses to
        /// unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, LoadSceneMode.Additive, op, true));
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            var scene = loaded.FirstOrDefault(s => s.name == sceneName);
            if (scene == null) return false;
            Unload(scene);
            return true;
        }

        static void Unload(Scene scene)
        {
            foreach (var go in scene.GetRootGameObjects()) go.DestroyNow();
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.FirstOrDefault(s => s != dontDestroyScene) ?? active;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                if (p.unload)
                {
                    UnloadScene(p.name);
                }
                else
                {
                    var scene = new Scene { name = p.name, isLoaded = true };
                    if (p.mode == LoadSceneMode.Single)
                    {
                        foreach (var s in loaded.ToList()) Unload(s);
                        active = scene;
                    }
                    loaded.Add(scene);
                    sceneBeingBuilt = scene;
                    try
                    {
                        // A name with no registered content still loads as an empty scene, after a
                        // Single load has already unloaded every scene; Unity logs an error and
                        // loads nothing for a scene missing from the build.
                        if (StandIn.scenes.TryGetValue(p.name, out var build)) build();
                    }
                    finally
                    {
                        sceneBeingBuilt = null;
                    }
                }
                p.op.isDone = true;
            }
        }
    }
}
