namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// Unity layers the project names in its settings.
    /// </summary>
    public enum LayerEnum
    {
        FadeLayer
    }
}
