using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;


namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// An AssignerControl for prepare
    /// and display that will forward
    /// events on to added displayers.
    /// </summary>
    internal class DisplayPositionAssignerControl : AssignerControl, IDisposable
    {
        #region Data Members
        /// <summary>
        /// use to request command
        /// to be prepared
        /// </summary>
        private readonly List<IDisplayer> m_displayers;

        /// <summary>
        /// Displayers that requires legend characters or value characters
        /// </summary>
        private readonly List<IDisplaysLegendOrValue> m_legendOrValueDisplayers;

        /// <summary>
        /// Generates display strings for value
        /// </summary>
        private readonly ValueDisplayStringGenerator m_displayStringGenerator;

        /// <summary>
        /// Last sent prepare event args
        /// </summary>
        private PrepareEventArgs m_lastPrepare;
        #endregion

        #region Construction & Destruction
        /// <summary>
        /// Creates a DisplayPositionAssignerControl
        /// with the arguments and displayers given.
        /// </summary>
        /// <param name="name">The name of the control.</param>
        /// <param name="regularity">The regularity of the control.</param>
        /// <param name="regular">The regular value (0 for a Maker, nonzero for a Taker).</param>
        /// <param name="index">The regular index.</param>
        /// <param name="displayers">Displayers to display to.</param>
        /// <param name="legendOrValueDisplayers">Displayers that require legend characters or value characters</param>
        public DisplayPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
                                              IEnumerable<IDisplayer> displayers = null, IEnumerable<IDisplaysLegendOrValue> legendOrValueDisplayers = null)
            : this(new ControlId(name, regularity, regular, index), displayers, legendOrValueDisplayers)
        {
        }

        /// <summary>
        /// Creates a DisplayPositionAssignerControl
        /// with the arguments and displayers given.
        /// </summary>
        /// <param name="controlId">The ControlId (name, regularity, regular, index).</param>
        /// <param name="displayers">Displayers to display to.</param>
        /// <param name="legendOrValueDisplayers">Displayers that require legend characters or value characters</param>
        public DisplayPositionAssignerControl(ControlId controlId, IEnumerable<IDisplayer> displayers, IEnumerable<IDisplaysLegendOrValue> legendOrValueDisplayers)
            : base(controlId)
        {
            // The inputs are copied into new lists, so later changes to the caller's sequences do
            // not change the targets. A null argument leaves that list null, and every loop checks
            // for it.
            m_displayers = displayers == null ? null : new List<IDisplayer>(displayers);
            m_legendOrValueDisplayers = legendOrValueDisplayers == null
                                            ? null
                                            : new List<IDisplaysLegendOrValue>(legendOrValueDisplayers);
            // The string generator exists only when legend or value displayers were given, and
            // those displayers are its only users here.
            if (m_legendOrValueDisplayers != null)
            {
                m_displayStringGenerator = new ValueDisplayStringGenerator(this, false);
            }
        }
        #endregion

        #region AssignerControl Overrides
        /// <summary>
        /// Displays with the added displayers.
        /// </summary>
        /// <param name="e">EventArgs sent by the Assigner.</param>
        public override void Prepare(PrepareEventArgs e)
        {
            // Stored before forwarding so Display can pass the latest prepare data to legend or
            // value displayers. It stays null until the first Prepare.
            m_lastPrepare = e;
            if (m_displayers != null && m_displayers.Count > 0)
            {
                foreach (var displayer in m_displayers)
                {
                    displayer.RequestPrepare(e);
                }
            }

            if (m_legendOrValueDisplayers != null && m_legendOrValueDisplayers.Count > 0)
            {
                foreach (var displayer in m_legendOrValueDisplayers)
                {
                    displayer.DisplayPrepareData(e);
                }
            }
        }

        /// <summary>
        /// Displays with the added displayers.
        /// </summary>
        /// <param name="e">EventArgs sent by the Assigner.</param>
        public override void Display(ValueEventArgs e)
        {
            if (m_displayers != null)
            {
                foreach (var displayer in m_displayers)
                {
                    // This control passes no touch state and an elapsed time of zero.
                    displayer.RequestDisplayValue(e, false, 0u);
                }
            }

            if (m_legendOrValueDisplayers != null)
            {
                foreach (var displayer in m_legendOrValueDisplayers)
                {
                    // The generator is shared by every displayer, and m_lastPrepare may be null if
                    // Display comes before any Prepare.
                    displayer.DisplayValue(m_displayStringGenerator, e, m_lastPrepare, false);
                }
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Called when the object is being disposed normally by calling the Dispose method.
        /// Dispose managed resources in this method.
        /// </summary>
        /// <param name="canDisposeManagedResources">If disposal of managed resources is allowed, true will be passed instead of false.</param>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            // The generator is disposed only on the managed path and may be null. This class
            // declares no finalizer.
            if (canDisposeManagedResources)
            {
                m_displayStringGenerator?.Dispose();
            }
        }

        /// <summary>
        /// Standard IDisposable implementation method.
        /// Call the Dispose(bool) protected method and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed here so a derived class that adds a finalizer does not
            // run cleanup twice.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
