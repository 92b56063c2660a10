/*
 * Keeps a rolling record of the most recent raw MIDI bytes for each port, for use by a console
 * diagnostics command. RecordIncomingMidiBytesCommand owns a static map from port number to
 * MidiByteRecorder. Its static AddBytes feeds incoming bytes to a port's recorder if one has been
 * started. Its Cmd property builds the ByteRecorder command, whose callback starts, stops or
 * prints a port's recording. Each recorder is a fixed-capacity queue that drops its oldest byte
 * when full, with adding and snapshotting sharing one lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
    public class MidiByteRecorder
    {
        #region Fields

        private readonly Queue<byte> m_bytes;
        private readonly int m_bufferSize;

        private readonly object m_lock = new object();

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// bufferSize sets both the queue's initial capacity and the count at which AddByte starts
        /// evicting; the command below always passes 100.
        /// </summary>
        public MidiByteRecorder(int bufferSize)
        {
            m_bufferSize = bufferSize;
            m_bytes = new Queue<byte>(m_bufferSize);
        }

        #endregion //Constructor

        #region Methods

        /// <summary>
        /// The lock is taken per byte rather than per array, so a GetBytes snapshot taken at the
        /// same time may contain only part of an array.
        /// </summary>
        internal void AddBytes(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                AddByte(b);
            }
        }

        /// <summary>
        /// Returns a copy of the buffered bytes, oldest first, so the caller can iterate it after
        /// the lock is released.
        /// </summary>
        internal byte[] GetBytes()
        {
            lock(m_lock)
            {
                return m_bytes.ToArray();
            }
        }

        private void AddByte(byte newByte)
        {
            lock (m_lock)
            {
                // Evicting before enqueueing keeps Count at or below m_bufferSize; with a size of
                // 100 and 100 bytes held, the 101st byte pushes out the first.
                if (m_bytes.Count == m_bufferSize)
                {
                    m_bytes.Dequeue();
                }

                m_bytes.Enqueue(newByte);
            }
        }

        #endregion //Methods

    }

    public sealed class RecordIncomingMidiBytesCommand
    {
        #region Static Fields

        /// <summary>
        /// A port maps to null after the EndRecordingAndClear switch, and GetRecorder and AddBytes
        /// treat that the same as a port that was never started; dropping the recorder discards its
        /// bytes.
        /// </summary>
        private static readonly Dictionary<int, MidiByteRecorder> s_byteRecordersByPortNumber = new Dictionary<int, MidiByteRecorder>();

        #endregion //Static Fields

        #region Constants

        private const string PortNumberArgument = "PortNumber";
        private const string StartRecordingArg = "StartRecording";
        private const string EndRecordingArg = "EndRecordingAndClear";
        private const string PrintArg = "Print";

        #endregion Constants

        #region Public Interface

        /// <summary>
        /// Builds a new Cmd and argument list on every get; the callback is bound to this instance,
        /// but all the state it touches is static.
        /// </summary>
        public Cmd Cmd
        {
            get
            {
                CmdArgsDelegate callback = Callback;

                Argument[] argList =
                {
                    new MandatoryArgument(
                        PortNumberArgument,
                        "The MIDI port number."),
                    new SwitchArgument('s',
                        StartRecordingArg,
                        "Start recording incoming bytes."),
                    new SwitchArgument('e',
                        EndRecordingArg,
                        "End recording and clear cached data"),
                    new SwitchArgument('p',
                        PrintArg,
                        "Print the recorded bytes."),
                };

                return new Cmd("ByteRecorder", "Print out the latest bytes received by the UDP port", callback, argList);
            }
        }

        /// <summary>
        /// Called with each incoming byte array. Bytes for a port with no active recorder are
        /// dropped silently, while a null array prints a message instead of being passed on.
        /// </summary>
        public static void AddBytes(int portNumber, byte[] bytes)
        {
            if (bytes == null)
            {
                Console.WriteLine("Invalid byte data.");
                return;
            }
            
            MidiByteRecorder recorder = GetRecorder(portNumber);
            recorder?.AddBytes(bytes);
        }

        #endregion //Public Interface

        #region Private Interface

        private void Callback(UserArgumentValues args)
        {
            // The port must parse as an integer and pass the UdpMidi range check before any switch
            // is acted on.
            if (false == args.GetInt32ValueForArgument(
                PortNumberArgument, 
                out int portNumber) ||
                !AssignerRegularityHelper.IsRegularValid(AssignerRegularity.UdpMidi, portNumber))
            {
                Console.WriteLine("Invalid port number.");
                return;
            }

            // Only the first present switch is honoured, in the order start, end, print; passing
            // -s and -p together starts a new recording and prints nothing.
            if (args.ArgumentIsPresent(StartRecordingArg))
            {
                Console.WriteLine("Started caching bytes from interface.");
                // Starting again replaces any existing recorder, so bytes already recorded for the
                // port are discarded.
                s_byteRecordersByPortNumber[portNumber] = new MidiByteRecorder(100);
            }
            else if (args.ArgumentIsPresent(EndRecordingArg))
            {
                Console.WriteLine("Stopped caching bytes from interface.");
                s_byteRecordersByPortNumber[portNumber] = null;
            }
            else if (args.ArgumentIsPresent(PrintArg))
            {
                MidiByteRecorder recorder = GetRecorder(portNumber);

                if (recorder == null)
                {
                    Console.WriteLine("No bytes have been recorded for port {0}", portNumber);
                    return;
                }

                Console.WriteLine("Printing cached bytes from interface:");
                
                byte[] bytes = recorder.GetBytes();
                foreach (byte b in bytes)
                {
                    // Each byte prints on its own line as two uppercase hex digits, so 240 prints
                    // as F0.
                    Console.WriteLine("{0}", b.ToString("X2", CultureInfo.InvariantCulture));
                }                
            }
            else
            {
                Console.WriteLine("Provide a switch argument.");
            }
        }

        private static MidiByteRecorder GetRecorder(int portNumber)
        {
            return s_byteRecordersByPortNumber.TryGetValue(portNumber, out MidiByteRecorder recorder) ?
                    recorder : null;
        }

        #endregion //Private Interface
    }
}
