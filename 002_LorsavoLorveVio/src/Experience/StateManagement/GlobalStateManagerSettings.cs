/*
 * Stores the state-machine configuration per station and finds the item for a station name. In
 * each item, a state's ID is its index in the name array. An item also holds its legal transitions
 * and the flags GlobalStateManager reads. Its start state is checked against the existing states
 * on every read.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience.MultiStationBuilds;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    [Serializable]
    public class GlobalStateManagerSettings : ScriptableObject
    {
        [SerializeField]
        public GlobalStateManagerSettingsItem[] settings = new GlobalStateManagerSettingsItem[0];

        /// <summary>
        /// Both names pass through ProjectUtil.SanitizeName before comparing. Returns the first
        /// matching item, or null.
        /// </summary>
        public GlobalStateManagerSettingsItem GetSettingsItemByID(string id)
        {
            for (var i = 0; i < settings.Length; i++)
            {
                if (settings[i].Name == ProjectUtil.SanitizeName(id))
                {
                    return settings[i];
                }
            }

            return null;
        }
    }

    [Serializable]
    public class GlobalStateManagerSettingsItem
    {
        [SerializeField]
        private string name;

        public string Name
        {
            get { return ProjectUtil.SanitizeName(name);} 
            set { name = value; }
        }
        
        [SerializeField]
        public bool onlyAllowLegalTransitions;
        [SerializeField]
        public bool allowQueuing;

        [SerializeField]
        public StateRef startState;

        /// <summary>
        /// Only non-blank names count as states, and their index becomes the ID; with three names
        /// and a blank second one, the IDs are 0 and 2.
        /// </summary>
        public List<StateRef> GetAllStates()
        {
            var allStates = new List<StateRef>();

            for (var i = 0; i < StateNames.Length; i++)
            {
                if (!string.IsNullOrEmpty(StateNames[i]))
                {
                    var s = new StateRef();
                    s.stateID = i;
                    allStates.Add(s);
                }
            }

            return allStates;
        }

        [SerializeField]
        public string[] StateNames = new string[0];

        [SerializeField]
        public GlobalStateManager.LegalTransition[] legalTransitions = new GlobalStateManager.LegalTransition[0];

        /// <summary>
        /// Any ID outside the array gives the fixed text unknown; a blank entry within range is
        /// returned as it is.
        /// </summary>
        public string GetStateName(StateRef state)
        {
            if (state.stateID >= 0 && state.stateID < StateNames.Length)
            {
                return StateNames[state.stateID];
            }
            else
            {
                return "unknown";
            }
        }

        /// <summary>
        /// With no states, the start state is cleared. A start state that matches none of the
        /// states is dropped. An empty start state then becomes the first valid state. It writes
        /// the serialized field, so the repaired value stays in the item.
        /// </summary>
        private void EnsureCorrectStartState()
        {
            var allStates = GetAllStates();
            if (allStates.Count == 0)
            {
                startState = null;
                return;
            }

            if (startState != null)
            {
                var found = false;
                for (var i = 0; i < allStates.Count; i++)
                {
                    if (startState.Equals(allStates[i]))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    startState = null;
                }
            }

            if (startState == null)
            {
                if (allStates.Count > 0)
                {
                    startState = allStates[0];
                }
            }
        }

        /// <summary>
        /// Runs the repair on every call, so the result is null only when there are no named
        /// states.
        /// </summary>
        public StateRef GetStartState()
        {
            EnsureCorrectStartState();
            return startState;
        }
    }
}
