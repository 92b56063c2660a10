using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Somewhere user messages can be shown.
    /// </summary>
    public interface IUserMessageDisplay
    {
        void DisplayUserMessage(MsgEventArgs m);
    }
}
