// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;

        public WaitForSecondsRealtime(float time) { waitTime = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < waitTime; } }
    }
}
