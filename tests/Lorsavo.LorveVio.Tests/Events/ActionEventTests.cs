/*
 * Checks that an ActionEvent read from scene JSON runs each entry through the action for its
 * actionType. The debug entry logs, the UnityEvent entry fires its listener once, and the entry of
 * type 42 logs an error. Log lines are collected through Application.logMessageReceived while
 * Invoke runs.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Events;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Events
{
    public class ActionEventTests : EngineTest
    {
        [Fact]
        public void ListRunsEachActionOfItsTypeAndReportsAnUnknownType()
        {
            // As a scene holds it: a debug action, a UnityEvent action and an entry of a type no action serves.
            var actionEvent = JsonUtility.FromJson<ActionEvent>(
                "{\"actionEvents\":[{\"actionType\":0,\"debugAction\":{}},{\"actionType\":5,\"unityEventAction\":{}},{\"actionType\":42}]}");
            var invoked = 0;
            // Entry 1 is the UnityEvent entry, so this returns the action the listener attaches
            // to.
            actionEvent.ActionEvents[1].GetActionEvent<UnityEventAction>(ActionType.UnityEvent).AddListener(() => invoked++);
            var logs = new List<string>();
            Application.LogCallback collect = (condition, stack, type) => logs.Add(type + " " + condition);
            Application.logMessageReceived += collect;
            try
            {
                actionEvent.Invoke();
            }
            finally
            {
                // Unsubscribing in finally keeps later tests' logs out of this list, even if
                // Invoke throws.
                Application.logMessageReceived -= collect;
            }

            Assert.Equal(1, invoked);
            Assert.Null(actionEvent.ActionEvents[0].GetActionEvent<UnityEventAction>(ActionType.UnityEvent));
            Assert.Equal(new[] { "Log DEBUG [DebugActionEvent] Invoke debug action", "Error ERROR [GenericActionEvent] Can not find an action-event for the action-type: 42" }, logs);
        }
    }
}
