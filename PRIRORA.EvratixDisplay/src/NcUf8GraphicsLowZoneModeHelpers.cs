using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.EvratixDisplay
{
    public static class NcUf8GraphicsLowZoneModeHelpers
    {
        /// <summary>
        /// The tile's low zone mode: a bar takes its shape from the bar display mode, the other
        /// modes are sent as they are.
        /// </summary>
        public static NcUf8GraphicsLowZoneMode ToNcUf8GraphicsLowZoneMode(this NucleusXGraphicsLowZoneMode lowZoneMode, BarValueDisplayMode barDisplayMode)
        {
            switch (lowZoneMode)
            {
                case NucleusXGraphicsLowZoneMode.Bar:
                    switch (barDisplayMode)
                    {
                        case BarValueDisplayMode.Off:
                            return NcUf8GraphicsLowZoneMode.Off;
                        case BarValueDisplayMode.SingleDot:
                            return NcUf8GraphicsLowZoneMode.PinpointBar;
                        case BarValueDisplayMode.BarFromCentre:
                            return NcUf8GraphicsLowZoneMode.SolidBarCentre;
                        case BarValueDisplayMode.SpreadFromCentre:
                        case BarValueDisplayMode.InvertibleSpreadFromCentre:
                            return NcUf8GraphicsLowZoneMode.SolidBarSpread;
                        case BarValueDisplayMode.Bitfield:
                            return NcUf8GraphicsLowZoneMode.SegmentedBarBitfield;
                        default:
                            return NcUf8GraphicsLowZoneMode.SolidBar;
                    }
                case NucleusXGraphicsLowZoneMode.BarText:
                    return NcUf8GraphicsLowZoneMode.BarText;
                case NucleusXGraphicsLowZoneMode.Text:
                    return NcUf8GraphicsLowZoneMode.Text;
                case NucleusXGraphicsLowZoneMode.AutoStatus:
                    return NcUf8GraphicsLowZoneMode.AutoStatus;
                case NucleusXGraphicsLowZoneMode.MeterPluginCentredText:
                    return NcUf8GraphicsLowZoneMode.MeterPluginCentredText;
                case NucleusXGraphicsLowZoneMode.MeterPluginParamAndValueText:
                    return NcUf8GraphicsLowZoneMode.MeterPluginParamAndValueText;
                case NucleusXGraphicsLowZoneMode.SingleCentredTextString:
                    return NcUf8GraphicsLowZoneMode.SingleCentredTextString;
                default:
                    return NcUf8GraphicsLowZoneMode.Off;
            }
        }

        /// <summary>
        /// A bar's value for the tile, 0 to 65535 across the bar, from a control position of 0 to
        /// 1. A bar from the right runs the other way; a bar from the centre at its null point sits
        /// exactly at the centre.
        /// </summary>
        public static ushort GetUf8GraphicsBarValue(BarValueDisplayMode barDisplayMode, double controlPosition, bool isAtNullPoint)
        {
            double fraction = RangeLimitHelper.RangeLimit(controlPosition, 0.0, 1.0);
            if (barDisplayMode == BarValueDisplayMode.BarFromRight)
            {
                fraction = 1.0 - fraction;
            }
            else if (isAtNullPoint && (barDisplayMode == BarValueDisplayMode.BarFromCentre || barDisplayMode == BarValueDisplayMode.SpreadFromCentre || barDisplayMode == BarValueDisplayMode.InvertibleSpreadFromCentre))
            {
                fraction = 0.5;
            }

            return (ushort)Math.Round(fraction * ushort.MaxValue);
        }
    }
}
