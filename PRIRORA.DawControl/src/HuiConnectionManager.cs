namespace PRIRORA.DawControl
{
    /// <summary>
    /// HUI keeps its connection with a ping: the DAW sends note 0 velocity 0 about once a second
    /// and the surface answers each one with note 0 velocity 127.
    /// </summary>
    public class HuiConnectionManager : DawControlProtocolConnectionManager
    {
        public HuiConnectionManager(HuiInterface owner) : base(owner)
        {
        }

        public void PingReceived()
        {
            if (ShouldProcessHandshakeMessages)
            {
                SendToDaw(DawControlMessage.ActiveSensing);
            }
        }
    }
}
