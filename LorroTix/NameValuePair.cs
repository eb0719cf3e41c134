using System;

namespace LorroTix
{
    /// <summary>
    /// Map of Name-Value pair.
    /// Value is required to be not-null.
    /// </summary>
    public class NameValuePair
    {
        public NameValuePair(String name, Object value)
        {
            // Whitespace-only names are rejected as well as null and empty ones.
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("Name cannot be empty.");
            }
            Name = name;
            // A null value is stored as String.Empty, so Value is never null and GetHashCode can
            // call it directly. A null value and an empty string therefore compare equal.
            Value = value ?? String.Empty;
        }

        /// <summary>
        /// Name of name-value pair.
        /// </summary>
        public String Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Value of name-value pair.
        /// Always non-null.
        /// </summary>
        public Object Value
        {
            get;
            private set;
        }

        /// <summary>
        /// Check equality of name value pair, comparing inner object.
        /// </summary>
        /// <param name="obj">Pair to compare</param>
        /// <returns>True if paris are equal, and values are equal</returns>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var nameValuePair = obj as NameValuePair;
            return nameValuePair != null &&
                nameValuePair.Name == Name &&
                Equals(nameValuePair.Value, Value);
        }

        /// <summary>
        /// Calculate the hashcode by hashing name and value.
        /// </summary>
        /// <returns>
        /// Hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return Utilities.HashCodeHelper.CombineHashCodes(
                Name.GetHashCode(),
                Value.GetHashCode());
        }
    }
}
