// Part of the stand-in for the Unity engine.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        /// <summary>
        /// Returns the stored array itself, so writing into it changes text; Unity's getter returns
        /// a new copy on each call.
        /// </summary>
        public byte[] bytes { get { return data; } }

        public override string ToString() { return text; }

        internal TextAsset(byte[] bytes) { data = bytes; }
    }
}
