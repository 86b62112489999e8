// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public abstract class Tracker
    {
        public bool IsActive { get; protected set; }

        public abstract bool Start();

        public abstract void Stop();
    }
}
