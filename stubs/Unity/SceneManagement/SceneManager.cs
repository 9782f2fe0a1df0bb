// Stand-in of UnityEngine.SceneManagement (Unity's engine API) for running the scripts under plain .NET.
// A scene's objects come from a builder that the host or a test registered under the scene's name.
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
        internal readonly string name;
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

        public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.data, b.data);

        public static bool operator !=(Scene a, Scene b) => !ReferenceEquals(a.data, b.data);

        public override bool Equals(object other) => other is Scene s && s == this;

        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => SceneRegistry.Loaded.Count;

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
                // Only an exact name matches here; Unity also accepts the scene's path.
                if (scene.name == name)
                {
                    return new Scene(scene);
                }
            }
            return default;
        }

        public static void LoadScene(string sceneName) => SceneRegistry.QueueLoad(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => SceneRegistry.QueueLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => SceneRegistry.QueueUnload(GetSceneByName(sceneName).Data, sceneName);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void ClearEvents() => sceneLoaded = null;
    }
}
