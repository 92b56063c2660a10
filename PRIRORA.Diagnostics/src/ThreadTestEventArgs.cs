/*
 * Event data for ThreadTest: a message string for ThreadTestMessageEvent, and the priority and
 * millisecond latency for ThreadTestLatencyEvent.
 */
using System;
using System.Threading;

namespace PRIRORA.Diagnostics
{
    public class ThreadTestEventArgs : EventArgs
    {
        public string Message { get; }

        public ThreadTestEventArgs(string message)
        {
            Message = message;
        }
    }

    public class ThreadTestLatencyEventArgs : EventArgs
    {
        public ThreadPriority Priority { get; set; }
        public float Latency { get; set; }
    }
}
