namespace Lorsavo.LorveVio.MLC
{

    /// <summary>
    /// Represents any object that can be executed.
    /// </summary>
    public interface IExecutable
    {

        /// <summary>
        /// Executes this instance.
        /// </summary>
        void Execute();
    }
}
