/*
 * Contract for an automated entity: records value events, switches between replay and write, and
 * reports write, snap and touch modes.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public interface IAutomatedEntity
    {
        void AddEvent(ValueEventArgs value, bool alwaysEnterWrite = false);

        void EnterReplay();

        void EnterWrite();

        bool InWrite();

        bool SnapModeCurrentlyActive();

        bool WriteOnTouchCurrentlyActive();
    }
}
