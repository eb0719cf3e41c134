using System;

namespace Zalvetor.PhoneFilter.Data.Definition
{
    public interface IHasLegacyId
    {
        /// <summary>
        /// Unsigned, so a legacy identifier can never be negative.
        /// </summary>
        uint LegacyId { get; set; }
    }

    /// <summary>
    /// Represents a question to be asked in the UI
    /// The question's ID is the actual question being asked, whereas the answer may include the question name
    /// </summary>
    public interface IQuestion : IHasLegacyId
    {
        Guid Id { get; }
        string Name { get; }

        /// <summary>
        /// Gets the unique key associated with this question. This key is used for serialization.
        /// </summary>
        string Key { get; set; }
    }
}
