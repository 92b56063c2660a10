/*
 * Writes an integer value to a MonoLedWord as a 16-bit word each time Display is called; Prepare
 * does nothing.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#pragma warning disable 1591    // Not going to do doc comments on these classes

namespace PRIRORA.DeviceManagement.AssignerControls 
{
    public class MonoLedWordAssignerControl : AssignerControl
    {
        private readonly MonoLedWord m_monoLedWord;

        public MonoLedWordAssignerControl(string name, AssignerRegularity regularity, int regular, int index, MonoLedWord monoLedWord) :
            base(name, regularity, regular, index)
        {
            m_monoLedWord = monoLedWord;
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
           
            // A direct cast throws if e is some other ValueEventArgs type. The null check only
            // catches a null e.
            var evt = (IntValueEventArgs) e;
            if (evt == null) return;

            // In an unchecked context the cast keeps the low 16 bits; 65537 becomes 1.
            m_monoLedWord.Word = (ushort) evt.IntValue;
        }

    }
}
