namespace Lorsavo.LorveVio.Core.Repository
{
    public static class ResourceTypeExtension
    {
        /// <summary>
        /// True when every bit of flag is set in value, as Enum.HasFlag.
        /// </summary>
        public static bool HasFlag(this ResourceType value, ResourceType flag)
        {
            return (value & flag) == flag;
        }
    }
}
