/*
 * Remembers a screen-space zoom's scale and center for each state and restores them when the
 * global state manager changes state. On each change, the matching setting decides whether the
 * start-of-change or end-of-change handler runs the animation. That handler stores the current
 * zoom under the state being left, then animates to the target state's stored zoom, or resets or
 * keeps the zoom if nothing is stored. Zoom input drivers are switched on only outside transitions
 * and outside the states listed in disableZoomInStates. StartAnim does nothing until the zoom has
 * appeared, and UpdateInput does nothing until the state manager has.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ScreenSpaceZooming;
using Lorsavo.LorveVio.Experience.StateManagement;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ModuleCombination {
    public class ZoomFactorMemorizer : Module {
        [Serializable]
        public class SettingByStateRef {
            public StateRef stateFrom;
            public StateRef stateTo;
            public Setting settings;
        }

        public enum TimeStrategy {
            /// <summary>
            /// Uses the state manager's transition duration.
            /// </summary>
            Sync,
            /// <summary>
            /// Both fixed strategies animate for fixedAnimateTime; they differ only in whether the
            /// change-started or the change-ended handler starts the animation.
            /// </summary>
            FixedFromTransitionStart,
            FixedFromTransitionEnd
        }

        public enum NewStateStrategy {
            /// <summary>
            /// Applies only when the target state has no stored zoom: Reset animates back with
            /// ResetAnimated, while Keep leaves the current zoom unchanged.
            /// </summary>
            Reset,
            Keep,
        }

        [Serializable]
        public class Setting {
            public NewStateStrategy newStateStrategy;
            public TimeStrategy timeStrategy;
            public float fixedAnimateTime = 0.5f;
        }

        class CacheItem {
            public float scale;
            public Vector2 center;

            public CacheItem(float scale, Vector2 center) {
                this.scale = scale;
                this.center = center;
            }
        }

        GlobalStateManager stateManager;

        ScreenSpaceZoom screenSpaceZoom;

        /// <summary>
        /// Keyed by StateRef, so lookups depend on StateRef's equality and hash code.
        /// </summary>
        Dictionary<StateRef, CacheItem> dictZoomCache = new Dictionary<StateRef, CacheItem>();

        [SerializeField]
        Setting defaultSettings = new Setting();

        [SerializeField]
        SettingByStateRef[] settingsOverride = {};

        [SerializeField]
        StateRef[] disableZoomInStates = {};

        public override void ModuleAwake() {
            matchMaker.AddModuleChecker<GlobalStateManager>(HandleStateManagerAppeared);
            matchMaker.AddModuleChecker<ScreenSpaceZoom>(HandleScreenSpaceZoomAppeared);
            
            // Seeding these states with scale 1 and a zero center makes entering them animate to
            // that zoom, whatever the NewStateStrategy.
            foreach (var state in disableZoomInStates) {
                dictZoomCache[state] = new CacheItem(1f, Vector2.zero);
            }
            UpdateInput();
        }

        void StartAnim(StateRef stateFrom, StateRef stateTo, float time, NewStateStrategy newStateStrategy) {
            if (screenSpaceZoom == null) {
                return;
            }

            // The snapshot is stored before the lookup, so returning to stateFrom later restores
            // it; if stateFrom equals stateTo, the lookup finds this same snapshot.
            CacheItem cacheCurrent = new CacheItem(screenSpaceZoom.Scale, screenSpaceZoom.Center);
            dictZoomCache[stateFrom] = cacheCurrent;

            CacheItem cacheFuture;
            if (dictZoomCache.TryGetValue(stateTo, out cacheFuture)) {
                screenSpaceZoom.AnimateTo(time, cacheFuture.scale, cacheFuture.center);
            }
            else {
                if (newStateStrategy == NewStateStrategy.Reset) {
                    screenSpaceZoom.ResetAnimated(time);
                }
            }
        }

        Setting GetSetting(StateRef stateFrom, StateRef stateTo) {
            // The first override matching both states wins, so the order of the array matters;
            // with no match, defaultSettings is used.
            foreach (var settingOverride in settingsOverride) {
                if (settingOverride.stateFrom.Equals(stateFrom) && settingOverride.stateTo.Equals(stateTo)) {
                    return settingOverride.settings;
                }
            }

            return defaultSettings;
        }

        void SetInputActive(bool inputActive) {
            foreach (var sszDriver in matchMaker.GetMultiple<ScreenSpaceZoomDriver>()) {
                sszDriver.SetActive(inputActive);
            }
        }

        void UpdateInput() {
            if (stateManager != null) {
                // Input is active only while no transition runs and the current state is not in
                // disableZoomInStates.
                SetInputActive(!stateManager.TransitionActive &&
                               !stateManager.GetStateInList(disableZoomInStates, stateManager.CurrentState));
            }
        }

        void HandleScreenSpaceZoomAppeared(object sender, MatchMakerArgs e) {
            screenSpaceZoom = (ScreenSpaceZoom)e.Object;
        }

        void HandleStateChangeStartedEvent(StateRef stateFrom, StateRef stateTo) {
            UpdateInput();

            Setting setting = GetSetting(stateFrom, stateTo);

            // Sync takes the state manager's TransitionActiveDuration as its time, so the zoom
            // animation finishes together with the transition.
            if (setting.timeStrategy == TimeStrategy.Sync) {
                StartAnim(stateFrom, stateTo, stateManager.TransitionActiveDuration, setting.newStateStrategy);
            }
            else if (setting.timeStrategy == TimeStrategy.FixedFromTransitionStart) {
                StartAnim(stateFrom, stateTo, setting.fixedAnimateTime, setting.newStateStrategy);
            }
        }

        void HandleStateChangedEndedEvent(StateRef stateFrom, StateRef stateTo) {
            UpdateInput();

            Setting setting = GetSetting(stateFrom, stateTo);

            if (setting.timeStrategy == TimeStrategy.FixedFromTransitionEnd) {
                StartAnim(stateFrom, stateTo, setting.fixedAnimateTime, setting.newStateStrategy);
            }
        }

        void HandleStateManagerAppeared(System.Object sender, MatchMakerArgs e) {
            stateManager = (GlobalStateManager)e.Object;

            stateManager.StateChangeStartedEvent += HandleStateChangeStartedEvent;
            stateManager.StateChangedEndedEvent += HandleStateChangedEndedEvent;
            // Needed because the UpdateInput call in ModuleAwake does nothing while stateManager
            // is still null.
            UpdateInput();
        }
    }
}
