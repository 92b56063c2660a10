using PRIRORA.TalbeVik.Laws;
using PRIRORA.NetworkTypes;
namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A meter law that Converts values between Control and Function Domains. Control domain is linear
    /// while function domain is on a dB scale. 
    /// </summary>
    public class MeterScaleLaw : ILaw
    {
        private readonly MeterDisplayType m_meterDisplayType;
        private readonly double m_minControlPos;
        private readonly double m_maxControlPos;

        /// <summary>Initializes a new instance of the <see cref="MeterScaleLaw" /> class.</summary>
        public MeterScaleLaw(MeterDisplayType meterDisplayType, double minControlPos, double maxControlPos) {
            m_meterDisplayType = meterDisplayType;
            m_minControlPos = minControlPos;
            m_maxControlPos = maxControlPos;
        }

        public double ControlToFunction(double controlPosition)
        {
            // The inverse of FunctionToControl: the position's fraction of the span from the
            // minimum.
            return MeterTableScale.GetDb(
                ((controlPosition - m_minControlPos) / (m_maxControlPos - m_minControlPos)), m_meterDisplayType);
        }

        public double FunctionToControl(double functionValue)
        {
            // find meter fill for the dB value.
            double meterFill = MeterTableScale.GetMeterFill(functionValue, m_meterDisplayType);
            // Maps a fill of 0 to 1 onto the control range; for example, a fill of 0.5 on a 0 to
            // 200 range gives position 100.
            return m_minControlPos + (meterFill * (m_maxControlPos - m_minControlPos));
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs) {
            if (prepareEventArgs is RealPrepareEventArgs args)
            {
                // The law applies only when the travel range exactly equals this display type's
                // scale range. The comparison is exact, with no tolerance.
                return args.TravelMin.Equals(MeterTableScale.MinScaleVal(m_meterDisplayType)) &&
                       args.TravelMax.Equals(MeterTableScale.MaxScaleVal(m_meterDisplayType));
            }
            return false;
        }
    }
}
