/*
 * The layer a scene is shown on. Show pushes it on the layer stack and Hide pops it; its fade
 * events drive the scene controller. SetView shows the models of the active view, placed under
 * the layer's object in its Unity layer, and hides the previous view.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.MLLayerStack;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class SceneLayer : MLLayerBase
    {
        private readonly List<ActionPoint> actionPoints = new List<ActionPoint>();

        public event EventHandler<ZoomChangedEventArgs> ZoomChangedEvent;

        public event EventHandler<ProjectionTransitionEventArgs> ProjectionTransitionEvent;

        protected override IMLLayerTransition SetupTransition()
        {
            return new IdleTransition();
        }

        protected override void SetupUnityLayers()
        {
            int[] layers = layerStack.AcquireUnityLayers(1);
            SetupUnityLayers(FirstCamera, baseBehaviour.gameObject, layers[0], true);
        }

        public void Show(Scene scene)
        {
            layerStack.Push(this);
        }

        public void Hide()
        {
            layerStack.Pop(this);
        }

        public void SetView(View activeView, View previousView)
        {
            if (previousView != null)
            {
                previousView.Hide();
            }

            if (activeView != null)
            {
                foreach (Model model in activeView.Models)
                {
                    if (model.UnityModel.State >= UnityModel.ModelState.Loaded)
                    {
                        activeView.Scene.Controller.AddModel(model);
                        model.UnityModel.Show(activeView);
                    }
                }
            }
        }

        public void AddActionPoint(ActionPoint actionPoint)
        {
            actionPoints.Add(actionPoint);
        }

        public void ShowActionPoint(ActionPoint actionPoint, bool show, bool immediate)
        {
        }

        public void AddVirtualObject(Transform virtualObject, string sceneId, string modelId)
        {
            AddToonObject(virtualObject);
        }

        public void AddToonObject(Transform toonObject)
        {
            toonObject.SetParent(LayerGameObject.transform, false);
            toonObject.gameObject.layer = LayerGameObject.layer;
        }
    }
}
