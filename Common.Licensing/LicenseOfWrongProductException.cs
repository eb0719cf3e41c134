/*
 * An exception type that only forwards its message to the base Exception.
 */
using System;

namespace Common.Licensing
{
    internal class LicenseOfWrongProductException : Exception
    {
        public LicenseOfWrongProductException(string message) : base(message)
        {
        }
    }
}
