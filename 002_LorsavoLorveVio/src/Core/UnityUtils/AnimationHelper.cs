/*
 * Tweens a float from one value to another over a span of time and sends each frame's value to a
 * named method on the same GameObject through SendMessage. Each animation is its own component,
 * created by CreateTimed or CreateVel and found or stopped by method name. A one-shot animation
 * calls its finished handler and removes itself; a looping one restarts from its start value.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class AnimationHelper : MonoBehaviour
    {
        public float from;
        public string method = string.Empty;

        public float time = 1f;
        public float to = 1;
        private float delay = 0;

        public bool loop = false;
        private Action finishedHandler;

        private float startTime;

        private void Start()
        {
            startTime = Time.time;
        }

        private void Update()
        {
            // InverseLerp clamps to 0..1, so the value holds at from until the delay elapses.
            // Example with time 2 and delay 0.5: 1.5 s after start, nt is 0.5 and the value is
            // halfway. Because startTime is reset on each loop, the delay recurs every cycle.
            var nt = Mathf.InverseLerp(startTime, startTime + time, Time.time - delay);
            var animatedValue = Mathf.Lerp(@from, to, nt);
            // The frame that reaches nt 1 still sends the to value before finishing or looping.
            if (nt <= 1)
            {
                SendMessage(method, animatedValue, SendMessageOptions.DontRequireReceiver);
            }

            if (nt >= 1)
            {
                if (loop)
                {
                    startTime = Time.time;
                }
                else
                {
                    if (finishedHandler != null)
                    {
                        finishedHandler();
                    }

                    Stop();
                }
            }
        }

        public static bool GetIsAnimationActive(GameObject go)
        {
            return go.GetComponent<AnimationHelper>() != null;
        }

        public static bool GetIsAnimationActive(GameObject go, string method)
        {
            var behaviours = go.GetComponents<AnimationHelper>();

            foreach (var behaviour in behaviours)
            {
                if (behaviour.method == method)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null without adding a component when from and to differ by no more than 0.0001,
        /// so callers must handle null.
        /// </summary>
        public static AnimationHelper CreateTimed(GameObject go, float from, float to, float time, string method)
        {
            if (Math.Abs(@from - to) > 0.0001f)
            {
                var behaviour = go.AddComponent<AnimationHelper>();
                behaviour.from = from;
                behaviour.to = to;
                behaviour.time = time;
                behaviour.method = method;
                return behaviour;
            }

            return null;
        }

        public static AnimationHelper CreateVel(GameObject go, float from, float to, float velocity, string method)
        {
            if (Math.Abs(@from - to) > 0.0001f)
            {
                var behaviour = go.AddComponent<AnimationHelper>();
                behaviour.from = from;
                behaviour.to = to;
                // Duration is distance over speed: 0 to 10 at velocity 5 gives 2 seconds.
                behaviour.time = Mathf.Abs(to - from)/velocity;
                behaviour.method = method;
                return behaviour;
            }

            return null;
        }

        /// <summary>
        /// A null method stops every AnimationHelper on the object. Otherwise only those whose
        /// method matches exactly are stopped.
        /// </summary>
        public static void Stop(GameObject go, string method = null)
        {
            var components = go.GetComponents<AnimationHelper>();
            foreach (var behaviour in components)
            {
                if (method == null || behaviour.method == method)
                {
                    behaviour.Stop();
                }
            }
        }

        public void SetHandlerFinished(Action finishedHandler)
        {
            this.finishedHandler = finishedHandler;
        }

        public void SetDelay(float seconds)
        {
            this.delay = seconds;
        }

        public void Stop()
        {
            Destroy(this);
        }
    }
}
