using System;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Carries the outcome of one address lookup back to a callback, with the request id that lets
    /// the caller match it to its call.
    /// </summary>
    public class AddressResultArgs
    {
        public AddressResultArgs(string address, Guid requestId, Exception exception)
        {
            this.Address = address;
            this.Exception = exception;
            this.RequestId = requestId;
        }

        public string Address { get; private set; }

        public Guid RequestId { get; private set; }

        public Exception Exception { get; private set; }
    }
}
