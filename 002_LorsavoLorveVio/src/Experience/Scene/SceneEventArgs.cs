using System;

namespace Lorsavo.LorveVio.Experience.Scene
{
    public class SceneEventArgs : EventArgs
    {
        public SceneEventArgs(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The name of the scene.
        /// </summary>
        public string Name { get; private set; }
    }
}
