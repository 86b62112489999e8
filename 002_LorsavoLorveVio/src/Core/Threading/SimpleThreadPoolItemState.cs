/*
 * The states a simple thread pool item can be in, from Waiting to Finished.
 */
namespace Lorsavo.LorveVio.Core.Threading
{
    public enum SimpleThreadPoolItemState
    {
        Waiting,
        Starting,
        Running,
        Finished
    }
}
