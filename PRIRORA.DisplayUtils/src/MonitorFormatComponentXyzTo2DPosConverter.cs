/*
 * Projects a format component's x, y, z position onto a 2D square. x from -1..1 and y, z from 0..1
 * are first normalised to 0..1. The higher z is, the more x and y are scaled by the collapse
 * factors and shifted by the offsets, so raised components are drawn as a smaller inner square.
 */
namespace PRIRORA.DisplayUtils
{
    public class MonitorFormatComponentXyzTo2DPosConverter
    {
        /// <summary>
        /// A null offset defaults to half the space the factor leaves free, which centres the
        /// collapsed square: factor 0.6 gives offset 0.2, so at z=1 x spans 0.2 to 0.8.
        /// </summary>
        public MonitorFormatComponentXyzTo2DPosConverter(double zCollapseXFactor, double zCollapseYFactor,
            double? zCollapseXOffset = null, double? zCollapseYOffset = null)
        {
            m_zCollapseXFactor = zCollapseXFactor;
            m_zCollapseYFactor = zCollapseYFactor;

            m_zCollapseXOffset = zCollapseXOffset ??  (1 - zCollapseXFactor) * 0.5;
            m_zCollapseYOffset = zCollapseYOffset ?? (1 - zCollapseYFactor) * 0.5;
        }




        public double[] Get2DPosition(double x, double y, double z)
        {

            double xPos = (x - XMin) / XRange;
            double yPos = (y - YMin) / YRange;
            double zPos = (z - ZMin) / ZRange;

            // When Z is exactly at its minimum, the point is returned uncollapsed. Any other Z
            // moves both the factor and the offset from their uncollapsed values in proportion to zPos.
            if (zPos.Equals(0)) return new[]{xPos, yPos};

            // At z=0.5 with factor 0.6 and offset 0.2, the scale is 0.8 and the shift is 0.1, so
            // x=1 maps to 0.9, halfway between uncollapsed 1 and fully collapsed 0.8.
            double zXFactorAdjust = 1 - zPos * (1 - m_zCollapseXFactor);
            double zXOffset = zPos * m_zCollapseXOffset;
            double zYFactorAdjust = 1 - zPos * (1 - m_zCollapseYFactor);
            double zYOffset = zPos * m_zCollapseYOffset;

            return new[] {zXOffset + xPos * zXFactorAdjust, zYOffset + yPos * zYFactorAdjust};
        }
        
        const double XMin = -1;
        const double XMax = 1;
        const double XRange = 2;

        const double YMin = 0;
        const double YMax = 1;
        const double YRange = 1;

        const double ZMin = 0;
        const double ZMax = 1;
        const double ZRange = 1;

        readonly double m_zCollapseXFactor;
        readonly double m_zCollapseYFactor;
        readonly double m_zCollapseXOffset;
        readonly double m_zCollapseYOffset;

        public static readonly double[] Default2DPosition = {0.5, 0.5}; 
    }
}
