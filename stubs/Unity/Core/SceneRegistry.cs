// Stand-in of Unity's scene bookkeeping: loaded scenes, the active scene, DontDestroyOnLoad and pending loads.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class SceneRegistry
    {
        private sealed class Pending
        {
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation operation;
        }

        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        private static readonly List<Pending> pending = new List<Pending>();
        private static readonly SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
        private static SceneData building;

        internal static SceneData Active { get; set; }

        static SceneRegistry()
        {
            Reset();
        }

        internal static SceneData SceneForNewObject => building ?? Active;

        internal static void MoveToDontDestroyOnLoad(GameObject root) => root.sceneData = dontDestroyOnLoad;

        internal static List<GameObject> RootsOf(SceneData scene)
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in Loop.LiveGameObjects())
            {
                if (ReferenceEquals(go.transform.parent, null) && ReferenceEquals(go.sceneData, scene))
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!Builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add(new Pending { name = name, mode = mode, operation = operation });
            return operation;
        }

        internal static AsyncOperation QueueUnload(SceneData scene, string name)
        {
            // Unloading the only loaded scene is accepted here. Unity refuses it with an error and
            // returns null.
            if (scene == null || !scene.isLoaded)
            {
                Debug.LogError($"Scene to unload is invalid: {name}");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add(new Pending { unload = scene, operation = operation });
            return operation;
        }

        /// <summary>Performs the loads and unloads asked for during the frame, in order.</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Pending next = pending[0];
                pending.RemoveAt(0);
                if (next.unload != null)
                {
                    Unload(next.unload);
                }
                else
                {
                    Load(next.name, next.mode);
                }
                next.operation.Complete();
            }
        }

        /// <summary>Builds the named scene now: its builder makes the objects, then every Awake and OnEnable runs.</summary>
        internal static SceneData Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData scene in Loaded.ToArray())
                {
                    Unload(scene);
                }
            }
            var data = new SceneData(name);
            Loaded.Add(data);
            if (mode == LoadSceneMode.Single || Active == null)
            {
                Active = data;
            }
            SceneData previous = building;
            building = data;
            Loop.BeginDeferred();
            try
            {
                Builders[name]();
            }
            finally
            {
                building = previous;
                Loop.EndDeferred();
            }
            SceneManager.RaiseLoaded(new Scene(data), mode);
            return data;
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in RootsOf(scene))
            {
                Loop.DestroyNow(root);
            }
            scene.isLoaded = false;
            Loaded.Remove(scene);
            if (ReferenceEquals(Active, scene))
            {
                Active = Loaded.Count > 0 ? Loaded[0] : null;
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            Loaded.Clear();
            building = null;
            Active = new SceneData("");
            Loaded.Add(Active);
        }
    }
}
