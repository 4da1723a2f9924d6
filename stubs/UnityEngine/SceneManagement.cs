// Stand-in for Unity's SceneManager: scenes are builders the host registers by name; loading one clears the scene's objects and runs its builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene { name = "" };

        public static void Register(string name, Action build)
        {
            builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() { return active; }

        // Inside a frame the load happens at its end, as in Unity; outside one it happens now.
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame)
            {
                Engine.pendingScene = sceneName;
            }
            else
            {
                Load(sceneName);
            }
        }

        internal static void Load(string sceneName)
        {
            int index = builders.FindIndex(b => b.Key == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in System.Linq.Enumerable.Reverse(Engine.Objects()))
            {
                if (go.transform.parent == null && !go.keepOnLoad && !go.isPrefab)
                {
                    Engine.DestroyNow(go, true);
                }
            }
            active = new Scene { name = sceneName };
            builders[index].Value();
        }

        internal static void Reset()
        {
            builders.Clear();
            active = new Scene { name = "" };
        }
    }
}
