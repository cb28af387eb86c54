// Stand-in for Unity's UnityEngine.SceneManagement (no scene files): loads take effect at the end of the frame and
// raise sceneLoaded, so that the host puts that scene's objects in.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static string active = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// Any scene name is queued and later raises sceneLoaded in this stub, whereas Unity logs
        /// an error and loads nothing for a scene that is not in the build.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = new AsyncOperation() });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var load = new PendingLoad { name = sceneName, mode = mode, operation = new AsyncOperation() };
            pending.Add(load);
            return load.operation;
        }

        // Called by the frame loop at the end of each frame.
        internal static void ProcessPending()
        {
            var loads = pending.ToList();
            pending.Clear();
            foreach (var load in loads)
            {
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (var go in Engine.objects.ToList())
                    {
                        if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad && !go.isAsset)
                        {
                            Engine.DestroyNow(go);
                        }
                    }
                    active = load.name;
                }
                var handler = sceneLoaded;
                if (handler != null)
                {
                    try
                    {
                        handler(new Scene { name = load.name }, load.mode);
                    }
                    catch (System.Exception e)
                    {
                        Engine.Log(e);
                    }
                }
                load.operation.isDone = true;
            }
        }

        // Back to no scene, for a fresh world; the host's sceneLoaded handlers are dropped too.
        internal static void Reset()
        {
            pending.Clear();
            active = "";
            sceneLoaded = null;
        }

    }
}
