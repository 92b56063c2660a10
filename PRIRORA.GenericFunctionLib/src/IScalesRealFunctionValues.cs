/*
 * Contract for scaling a real value between start and end values, and for finding the initial and
 * final values of a glide.
 */
namespace PRIRORA.GenericFunctionLib
{
    public interface IScalesRealFunctionValues
    {

        double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null);

        void GetGlideInitialAndFinalValues(double startValue, double endValue, out double glideInitialValue, out double glideFinalValue);
    }
}
