using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.DeviceManagement.IO
{
    /// <summary>
    /// This class is used to manage the input from the footswitches and messages from the
    /// control board.
    /// </summary>
    public class TileInput : IReportsTileInput
	{
		/// <summary>
		/// Gets the public static inactivity counter
		/// </summary>
		public static InputInactivityCounter InputInactivityCounter { get; } = new InputInactivityCounter();
		/// <summary>
		/// Constructor.
		/// </summary>
		public TileInput()
        {            
        }
        /// <summary>
        /// Sets the tile input handler to which this tile input should pass on information
        /// </summary>
        /// <param name="handler"></param>
        public void SetTileInputHandler(IHandlesTileInput handler)
        {
            // Only one handler is kept; setting another replaces it.
            m_tileInputHandler = handler;
        }
        /// <summary>
        /// Handle an event sent by a tile output, typically for switch physical inputs.
        /// </summary>
        /// <param name="i">The value of the event being sent. For a switch input
        /// this could be GoingActive or GoingInactive.</param>
        public void HandleEvent(int i)
        {
            // The inactivity count is reset on every event, even when no handler is set.
            m_tileInputHandler?.HandleEvent(i);
            InputInactivityCounter?.ResetInactivityCount();
        }
        private IHandlesTileInput m_tileInputHandler;
    }

    /// <summary>
    /// Every output instance gets a process-wide unique id, so message keys differ between outputs
    /// with the same number.
    /// </summary>
    public abstract class TileOutput
    {
        private static int s_outputCounter;

        protected readonly int m_outputId;
        protected readonly PriroraDevice m_tile;
        protected readonly int m_num;
        protected readonly object m_lockObject;

        public abstract void Resend();

        public int Num => m_num;
        protected TileOutput(PriroraDevice tile, int num)
        {
            // Interlocked keeps ids unique when outputs are created on several threads.
            m_outputId = System.Threading.Interlocked.Increment(ref s_outputCounter);

            m_tile = tile;
            m_num = num;
            m_lockObject = new object();
        }

        /// <summary>
        /// Gets a unique key for each LED controller
        /// </summary>
        /// <param name="messageCode">The message code in the </param>
        /// <returns></returns>
        public string GetMessageKey(byte messageCode)
        {
            // For example, message code 5 on output id 12 gives "5_12".
            return $"{messageCode}_{m_outputId}";
        }
    }
}
