/*
 * Base for snapshot storage of real-valued functions, routing every recalled or edited value
 * through the subclass's ScaleValue. RelativeUpdate folds the change between the current memento
 * (or init value) and the function's present value into the edit memento. If no edit memento
 * exists, it creates one and adds it to the snapshot. AddToCrossfadeCollection stores clamped
 * glide endpoints in m_glideData and registers this object for a percentage fade. FirePercentage
 * then plays interpolated values until the percentage reaches 1.0, when it plays the unclamped
 * target and drops the glide data. AddToCrossfadeCollection must therefore run before
 * FirePercentage has anything to play.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class ScalableRealSnapshotStorageGenericStorage : SnapshotStorageGenericStorage, IScalesRealFunctionValues
    {
        /// <summary>
        /// The initial and final values are clamped to the function's scaled range. GlideEndValue
        /// is the unclamped target played when the glide completes.
        /// </summary>
        protected class GlideData
        {
            public double GlideInitialScaledValue { get; set; }
            public double GlideFinalScaledValue { get; set; }
            public double GlideEndValue { get; set; }
        }

        private GlideData m_glideData;

        public abstract double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null);

        protected ScalableRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection,
            bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {
        }

        /// <summary>
        /// Example with the offset subclass: init 0, current memento 5, present value 8, edit
        /// memento 3 gives ScaleValue(5, 8, 1, 3) = 6. With no edit memento, ScaleValue(5, 8, 1, 0)
        /// = 3 becomes a new memento.
        /// </summary>
        protected override void RelativeUpdate(ISnapshot snapShot)
        {
            // The relative modification could be from a static change or from a dynamic change, we must
            // target the right one. 
            ValueEventArgs currentVal = GetUngroupedValueToUse();
            double originalStartValue = (GenericFunction.InitValue as RealValueEventArgs).RealValue;
            // With no current memento, the change is measured from the init value.
            double originalMementoValue = (m_currentMemento == null ? originalStartValue : (m_currentMemento.Value as RealValueEventArgs).RealValue);
            double originalEndValue = (currentVal as RealValueEventArgs).RealValue;

            if (m_editMemento != null)
            {
            
                double newValue = ScaleValue(originalMementoValue, originalEndValue, 1, (m_editMemento.Value as RealValueEventArgs).RealValue);

                m_editMemento.Value = RealValueEventArgs.GetRealValueEventArgs(newValue);

                if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
                {
                    DebugMe($"ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Current is [{currentVal}] Snap is [{originalMementoValue}] Modify is [{m_editMemento.Value}]");
                }
            }
            else
            {
                double newValue = ScaleValue(originalMementoValue, originalEndValue, 1, originalStartValue);
                SnapshotGenericStorageMemento newMemento = new SnapshotGenericStorageMemento(this, RealValueEventArgs.GetRealValueEventArgs(newValue));
                // Keeping the new memento as m_editMemento makes later relative updates adjust it
                // instead of adding another.
                snapShot.Add(m_editMemento = newMemento);

                if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
                {
                    DebugMe($"ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Adding: Current is [{currentVal}] Snap is [{originalMementoValue}] Modify is [{m_editMemento.Value}]");
                }
            }
        }

        /// <summary>
        /// Does nothing unless something is pending and AddToCrossfadeCollection has stored glide
        /// data.
        /// </summary>
        public override void FirePercentage(double percentage)
        {
            var clampedPct = percentage;

            if (m_somethingToFire)
            {
                var data = m_glideData;
                if (data != null)
                {
                    // did we go past the end point
                    if (clampedPct >= 1.0)
                    {
                        // At or past 1.0, the exact target is played, not an interpolated or
                        // clamped value.
                        PlayoutValue(RealValueEventArgs.GetRealValueEventArgs(data.GlideEndValue), FunctionNewValueOrigin.SnapshotRecall);
                        // Clearing the glide data stops further playout until the next
                        // AddToCrossfadeCollection.
                        m_glideData = null;
                    }
                    else
                    {
                        // relative glide, compare the starting to ending and do a fraction of that
                        var interpVal = ScaleValue(data.GlideInitialScaledValue, data.GlideFinalScaledValue, clampedPct);
                        // Example with the offset subclass: initial 2, final 6, percentage 0.25
                        // gives 2 + 4 × 0.25 = 3.
                        PlayoutValue(new RealValueEventArgs(interpVal), FunctionNewValueOrigin.SnapshotRecall);
                    }
                }
            }
        }

        protected override void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            RealGenericFunction rf = GenericFunction as RealGenericFunction;

            // Compute the actual start and stop values for the glide and add it as a crossfader
            double currentVal = ((RealValueEventArgs)GetUngroupedValueToUse()).RealValue;
            // The glide target is the current memento's value, or the init value when there is no
            // memento.
            double glideEndVal = m_currentMemento != null ? ((RealValueEventArgs)m_currentMemento.Value).RealValue : ((RealValueEventArgs)GenericFunction.InitValue).RealValue;

            GetGlideInitialAndFinalValues(currentVal, glideEndVal, out double glideInitialValue, out double glideFinalValue);

            m_glideData = new GlideData
            {
                GlideInitialScaledValue = glideInitialValue,
                GlideFinalScaledValue = glideFinalValue,
                GlideEndValue = glideEndVal
            };

            if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
            {
                DebugMe($"ScalableRealSnapshotStorageGenericStorage: CurValue {((RealValueEventArgs)GetUngroupedValueToUse()).RealValue} MinScaled {rf.MinScaledValue} MaxScaled {rf.MaxScaledValue} GlideStart {currentVal} GlideEnd {glideEndVal} GlideInitial {glideInitialValue} GlideFinal {glideFinalValue}");
            }

            // Without filter args, the fade is registered under the function's own regularity and
            // regular.
            if (filterArgs == null)
            {
                crossfadeCollection.Add(GenericFunction.GenericAssignerFunction.Regularity, GenericFunction.GenericAssignerFunction.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
            }
            else
            {
                crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
            }
        }

        /// <summary>
        /// Clamps each value separately to MinScaledValue..MaxScaledValue. Example: with range
        /// 0..10, start -3 and end 12 become 0 and 10.
        /// </summary>
        public void GetGlideInitialAndFinalValues(double startValue, double endValue, out double glideInitialValue, out double glideFinalValue)
        {
            RealGenericFunction rf = GenericFunction as RealGenericFunction;

            glideInitialValue = startValue;
            glideFinalValue = endValue;

            // clamp the start and end for the glide
            if (glideInitialValue < rf.MinScaledValue)
            {
                glideInitialValue = rf.MinScaledValue;
            }
            else if (glideInitialValue > rf.MaxScaledValue)
            {
                glideInitialValue = rf.MaxScaledValue;
            }

            if (glideFinalValue < rf.MinScaledValue)
            {
                glideFinalValue = rf.MinScaledValue;
            }
            else if (glideFinalValue > rf.MaxScaledValue)
            {
                glideFinalValue = rf.MaxScaledValue;
            }
        }
    }
}
