/*
 * Thrown by RegistrySource when persistent random bytes have the wrong length.
 */
using System;

namespace Common.Licensing.Sources.Registry
{
    internal class RegistryException : Exception
    {
        public RegistryException(string message) : base(message) { }
    }
}
