/*
 * Knows which scene is shown and the active view of each shown scene. Only one scene shows at a
 * time. Showing a scene makes its first view active; every change of a scene's active view raises
 * ViewChangedEvent.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC
{
    public class SceneManager
    {
        private readonly Dictionary<Scene, View> activeViews = new Dictionary<Scene, View>();

        public event EventHandler<ViewChangedEventArgs> ViewChangedEvent;

        public Scene ActiveScene { get; private set; }

        public bool IsShowAllowed(Scene scene)
        {
            return ActiveScene == null || ActiveScene == scene;
        }

        public View GetActiveView(Scene scene)
        {
            View view;
            activeViews.TryGetValue(scene, out view);
            return view;
        }

        public void ShowScene(Scene scene)
        {
            ActiveScene = scene;
            if (scene.Views.Count > 0)
            {
                ShowView(scene.Views[0]);
            }
        }

        public void ShowView(View view)
        {
            View previous = GetActiveView(view.Scene);
            activeViews[view.Scene] = view;

            var handler = ViewChangedEvent;
            if (handler != null)
            {
                handler(this, new ViewChangedEventArgs(view.Scene, view, previous));
            }
        }

        public void HideScene(Scene scene)
        {
            activeViews.Remove(scene);
            if (ActiveScene == scene)
            {
                ActiveScene = null;
            }
        }
    }
}
