/*
 * Looks up the ports that share a DAW with a given port, and a port's callback action handler.
 */
namespace PRIRORA.DawControl
{
    using System.Collections.Generic;

    public interface IManagesDawPorts
    {
        IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);
        CallbackDawActionHandler GetCallbackDawActionHandler(int portNum);
    }
}
