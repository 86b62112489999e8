// Part of the stand-in for the Vuforia AR camera SDK. The host sets the VuMark instance seen.
namespace Vuforia
{
    public class VuMarkBehaviour : TrackableBehaviour
    {
        public VuMarkTarget VuMarkTarget { get; set; }
    }
}
