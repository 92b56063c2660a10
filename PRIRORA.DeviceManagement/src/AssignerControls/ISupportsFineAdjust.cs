/*
 * Contract for controls that can be switched into or out of fine-adjust mode.
 */
namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface ISupportsFineAdjust
    {
        void SetFineMode(bool fineMode);
    }
}
