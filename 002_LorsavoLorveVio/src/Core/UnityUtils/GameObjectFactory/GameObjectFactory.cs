/*
 * Instantiates its prefabs as children of its own GameObject when it starts, then raises
 * InstantiationFinishedEvent.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.GameObjectFactory
{
    public class GameObjectFactory : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] prefabs = new GameObject[0];

        public event EventHandler InstantiationFinishedEvent;

        private void Start()
        {
            foreach (var prefab in prefabs)
            {
                Instantiate(prefab, transform, false);
            }

            if (InstantiationFinishedEvent != null)
            {
                InstantiationFinishedEvent(this, EventArgs.Empty);
            }
        }
    }
}
