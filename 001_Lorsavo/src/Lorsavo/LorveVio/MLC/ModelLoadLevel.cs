namespace Lorsavo.LorveVio.MLC
{
    public enum ModelLoadLevel
    {
        /// <summary>
        /// This refers to the being loaded on startup
        /// </summary>
        StartUp = 0,

        /// <summary>
        /// This refers to the being loaded upon scene show
        /// </summary>
        SceneShow = 1,

        /// <summary>
        /// This refers to the being loaded upon target found
        /// </summary>
        TargetFound = 2,

        /// <summary>
        /// This refers to the being loaded upon view show
        /// </summary>
        ViewShow = 3,

        /// <summary>
        /// This refers to the being loaded upon model show
        /// </summary>
        ModelShow = 4
    }
}
