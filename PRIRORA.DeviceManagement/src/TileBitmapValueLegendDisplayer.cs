/*
 * Forwards prepare and value requests to one or more legend/value displays by queueing them on the
 * shared TileBitmapValueLegendUpdater. It keeps a copy of the latest prepare data so that each
 * value update is paired with it. Value updates are dropped until a prepare request has arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TileBitmapValueLegendDisplayer : IDisplayer, IDisposable
    {
        private readonly IReadOnlyList<IDisplaysLegendOrValue> m_legendOrValueDisplayers;
        /// <summary>
        /// Null until the first RequestPrepare; it is replaced with a clone only when the incoming
        /// arguments differ from it.
        /// </summary>
        private PrepareEventArgs m_lastPrepareValue;
        private readonly ValueDisplayStringGenerator m_valueDisplayStringGenerator;

        public TileBitmapValueLegendDisplayer(IDisplaysLegendOrValue legendOrValueDisplayer, AssignerControl originatingAssignerControl) :
            this(new [] { legendOrValueDisplayer }, originatingAssignerControl)
        {
        }

        public TileBitmapValueLegendDisplayer(IEnumerable<IDisplaysLegendOrValue> legendOrValueDisplayers, AssignerControl originatingAssignerControl)
        {
            m_legendOrValueDisplayers = legendOrValueDisplayers.ToList();
            m_valueDisplayStringGenerator = new ValueDisplayStringGenerator(originatingAssignerControl);
        }

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            // The stored value is a Clone of e, while the updater receives e itself.
            if (!e.Equals(m_lastPrepareValue))
                m_lastPrepareValue = (PrepareEventArgs)e.Clone();

            foreach (var legendOrValueDisplayer in m_legendOrValueDisplayers)
                Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayPrepareData(legendOrValueDisplayer, e);
        }

        private const int MsSinceInputForRecentMove = 250; // ms

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            var prepareData = m_lastPrepareValue;
            
            if (prepareData != null && e != null)
            {
                // An explicit touch state wins. Otherwise input less than 250 ms ago counts as
                // recent: 100 ms gives true, 300 ms gives false, and no timing at all gives false.
                var recentlyMoved = controlTouched ?? (msSinceControlInput.HasValue && msSinceControlInput.Value < MsSinceInputForRecentMove);
                
                foreach (var legendOrValueDisplayer in m_legendOrValueDisplayers)
                    Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayValue(legendOrValueDisplayer, m_valueDisplayStringGenerator, e, prepareData, recentlyMoved);
            }
        }

        /// <summary>
        /// Disposes the string generator that is shared with every value request this displayer has
        /// queued.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
                m_valueDisplayStringGenerator.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
