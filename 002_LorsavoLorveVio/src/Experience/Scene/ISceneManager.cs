using System;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Loads scenes together with the scenes they depend on and keeps track of the loaded ones.
    /// </summary>
    public interface ISceneManager
    {
        /// <summary>
        /// The loading progress of the current scene, from 0 to 1.
        /// </summary>
        float LoadingProgress { get; }

        /// <summary>
        /// Is the current loading process finished?
        /// </summary>
        bool IsLoadingFinished { get; }

        event EventHandler<SceneEventArgs> SceneLoadedEvent;

        event EventHandler<SceneEventArgs> SceneUnloadedEvent;

        /// <summary>
        /// Starts loading the scene and its dependencies; false when the scene is unknown.
        /// </summary>
        bool LoadScene(string name);

        void UnloadScene(string name);

        bool IsSceneLoaded(string name);

        /// <summary>
        /// Called by the <see cref="SceneBehaviour"/> of a scene once it is loaded.
        /// </summary>
        void RegisterScene(string name, SceneBehaviour scene);

        void UnregisterScene(string name);
    }
}
