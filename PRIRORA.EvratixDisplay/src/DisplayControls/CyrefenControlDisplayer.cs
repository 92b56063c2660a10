using System;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Displayer class which models the requirements
    /// of a Evratix Display.
    /// </summary>
    public class CyrefenControlDisplayer : IDisplayer
    {
        #region Data Members
        /// <summary>
        /// indicating the control is valid
        /// Used for throttling purpose
        /// </summary>
        private bool m_outputValid;
        #endregion

        #region IDisplayer
        /// <summary>
        /// Event to link this road line component
        /// to required methods.
        /// </summary>
        public event EventHandler<PrepareEventArgs> PrepareChanged;

        /// <summary>
        /// Event to link this road line component
        /// to required methods.
        /// </summary>
        public event EventHandler<ValueEventArgs> DisplayChanged;

        /// <summary>
        /// Event to link this road line component
        /// to required methods
        /// </summary>
        public event EventHandler<ValueEventArgs> DisplayIfValidChanged;

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            // Subscribers get the prepare event before validity is updated, whatever the validity.
            PrepareChanged?.Invoke(this, e);
            // Validity is taken from the latest prepare only and decides whether later values go
            // to DisplayIfValidChanged.
            m_outputValid = e.OutputValid == OutputValidity.Valid;
            if (!m_outputValid)
            {
                // A null argument tells DisplayIfValidChanged subscribers the output is invalid,
                // so they must handle a null e.
                DisplayIfValidChanged?.Invoke(this, null);
            }
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            // DisplayChanged always fires, even while the output is invalid.
            DisplayChanged?.Invoke(this, e);
            if (m_outputValid)
            {
                DisplayIfValidChanged?.Invoke(this, e);
            }
        }
        #endregion
    }
}
