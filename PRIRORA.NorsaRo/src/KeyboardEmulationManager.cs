/*
 * Queues HID key commands from any thread and sends them one at a time, paced, from a dedicated
 * background thread to an IManagesKeyboardEmulation. SendHidKeyboardCombination enqueues under a
 * lock and signals an AutoResetEvent. The sender thread wakes, drains the queue and sleeps before
 * each send. A null command becomes a release of all keys. One instance is expected, and it is
 * reachable through the static property once its constructor has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NorsaRo
{
    public class KeyboardEmulationManager
    {
        public static KeyboardEmulationManager TheKeyboardEmulationManager
        {
            get
            {
                // Callers such as KeyboardSoftKeyAssignerFunction go through this property, so the
                // manager must be constructed before any key command is sent.
                PriroraAssert.Assert(s_instance != null,
                    "KeyboardEmulationManager.TheKeyboardEmulationManager called before an instance has been created");
                return s_instance;
            }
        }

        public KeyboardEmulationManager(IManagesKeyboardEmulation deviceManager)
        {
            PriroraAssert.Assert(s_instance == null,
                "KeyboardEmulationManager: only a single instance may be created");
            m_deviceManager = deviceManager;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating KeyboardEmulationManager");
            // A background thread does not keep the process alive at exit, so the sender needs no
            // explicit stop.
            Thread t = new Thread(KeyCommandSendThread)
            {
                IsBackground = true,
                Name = "KeyboardEmulationManager Key Sender"
            };
            t.Start();
            ThreadManager.Add(t);

            s_instance = this;
        }

        internal void SendHidKeyboardCombination(HidKeyCommand hidKeyCommand, int? tileId)
        {
            lock (m_queueLock)
            {
                m_keyCommandQueue.Enqueue(new KeyCommandQueueElement()
                {
                    HidKeyCommand = hidKeyCommand,
                    TileId = tileId
                });
            }
            // Set is called after the item is enqueued. If the thread is still draining, the event
            // stays signalled, and the next WaitOne returns at once for a pass that finds the
            // queue empty or picks up new items, so no command is missed.
            m_keysToSendFlag.Set();
        }

        private void KeyCommandSendThread()
        {
            ThreadManager.Add((string)null);
            // The shutdown flag is read only after a wake-up and a full drain of the queue.
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                m_keysToSendFlag.WaitOne();
                bool queueEmpty = false;
                while (!queueEmpty)
                {
                    KeyCommandQueueElement nextKeyCommand;
                    lock (m_queueLock)
                    {
                        if (m_keyCommandQueue.Count == 0)
                        {
                            queueEmpty = true;
                            // With queueEmpty true, continue jumps to the inner loop test and
                            // leaves it, releasing the lock on the way out.
                            continue;
                        }

                        nextKeyCommand = m_keyCommandQueue.Dequeue();
                    }

                    HidKeyCommand hidKeyCommand = nextKeyCommand.HidKeyCommand;
                    int? tileId = nextKeyCommand.TileId;

                    // Example: MsDelayBefore 50 gives a 50 ms sleep, while 0 or a null command
                    // gives the 10 ms default. The sleep runs outside the lock, so enqueuers are
                    // not blocked meanwhile.
                    Thread.Sleep(Math.Max(hidKeyCommand?.MsDelayBefore ?? 0, DefaultKeyCommandPauseMs));
                    SendHidKeyCommandToDevice(hidKeyCommand, tileId);
                }
            }
        }

        private void SendHidKeyCommandToDevice(HidKeyCommand hidKeyCommand, int? tileId = null)
        {
            // A null command means release, sent as the shared all-None state.
            if (hidKeyCommand == null)
            {
                m_deviceManager.SendKeyStateToDevice(PriroraDeviceKeyboardState.ReleaseCombo, tileId);
                return;
            }
            
            PriroraDeviceKeyboardState keyState = new PriroraDeviceKeyboardState(hidKeyCommand);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Converted {hidKeyCommand} to {keyState}");

            m_deviceManager.SendKeyStateToDevice(keyState, tileId);
        }

        
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KeyboardEmulationManager",
            SourceLevels.Warning);

        private const int DefaultKeyCommandPauseMs = 10;
        
        private static KeyboardEmulationManager s_instance = null;
        private readonly IManagesKeyboardEmulation m_deviceManager;

        /// <summary>
        /// Pairs a command with the tile it targets; a null TileId is passed through to the device
        /// manager unchanged.
        /// </summary>
        private struct KeyCommandQueueElement
        {
            public HidKeyCommand HidKeyCommand;
            public int? TileId;            
        }
        
        private readonly Queue<KeyCommandQueueElement> m_keyCommandQueue = new Queue<KeyCommandQueueElement>();
        private readonly object m_queueLock = new object();
        
        /// <summary>
        /// Auto-resets after releasing the waiting thread, so each Set wakes at most one drain
        /// pass.
        /// </summary>
        private AutoResetEvent m_keysToSendFlag = new AutoResetEvent(false);
    }
}
