// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken;      // Awake sent
        internal bool enableSent;  // OnEnable sent and no OnDisable since
        internal bool started;     // Start sent

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (isDestroyed || go == null || !awoken || !go.activeInHierarchy) return;
                if (value && !enableSent) Lifecycle.Enable(this);
                else if (!value && enableSent) Lifecycle.Disable(this);
            }
        }

        internal bool enabledFlagForCopy { set { enabledFlag = value; } }

        public bool isActiveAndEnabled { get { return enableSent && !isDestroyed; } }

        internal override void OnHierarchyActivated()
        {
            if (!awoken)
            {
                awoken = true;
                Lifecycle.SendAwake(this);
            }
            if (enabledFlag && !enableSent && !isDestroyed && go.activeInHierarchy) Lifecycle.Enable(this);
        }

        internal override void OnHierarchyDeactivated()
        {
            if (enableSent) Lifecycle.Disable(this);
        }

        internal override void OnComponentDestroyed()
        {
            if (enableSent) Lifecycle.Disable(this);
            if (awoken) Lifecycle.SendMessageSafe(this, "OnDestroy");
        }
    }
}
