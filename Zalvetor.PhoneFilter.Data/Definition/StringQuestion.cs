/*
 * A question answered with free text and identified by a Guid; equality and hashing use only Id,
 * so two instances with the same Id act as the same key, as in a phone's StringValues.
 */
using System;

namespace Zalvetor.PhoneFilter.Data.Definition
{
    public class StringQuestion : IQuestion, IHasLegacyId
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }

        public bool Equals(StringQuestion other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.Id.Equals(Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type check, so an instance of a derived class never equals a StringQuestion
            // even when the Ids match.
            if (obj.GetType() != typeof(StringQuestion))
            {
                return false;
            }

            return Equals((StringQuestion)obj);
        }

        /// <summary>
        /// The hash comes from Id, so Id must stay unchanged while the object is used as a
        /// dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public uint LegacyId { get; set; }

        public override string ToString()
        {
            return string.Format("StringQuestion: Id: {0}, Name: {1}, LegacyId: {2}", Id, Name, LegacyId);
        }

    }
}
