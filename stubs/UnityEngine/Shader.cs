// Part of the stand-in for the Unity engine. Find gives a placeholder shader of the given name.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
