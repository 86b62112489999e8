// Part of the stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
    }
}
