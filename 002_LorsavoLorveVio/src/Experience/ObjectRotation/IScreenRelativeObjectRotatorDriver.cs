namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    /// <summary>
    /// An input source feeding a <see cref="ScreenRelativeObjectRotator"/>, which can be switched off.
    /// </summary>
    public interface IScreenRelativeObjectRotatorDriver
    {
        void SetEnabled(bool enable);
    }
}
