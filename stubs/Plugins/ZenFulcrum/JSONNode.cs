// Stand-in for the ZenFulcrum Embedded Browser plug-in: a JavaScript value handed to or from a page
// (here a string or an array of values).
namespace ZenFulcrum.EmbeddedBrowser
{
    public class JSONNode
    {
        readonly object value;

        public JSONNode(object value) { this.value = value; }

        public JSONNode this[int index] { get { return ((JSONNode[])value)[index]; } }

        public static explicit operator string(JSONNode node) { return node.value as string; }
    }
}
