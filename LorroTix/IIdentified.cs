using System;

namespace LorroTix
{
    /// <summary>
    /// Interface indicating that the implementing class is identified with GUID.
    /// </summary>
    public interface IIdentified
    {
        /// <summary>
        /// Object's unique identifier.
        /// </summary>
        Guid Id { get; }
    }
}
