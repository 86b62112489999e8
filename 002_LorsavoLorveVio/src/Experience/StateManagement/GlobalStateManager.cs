/*
 * Runs a global state machine whose state changes take time set by registered needs. A need is a
 * duration, a priority and a handler for one from/to pair. The sum of the per-priority maximum
 * durations is both the path finder's edge weight and the transition length. QueueStateTransition
 * checks a request against the current station's settings, turns it into a path, and either queues
 * the steps or starts one at once. Each frame UpdateTransition plays the running transition one
 * priority stage at a time, then takes the next queued state once nothing is running.
 */
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Experience.Project;
using System;
using System.Collections.Generic;
using TinyIoC;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    public class GlobalStateManager : Module
    {
        [SerializeField]
        private GlobalStateManagerSettings settings;

        [SerializeField]
        [HideInInspector]
        public string[] StateNames = new string[0];

        [SerializeField]
        [HideInInspector]
        public LegalTransition[] legalTransitions = new LegalTransition[0];

        [SerializeField]
        [HideInInspector]
        public Rect[] editorRects = new Rect[0];

        [HideInInspector]
        [SerializeField]
        public bool onlyAllowLegalTransitions;

        [HideInInspector]
        [SerializeField]
        public bool allowQueuing;

        private int maxID;

        /// <summary>
        /// One allowed edge of the state graph; RecalcPaths turns each into a path-finder
        /// connection weighted by its direct transition time.
        /// </summary>
        [Serializable]
        public class LegalTransition
        {
            public StateRef stateFrom;
            public StateRef stateTo;
        }

        public class Path
        {
            public List<LegalTransition> transitions = new List<LegalTransition>();
        }

        /// <summary>
        /// Stage reported to a TransitionHandler: Start when its priority stage begins, Update each
        /// frame while it runs, Finished once its duration has elapsed.
        /// </summary>
        public enum TransitionAnimationState
        {
            Start,
            Update,
            Finished
        }

        /// <summary>
        /// maxTime is the length of the current priority stage, which is the largest time among
        /// needs of that priority; normalizedCurrentTime goes from 0 at Start to 1 at Finished.
        /// </summary>
        public delegate void TransitionHandler(float maxTime, float normalizedCurrentTime,
            TransitionAnimationState animationState);

        /// <summary>
        /// States still to be entered, in order; its last entry is the starting point for the next
        /// QueueStateTransition call.
        /// </summary>
        private LinkedList<StateRef> queueStateTransitions = new LinkedList<StateRef>();

        [Inject]
        protected IProjectSetup projectSetup;

        /// <summary>
        /// time can be changed through SetTransitionTime. destroyed marks a need that was
        /// unregistered while a running transition may still hold it.
        /// </summary>
        private class Need
        {
            public readonly int id;
            public readonly StateRef stateFrom;
            public readonly StateRef stateTo;
            public readonly int prio;
            public float time;
            public readonly TransitionHandler handler;

            public bool destroyed;

            public Need(int id, StateRef fromState, StateRef toState, int prio, float time, TransitionHandler handler)
            {
                this.id = id;
                stateFrom = fromState;
                stateTo = toState;
                this.prio = prio;
                this.time = time;
                this.handler = handler;
            }
        }

        public event Action<StateRef, StateRef> StateChangeStartedEvent;

        /// <summary>
        /// Raised once the last priority stage has finished, or at once when the transition has no
        /// duration, after CurrentState has been updated.
        /// </summary>
        public event Action<StateRef, StateRef> StateChangedEndedEvent;

        public override void ModuleAwake()
        {
            RecalcPaths();
            stateCurrent = GetCurrentSettings().GetStartState();
        }

        private void Update()
        {
            UpdateTransition();
        }

        private void ClearEnqueuedTransitions()
        {
            queueStateTransitions.Clear();
        }

        private void EnqueueStateTransitions(List<StateRef> path)
        {
            for (var i = 0; i < path.Count; i++)
            {
                queueStateTransitions.AddLast(path[i]);
            }
        }

        private float GetDirectTransitionTime(StateRef stateFrom,
            StateRef stateTo)
        {
            var listCurrentTransitionLocal = new List<Need>();
            var listPriosInTransitionLocal = new List<int>();
            var dictMaxTimesLocal = new Dictionary<int, float>();
            return GetDirectTransitionTime(stateFrom, stateTo, ref listCurrentTransitionLocal,
                ref listPriosInTransitionLocal, ref dictMaxTimesLocal);
        }

        private BruteForceNodePathFinding pathFinding = new BruteForceNodePathFinding();

        /// <summary>
        /// Each legal transition of the current station becomes a connection weighted by the time
        /// its needs would take, so shortest paths favour quicker routes; a legal transition
        /// without needs weighs 0.
        /// </summary>
        private void RecalcPaths()
        {
            pathFinding.Clear();
            foreach (var transition in GetTransitions())
            {
                var d = GetDirectTransitionTime(transition.stateFrom, transition.stateTo);
                pathFinding.SetConnection(transition.stateFrom.stateID, transition.stateTo.stateID, d);
            }
        }

        /// <summary>
        /// Collects the needs for exactly this pair, keeps the longest time per priority and sums
        /// those maxima, since priorities play one after another while needs sharing a priority run
        /// in parallel. Example: times 1 and 2 at prio 0 and 0.5 at prio 1 give {0:2, 1:0.5},
        /// priorities [0,1], total 2.5.
        /// </summary>
        private float GetDirectTransitionTime(StateRef stateFrom, StateRef stateTo, ref List<Need> listCurrentTransitionLocal,
            ref List<int> listPriosInTransitionLocal, ref Dictionary<int, float> dictMaxTimesLocal)
        {
            var totalTime = 0.0f;
            listCurrentTransitionLocal.Clear();
            for (var i = 0; i < listNeeds.Count; i++)
            {
                if (listNeeds[i].stateFrom.Equals(stateFrom) && listNeeds[i].stateTo.Equals(stateTo))
                {
                    listCurrentTransitionLocal.Add(listNeeds[i]);
                }
            }

            listCurrentTransitionLocal.Sort(SorterPrio);

            dictMaxTimesLocal.Clear();
            for (var i = 0; i < listCurrentTransitionLocal.Count; i++)
            {
                if (!dictMaxTimesLocal.ContainsKey(listCurrentTransitionLocal[i].prio))
                    dictMaxTimesLocal[listCurrentTransitionLocal[i].prio] = 0.0f;
                dictMaxTimesLocal[listCurrentTransitionLocal[i].prio] =
                    Mathf.Max(dictMaxTimesLocal[listCurrentTransitionLocal[i].prio], listCurrentTransitionLocal[i].time);
            }

            listPriosInTransitionLocal.Clear();
            listPriosInTransitionLocal.AddRange(dictMaxTimesLocal.Keys);
            listPriosInTransitionLocal.Sort();

            totalTime = 0.0f;

            foreach (var v in dictMaxTimesLocal.Values)
            {
                totalTime += v;
            }

            return totalTime;
        }

        private bool CheckTransitionLegal(StateRef stateFrom, StateRef stateTo)
        {
            return pathFinding.GetPaths(stateFrom.stateID, stateTo.stateID).Count > 0;
        }

        /// <summary>
        /// All registered needs; unregistering removes an entry here, while the running
        /// transition's list keeps its copy until it ends.
        /// </summary>
        private List<Need> listNeeds = new List<Need>();

        private int SorterPrio(Need n1, Need n2)
        {
            return n1.prio.CompareTo(n2.prio);
        }

        /// <summary>
        /// TransitionActive tests this list's count, so a transition whose pair has no needs is
        /// never active.
        /// </summary>
        private List<Need> listCurrentTransition = new List<Need>();

        private Dictionary<int, float> dictMaxTimes = new Dictionary<int, float>();

        private List<int> listPriosInTransition = new List<int>();


        /// <summary>
        /// Time.time when the current stage began, or -1 when idle. StartTransitionTo sets it to 0,
        /// so the first stage begins on the next Update.
        /// </summary>
        private float transitionStartTime = -1.0f;

        private float transitionTotalMaxTime;

        private float currentPrioWaitTime;

        private int currentAnimatedPrio;

        private float currentTransitionValue;

        private StateRef stateCurrent = new StateRef();

        /// <summary>
        /// Only its emptiness is checked: it tells whether a stage must receive Finished before the
        /// next one starts.
        /// </summary>
        private List<int> startedWorkItems = new List<int>();

        /// <summary>
        /// When the current stage's time is up, its handlers get Finished if a stage has started,
        /// then the next priority gets Start. With no priority left, the state change completes.
        /// Otherwise the current priority gets Update. Example with stages {0:2, 1:0.5} and the
        /// first stage at time T: Start 0 at T, Finished 0 and Start 1 at about T+2, Finished 1 and
        /// completion at about T+2.5.
        /// </summary>
        private void UpdateTransition()
        {
            if (TransitionActive)
            {
                if (Time.time >= transitionStartTime + currentPrioWaitTime)
                {
                    if (startedWorkItems.Count > 0)
                    {
                        currentTransitionValue = 1.0f;

                        for (var i = 0; i < listCurrentTransition.Count; i++)
                        {
                            // Skips needs unregistered mid-transition so their handlers are not
                            // called after removal.
                            if (listCurrentTransition[i].destroyed)
                                continue;
                            if (listCurrentTransition[i].prio == currentAnimatedPrio)
                            {
                                listCurrentTransition[i].handler(dictMaxTimes[currentAnimatedPrio],
                                    currentTransitionValue, TransitionAnimationState.Finished);
                            }
                        }
                    }

                    if (listPriosInTransition.Count > 0)
                    {
                        currentTransitionValue = 0.0f;
                        currentAnimatedPrio = listPriosInTransition[0];

                        for (var i = 0; i < listCurrentTransition.Count; i++)
                        {
                            if (listCurrentTransition[i].destroyed)
                                continue;
                            if (listCurrentTransition[i].prio == currentAnimatedPrio)
                            {
                                listCurrentTransition[i].handler(dictMaxTimes[currentAnimatedPrio],
                                    currentTransitionValue, TransitionAnimationState.Start);
                            }
                        }

                        // A stage of length 0 ends on the next frame, because Time.time is then
                        // already past its end.
                        currentPrioWaitTime = dictMaxTimes[currentAnimatedPrio];

                        startedWorkItems.Add(listPriosInTransition[0]);
                        listPriosInTransition.RemoveAt(0);

                        transitionStartTime = Time.time;
                    }
                    else
                    {
                        startedWorkItems.Clear(); 
                        // Any entry gives the from/to pair, because every need in the list was
                        // matched on that pair.
                        StateChangeFinished(listCurrentTransition[0].stateFrom, listCurrentTransition[0].stateTo);
                    }
                }
                else
                {
                    // For example, a stage start of 10, a length of 2 and Time.time 11.5 give
                    // 0.75. This branch runs only while Time.time is before the stage end, so the
                    // divisor is above 0.
                    currentTransitionValue = Mathf.Clamp01((Time.time - transitionStartTime) / currentPrioWaitTime);
                    for (var i = 0; i < listCurrentTransition.Count; i++)
                    {
                        if (listCurrentTransition[i].destroyed)
                            continue;
                        if (listCurrentTransition[i].prio == currentAnimatedPrio)
                        {
                            listCurrentTransition[i].handler(dictMaxTimes[currentAnimatedPrio],
                                currentTransitionValue, TransitionAnimationState.Update);
                        }
                    }
                }
            }

            // This is a loop because a step without needs completes inside StartTransitionTo, so
            // several instant steps can run in one frame; it stops at the first step that leaves a
            // transition running.
            while (queueStateTransitions.Count > 0 && !TransitionActive)
            {
                StateRef next = queueStateTransitions.First.Value;
                queueStateTransitions.RemoveFirst();
                StartTransitionTo(next);
            }
        }

        /// <summary>
        /// The ended event fires last, so listeners already see the new CurrentState and
        /// TransitionActive as false.
        /// </summary>
        private void StateChangeFinished(StateRef stateFrom, StateRef stateTo)
        {
            // state has been changed
            listCurrentTransition.Clear();
            dictMaxTimes.Clear();
            listPriosInTransition.Clear();
            stateCurrent = stateTo;
            transitionStartTime = -1.0f;
            OnStateChangedEndedEvent(stateFrom, stateTo);
        }

        void OnStateChangeStartedEvent(StateRef stateFrom, StateRef stateTo)
        {
            StateChangeStartedEvent?.Invoke(stateFrom, stateTo);
        }

        void OnStateChangedEndedEvent(StateRef stateFrom, StateRef stateTo)
        {
            StateChangedEndedEvent?.Invoke(stateFrom, stateTo);
        }

        public LegalTransition[] GetTransitions()
        {
            return GetCurrentSettings().legalTransitions;
        }

        public string GetStateName(StateRef state)
        {
            return GetCurrentSettings().GetStateName(state);
        }

        /// <summary>
        /// With onlyAllowLegalTransitions, the route comes from the path finder and is null when
        /// none exists, and its IDs are wrapped in new StateRef objects. Otherwise any pair becomes
        /// the two-element path [from, to].
        /// </summary>
        List<StateRef> GetShortestPath(StateRef stateFrom, StateRef stateTo)
        {
            List<StateRef> path = null;
            if (GetCurrentSettings().onlyAllowLegalTransitions)
            {
                var p = pathFinding.GetShortestPath(stateFrom.stateID, stateTo.stateID);

                if (p != null)
                {
                    path = new List<StateRef>();
                    for (var i = 0; i < p.Count; i++)
                    {
                        path.Add(new StateRef());
                        path[path.Count - 1].stateID = p[i];
                    }
                }
            }
            else
            {
                path = new List<StateRef>();
                path.Add(stateFrom);
                path.Add(stateTo);
            }

            return path;
        }

        public void ClearQueue()
        {
            ClearEnqueuedTransitions();
        }

        /// <summary>
        /// Requests chain: a request starts from the last queued state, else from the running
        /// transition's target, else from CurrentState. Returns false when no route exists, when a
        /// route with intermediate states meets disabled indirection or queuing, or when queuing is
        /// off while a transition runs. Example with queuing on: current A and route A-B-C for
        /// target C queue B, then C.
        /// </summary>
        public bool QueueStateTransition(StateRef stateNew, bool allowIndirectTransitions = true)
        {
            List<StateRef> path = null;

            StateRef stateFrom = CurrentState;
            if (queueStateTransitions.Count > 0)
            {
                stateFrom = queueStateTransitions.Last.Value;
            }
            else if (TransitionActive)
            {
                stateFrom = TransitionToState;
            }
            else
            {
                stateFrom = CurrentState;
            }


            if (stateNew.Equals(stateFrom))
            {
                return true;
            }

            if (allowIndirectTransitions)
            {
                path = GetShortestPath(stateFrom, stateNew);
            }
            else if (pathFinding.HasConnection(stateFrom.stateID, stateNew.stateID))
            {
                path = new List<StateRef>();
                path.Add(CurrentState);
                path.Add(stateNew);
            }

            if (path == null)
            {
                return false;
            }

            // Without the queue only one step can be started, so longer routes need both
            // indirection and queuing.
            if ((path.Count > 2))
            {
                if ((!allowIndirectTransitions) || (!GetCurrentSettings().allowQueuing))
                {
                    return false;
                }
            }

            if (path.Count >= 2)
            {
                if (GetCurrentSettings().allowQueuing)
                {
                    // The first element stands for the starting state, which is already current or
                    // pending, so only the states to enter are queued for UpdateTransition.
                    path.RemoveAt(0);
                    EnqueueStateTransitions(path);
                    return true;
                }
                else if (!TransitionActive)
                {
                    // Only a two-state path gets here, and it starts at once from CurrentState.
                    StartTransitionTo(stateNew);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If it runs before injection happened, dependencies are injected first. When no item
        /// matches the station, it logs an error and returns null.
        /// </summary>
        private GlobalStateManagerSettingsItem GetCurrentSettings()
        {
            if (projectSetup == null)
            {
                IoCContainer.Instance.BuildUp(this);
            }

            var station = projectSetup.GetCurrentStationID();
            var s = settings.GetSettingsItemByID(station);
            if (s == null)
            {
                Debug.LogError("GlobalStateManager: could not find settings for id=" + station);
            }

            return s;
        }

        /// <summary>
        /// Loads this pair's needs into the playback lists. A positive total zeroes the timing so
        /// the next Update begins the first stage. A zero total completes the change at once, so
        /// both events fire within this call.
        /// </summary>
        private bool StartTransitionTo(StateRef stateNew)
        {
            transitionTotalMaxTime = GetDirectTransitionTime(stateCurrent, stateNew, ref listCurrentTransition,
                ref listPriosInTransition, ref dictMaxTimes);

            OnStateChangeStartedEvent(stateCurrent, stateNew);

            if (transitionTotalMaxTime > 0.0f)
            {
                transitionStartTime = currentPrioWaitTime = 0.0f;
            }
            else
            {
                StateChangeFinished(stateCurrent, stateNew);
            }

            return true;
        }

        public bool TransitionActive => listCurrentTransition.Count > 0;

        public float TransitionActiveDuration => transitionTotalMaxTime;

        public string TransitionFromStateName
        {
            get
            {
                if (listCurrentTransition.Count > 0)
                {
                    return GetStateName(listCurrentTransition[0].stateFrom);
                }

                return null;
            }
        }

        public List<StateRef> Queue => new List<StateRef>(queueStateTransitions);

        public string TransitionToStateName
        {
            get
            {
                if (listCurrentTransition.Count > 0)
                {
                    return GetStateName(listCurrentTransition[0].stateTo);
                }

                return null;
            }
        }

        public StateRef TransitionFromState
        {
            get
            {
                if (listCurrentTransition.Count > 0)
                {
                    return listCurrentTransition[0].stateFrom;
                }

                return null;
            }
        }

        public StateRef TransitionToState
        {
            get
            {
                if (listCurrentTransition.Count > 0)
                {
                    return listCurrentTransition[0].stateTo;
                }

                return null;
            }
        }

        public int[] WaitingPriorities => listPriosInTransition.ToArray();

        /// <summary>
        /// Seconds left in the current stage, clamped to [0, stage length]; for example, a start of
        /// 10, a length of 2 and Time.time 11.5 give 0.5.
        /// </summary>
        public float CurrentPrioWaitTime
        {
            get
            {
                return Mathf.Clamp(transitionStartTime + currentPrioWaitTime - Time.time, 0.0f, currentPrioWaitTime);
            }
        }

        public List<StateRef> GetAllStates()
        {
            return GetCurrentSettings().GetAllStates();
        }

        public bool GetStateInList(IList<StateRef> haystack, StateRef needle)
        {
            foreach (var s in haystack)
            {
                if (s.Equals(needle))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// GetAllStates builds a fresh list, so removing from it leaves the settings untouched;
        /// going backwards keeps indices valid during removal.
        /// </summary>
        public List<StateRef> GetStatesAllBut(IList<StateRef> states)
        {
            var allStates = GetAllStates();
            for (var i = allStates.Count - 1; i >= 0; i--)
            {
                if (GetStateInList(states, allStates[i]))
                {
                    allStates.RemoveAt(i);
                }
            }

            return allStates;
        }

        public string[] GetStateNames()
        {
            return GetCurrentSettings().StateNames;
        }

        public StateRef CurrentState => stateCurrent;

        /// <summary>
        /// The new time applies to transitions started afterwards. Path weights keep their old
        /// values until the next RegisterNeed or UnregisterNeed recalculates them.
        /// </summary>
        public void SetTransitionTime(int transitionID, float time)
        {
            for (var i = 0; i < listNeeds.Count; i++)
            {
                if (listNeeds[i].id == transitionID)
                {
                    listNeeds[i].time = time;
                }
            }
        }

        /// <summary>
        /// Lower prio values play earlier. The id comes from a counter that only grows, so this
        /// instance never reuses an id. Path weights are rebuilt so the new duration affects
        /// routing.
        /// </summary>
        public int RegisterNeed(StateRef stateFrom, StateRef stateTo, float time, TransitionHandler handler, int prio = 0)
        {
            var id = maxID++;

            var n = new Need(id, stateFrom, stateTo, prio, time, handler);
            listNeeds.Add(n);

            RecalcPaths();
            
            return id;
        }

        /// <summary>
        /// Marks the need destroyed before removing it, so a transition that already holds it skips
        /// its handler. An unknown id removes nothing but still rebuilds the path weights.
        /// </summary>
        public void UnregisterNeed(int id)
        {
            for (var i = 0; i < listNeeds.Count; i++)
            {
                if (listNeeds[i].id == id)
                {
                    listNeeds[i].destroyed = true;
                    listNeeds.RemoveAt(i);
                    break;
                }
            }

            RecalcPaths();
        }
    }
}
