/*
 * An exception type that only passes its description to the base Exception.
 */
using System;

namespace Common.Licensing
{
    internal class LicenseDateTimeFailureException : Exception
    {
        public LicenseDateTimeFailureException(string description) : base(description)
        {
        }
    }
}
