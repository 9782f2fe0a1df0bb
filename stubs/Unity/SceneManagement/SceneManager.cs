// Stand-in of UnityEngine.SceneManagement (Unity's engine API) for running the scripts under plain .NET.
// A scene's objects come from a builder that the host or a test registered under the scene's name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int lastHandle;

        internal readonly string name;
        internal readonly int handle = ++lastHandle;
        internal bool isLoaded = true;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        internal SceneData Data => data;

        public string name => data?.name;

        public bool isLoaded => data != null && data.isLoaded;

        public int handle => data?.handle ?? 0;

        public bool IsValid() => data != null;

        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects() => SceneRegistry.RootsOf(data).ToArray();

        public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.data, b.data);

        public static bool operator !=(Scene a, Scene b) => !ReferenceEquals(a.data, b.data);

        public override bool Equals(object other) => other is Scene s && s == this;

        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => SceneRegistry.Loaded.Count;

        public static Scene GetActiveScene() => new Scene(SceneRegistry.Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
                return false;
            }
            SceneRegistry.Active = scene.Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData scene in SceneRegistry.Loaded)
            {
                if (scene.name == name)
                {
                    return new Scene(scene);
                }
            }
            return default;
        }

        public static Scene GetSceneAt(int index) => new Scene(SceneRegistry.Loaded[index]);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => SceneRegistry.QueueLoad(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => SceneRegistry.QueueLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => SceneRegistry.QueueUnload(GetSceneByName(sceneName).Data, sceneName);

        public static AsyncOperation UnloadSceneAsync(Scene scene) => SceneRegistry.QueueUnload(scene.Data, scene.name);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
