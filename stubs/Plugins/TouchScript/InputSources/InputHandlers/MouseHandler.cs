// Part of the stand-in for the TouchScript plug-in: its input handlers' namespace, which the
// project imports without using a member of it.
namespace TouchScript.InputSources.InputHandlers
{
    public class MouseHandler
    {
    }
}
