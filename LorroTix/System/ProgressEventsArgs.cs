/*
 * Event arguments carrying one progress value of any type, set once at construction.
 */
using System;

namespace System
{
    public class ProgressEventsArgs<T> : EventArgs
    {
        public ProgressEventsArgs(T progress)
        {
            Progress = progress;
        }

        public T Progress { get; private set; }
    }
}
