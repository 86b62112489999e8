/*
 * Event data for a change of view within a scene: the scene, the view now active and the view it
 * replaced, all fixed at construction.
 */
using System;

namespace Lorsavo.LorveVio.MLC
{
    public class ViewChangedEventArgs : EventArgs
    {
        public ViewChangedEventArgs(Scene scene, View activeView, View previousView)
        {
            Scene = scene;
            ActiveView = activeView;
            PreviousView = previousView;
        }

        public Scene Scene { get; private set; }

        public View ActiveView { get; private set; }

        public View PreviousView { get; private set; }
    }
}
