// Part of the stand-in for the TouchScript plug-in: the mouse input source, a component the scene
// enables or disables. Nothing in the project reads TouchScript's pointers, so it feeds none.
using UnityEngine;

namespace TouchScript.InputSources
{
    public class MouseInput : MonoBehaviour
    {
    }
}
