/*
 * Holds a single on/off state that switch input flips or forces, and mirrors it to the displays as
 * an LED on or off value. The constructor sets the starting state and sends it out at once, and
 * Input then changes the state and sends it again.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// A simple toggle switch function that inverts its state when triggered
    /// </summary>
    public class ToggleSwitchFunction : AssignerFunction
    {
        /// <summary>
        /// True is shown as LedValueEventArgs.On and false as LedValueEventArgs.Off.
        /// </summary>
        private bool m_currentState;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ToggleSwitchFunction(string name, 
                                   AssignerRegularity regularity, 
                                   int regular, 
                                   int index, 
                                   string[] legends = null, 
                                   bool initialState = false) 
            : base(name, regularity, regular, index, DisplayAs.State)
        {
            if (legends != null)
                AddLegends(legends);
                
            m_currentState = initialState;
            // Sending here makes the displays match the initial state before any input arrives.
            UpdateDisplays();
        }
        
        private void UpdateDisplays()
        {
            SendToDisplays(m_currentState ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
        
        protected internal override void Input(ValueEventArgs e)
        {
            // Value events that are not switch events are ignored.
            if (e is SwitchValueEventArgs switchArgs)
            {
                // This becomes true for any of the three handled events, even when On or Off
                // leaves the state unchanged, so a repeated On still resends On.
                bool changed = false;
                
                // With Switch, two presses starting from false give true and then false again.
                if (switchArgs.SwitchValue == SwitchEventType.Switch)
                {
                    // Toggle the state
                    m_currentState = !m_currentState;
                    changed = true;
                }
                else if (switchArgs.SwitchValue == SwitchEventType.On)
                {
                    // Force state on
                    m_currentState = true;
                    changed = true;
                }
                else if (switchArgs.SwitchValue == SwitchEventType.Off)
                {
                    // Force state off
                    m_currentState = false;
                    changed = true;
                }
                
                // Update displays if state changed
                if (changed)
                    UpdateDisplays();
            }
        }
    }
}
