using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Assigns a configured scene name to a string field.
    /// </summary>
    public class SceneNamePropertyAttribute : PropertyAttribute
    {

    }
}
