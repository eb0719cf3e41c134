namespace LorroTix
{
    /// <summary>
    /// Interface indicating that the implementing class has Name property.
    /// </summary>
    public interface INamed
    {
        /// <summary>
        /// Object's name.
        /// </summary>
        string Name { get; }
    }
}
