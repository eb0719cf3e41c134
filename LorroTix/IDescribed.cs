namespace LorroTix
{
    /// <summary>
    /// Interface indicating that the implementing class has Description property.
    /// </summary>
    public interface IDescribed
    {
        /// <summary>
        /// Object's description.
        /// </summary>
        string Description { get; }
    }
}
