namespace Lorsavo.LorveVio.MLC.DataFormat
{
    /// <summary>
    /// Represents the class used for building a new instance.
    /// This is used in case the instance should not be owned by the model directly.
    /// </summary>
    /// <typeparam name="T">The type of the object this builder can build.</typeparam>
    public interface IBuilder<T>
    {
        /// <summary>
        /// Creates a new instance based on the specifed values.
        /// </summary>
        /// <returns>The type T corresponding to the specified values.</returns>
        T Create();

        /// <summary>
        /// Links the created object instance to the corresponding objects using late binding.
        /// </summary>
        /// <param name="app">The root model of the MLC.</param>
        /// <param name="binding">The late binding of the type.</param>
        void Link(LorveVioApp app, LateBinding binding);

        /// <summary>
        /// Gets the object model.
        /// </summary>
        T Instance { get; }
    }
}
