/*
 * An exception type that only passes its message to the base Exception.
 */
using System;

namespace Common.Licensing
{
    internal class LicenseNotAllowedToUpdateException : Exception
    {
        public LicenseNotAllowedToUpdateException(string message) : base(message)
        {
        }
    }
}
