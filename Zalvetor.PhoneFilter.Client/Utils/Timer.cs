/*
 * Captures the time at construction and computes the time elapsed when disposed, so a using block
 * marks the measured span.
 */
using System;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class Timer : IDisposable
    {
        private readonly string _label;
        private readonly DateTime _start = DateTime.Now;

        public Timer(string label)
        {
            _label = label;
        }

        public void Dispose()
        {
            var elapsed = DateTime.Now - _start;
        }
    }
}
