using System;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// Kinds of resources; Any (no bit set) is the "don't care" value of streams and paths.
    /// </summary>
    [Flags]
    public enum ResourceType
    {
        Any = 0,
        Text = 1,
        Texture = 2,
        Sprite = 4,
        Video = 8,
        AssetBundle = 16
    }
}
