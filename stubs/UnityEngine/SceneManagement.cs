// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager (scenes are builder callbacks the host registers). Plain.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Host: registers the code that builds the scene's objects.</summary>
        public static void Register(string name, Action build) { scenes[name] = build; }

        /// <summary>Inside a frame: at the end of the frame; outside a frame (host start-up): at once.
        /// Destroys every scene object except DontDestroyOnLoad ones, then builds the scene.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (EngineLoop.inStep) EngineLoop.pendingScene = sceneName;
            else LoadNow(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            foreach (var g in EngineLoop.objects.ToArray())
                if (!g.destroyed && g.transform.parentField == null && !g.dontDestroyOnLoad && !g.isPrefab) EngineLoop.DestroyNow(g);
            EngineLoop.objects.RemoveAll(g => g.destroyed);
            scenes[sceneName]();
        }
    }
}
