using System;
using PRIRORA.DeviceManagement;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Displayer class which requires legend or value character to display.
    /// </summary>
    public class CyrefenControlLegendOrValueDisplayer : IDisplaysLegendOrValue
    {
        #region Data members
        /// <summary>
        /// indicating the control is valid
        /// Used for throttling purpose
        /// </summary>
        private bool m_outputValid;
        #endregion

        #region IDisplayer

        /// <summary>
        /// Event to link this road line component
        /// to required methods
        /// </summary>
        public event EventHandler<DisplayInfoEventArgs> DisplayIfValidChanged;

        /// <summary>
        /// Displaying the prepare data of the control
        /// </summary>
        /// <param name="args">Prepare event argument containing the data</param>
        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args)
        {
            // Only the latest prepare sets validity; it starts false, so no values are forwarded
            // before the first valid prepare.
            m_outputValid = args.OutputValid == OutputValidity.Valid;

            if (!m_outputValid)
            {
                // A null argument marks the output as invalid, so subscribers must expect null
                // event args.
                DisplayIfValidChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Displaying the control with single legend or value
        /// </summary>
        /// <param name="valueDisplayStringGenerator">Generator for the legend or value strings</param>
        /// <param name="args">Value event argument containing the data</param>
        /// <param name="lastPrepareArgs">Last prepare event argument containing the data. Null if Prepare
        /// is not called before</param>
        /// <param name="recentlyMoved">Control value changed recently</param>
        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            // Values are dropped while the output is invalid, so subscribers get no value events
            // then.
            if (m_outputValid)
            {
                DisplayIfValidChanged?.Invoke(this, new DisplayInfoEventArgs(valueDisplayStringGenerator, args, lastPrepareArgs, recentlyMoved));
            }
        }

        /// <summary>
        /// Required eventargs for DisplayIfValidChanged event.
        /// Containing the Display string generator and the
        /// data to display with.
        /// </summary>

        public class DisplayInfoEventArgs : EventArgs
        {
            /// <summary>
            /// Getter for the ValueDisplayStringGenerator that will provide the strings
            /// to display with.
            /// </summary>
            public ValueDisplayStringGenerator ValueDisplayStringGenerator { get; }

            /// <summary>
            /// Getter for the ValueEventArgs containing the 
            /// values of the control.
            /// </summary>
            public ValueEventArgs ValueEventArgs { get; }

            /// <summary>
            /// Getter for PrepareEventArgs containing 
            /// information about the valitidy of the control
            /// and the format of display.
            /// </summary>
            public PrepareEventArgs PrepareEventArgs { get; }

            /// <summary>
            /// to inform whether this control has recentlt been moved
            /// </summary>
            public bool RecentlyMoved { get; }

            /// <summary>
            /// Constructor for DisplayInfoEventArgs.
            /// The control specific displayer will be provided
            /// with a ValueDisplayStringGenerator with which
            /// the displayer will construct the string to display in 
            /// it's OnDisplayValue method.
            /// 
            /// Uses the prepared last PrepareEventArgs to be provided to
            /// the displayer's OnDisplayValue method.
            /// </summary>
            /// <param name="valueDisplayStringGenerator">Generator for the legend or value strings</param>
            /// <param name="valueEventArgs">Value event argument containing the data</param>
            /// <param name="prepareEventArgs">Last prepare event argument containing the data. Null if Prepare
            /// is not called before</param>
            /// <param name="recentlyMoved">Control value changed recently</param>
            public DisplayInfoEventArgs(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs,
                                        bool recentlyMoved)
            {
                // Only the reference to the generator is stored, and the generator is disposed
                // along with the control that created it.
                ValueDisplayStringGenerator = valueDisplayStringGenerator;
                ValueEventArgs = valueEventArgs;
                // This may be null when no prepare happened before the value event.
                PrepareEventArgs = prepareEventArgs;
                RecentlyMoved = recentlyMoved;
            }
        }
        #endregion
    }
}
