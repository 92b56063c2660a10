using System.Collections.Generic;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// A tile being opened: its connection, its type id and its init flags, until a device takes
    /// the connection. While its connection is open and no device has taken it, the device (by
    /// identifier) counts as pending.
    /// </summary>
    public class PendingTileData
    {
        private static readonly Dictionary<string, PendingTileData> s_pending = new Dictionary<string, PendingTileData>();

        private PriroraDeviceProtocol m_connection;

        public PriroraDeviceProtocol Connection
        {
            get => m_connection;
            set
            {
                m_connection = value;
                if (value != null)
                {
                    lock (s_pending)
                    {
                        s_pending[DevIdentifier] = this;
                    }
                }
            }
        }

        public int Id { get; set; }

        public TileInitFlags InitFlags { get; private set; }

        public string DevIdentifier => Connection?.DeviceCommunication.Identifier;

        public void SetInitFlags(TileInitFlags initFlags)
        {
            InitFlags = initFlags;
        }

        public static bool IsPending(string devIdentifier)
        {
            lock (s_pending)
            {
                return s_pending.TryGetValue(devIdentifier, out var pending) && pending.Connection.ConnectionOpen;
            }
        }

        /// <summary>
        /// A device has taken the connection to the device with this identifier.
        /// </summary>
        public static void Release(string devIdentifier)
        {
            lock (s_pending)
            {
                s_pending.Remove(devIdentifier);
            }
        }
    }
}
