namespace PRIRORA.DawControl
{
    /// <summary>
    /// The consumer (aka owner) of this interface receives DawControlMessages from the IDawControlInterface,
    /// carries out actions on them and sends responses via the IDawControlInterface. This interface is implemented
    /// by internal DawControl classes, and the various subclasses (e.g. CallbackDawActionHandler) are used
    /// to manage the consumer's destinations for the response messages. The Drivers create these as required.
    /// </summary>
    public interface IDawActionHandler
    {
        /// <summary>
        /// The default port behaviour is used for a message whose registration gave no behaviour of
        /// its own.
        /// </summary>
        void ExecuteAction(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour);

        /// <summary>
        /// Passing null for the behaviour falls back to the default given at execution time.
        /// </summary>
        void RegisterCallback(DawControlMessage msg, int portChan, ValueCallback valueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour);

        /// <summary>
        /// This form also passes the port and channel to the callback, so one callback can serve
        /// many ports.
        /// </summary>
        void RegisterCallback(DawControlMessage msg, int portChan, PortChanValueCallback portChanValueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour);
    }
}
