// Part of the stand-in for the Unity engine. A scene is known by its name only.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }
}
