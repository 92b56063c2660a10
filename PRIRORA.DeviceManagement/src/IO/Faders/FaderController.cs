using System;
using System.Collections.Generic;

namespace PRIRORA.DeviceManagement.IO.Faders
{
    /// <summary>
    /// One motor fader: turns the tile's physical positions into a fraction of the calibrated
    /// travel (0 bottom, 1 top) and back, follows its touch, and takes part in calibration, where
    /// it is moved to each calibration step and the position it reaches is read. Touching it
    /// during calibration cancels its calibration, which then keeps its earlier range. A position
    /// asked for during calibration is taken when the calibration ends.
    /// </summary>
    public class FaderController
    {
        public const int MinFaderPosition = 0;
        public const int MaxFaderPosition = 1023;
        public const int NumCalibrationSteps = 3;
        public const double FaderTouchReleaseFactorMs = 10;
        public const double MaxFaderTouchReleaseMs = 255 * FaderTouchReleaseFactorMs;

        private readonly FaderPositionOutput m_positionOutput;
        private readonly FaderMotorEnable m_motorEnable;
        private readonly int?[] m_calibrationReadings = new int?[NumCalibrationSteps];
        private int m_lastPhysicalPosition;
        private double? m_requestedFraction;

        public FaderController(int index, FaderPositionOutput positionOutput, FaderMotorEnable motorEnable)
        {
            Index = index;
            m_positionOutput = positionOutput;
            m_motorEnable = motorEnable;
        }

        public int Index { get; }

        public int MinPhysicalPosition { get; private set; } = MinFaderPosition;
        public int MaxPhysicalPosition { get; private set; } = MaxFaderPosition;

        public bool Touched { get; private set; }
        public bool InCalibrationMode { get; private set; }
        public bool CalibrationCancelled { get; private set; }

        /// <summary>
        /// The fader moved (by hand): the new position as a fraction of its travel.
        /// </summary>
        public event Action<double> PositionChanged;
        public event Action<bool> TouchChanged;

        public void SetCalibration(int minPhysicalPosition, int maxPhysicalPosition)
        {
            if (maxPhysicalPosition > minPhysicalPosition)
            {
                MinPhysicalPosition = minPhysicalPosition;
                MaxPhysicalPosition = maxPhysicalPosition;
            }
        }

        /// <summary>
        /// Moves the fader to a fraction of its travel.
        /// </summary>
        public void SetPosition(double fraction)
        {
            fraction = Math.Max(0, Math.Min(1, fraction));
            m_requestedFraction = fraction;
            if (InCalibrationMode)
            {
                return;
            }
            m_positionOutput.Position = (ushort)Math.Round(MinPhysicalPosition + fraction * (MaxPhysicalPosition - MinPhysicalPosition));
        }

        public void HandlePositionEvent(int absPosition)
        {
            m_lastPhysicalPosition = absPosition;
            if (!InCalibrationMode)
            {
                PositionChanged?.Invoke(Math.Max(0, Math.Min(1, (double)(absPosition - MinPhysicalPosition) / (MaxPhysicalPosition - MinPhysicalPosition))));
            }
        }

        public void HandleTouchEvent(byte state)
        {
            Touched = state != 0;
            if (InCalibrationMode && Touched)
            {
                CalibrationCancelled = true;
            }
            TouchChanged?.Invoke(Touched);
        }

        #region Calibration

        public void StartCalibration()
        {
            Array.Clear(m_calibrationReadings, 0, m_calibrationReadings.Length);
            CalibrationCancelled = false;
            InCalibrationMode = true;
            m_motorEnable.Enable = true;
        }

        /// <summary>
        /// Steps spread evenly over the whole physical travel, the first at the bottom.
        /// </summary>
        public void SetPositionFromCalibrationStep(int step)
        {
            m_positionOutput.Position = (ushort)(MinFaderPosition + step * (MaxFaderPosition - MinFaderPosition) / (NumCalibrationSteps - 1));
        }

        public void AddCalibrationReading(int step)
        {
            if (!CalibrationCancelled)
            {
                m_calibrationReadings[step] = m_lastPhysicalPosition;
            }
        }

        /// <summary>
        /// The positions read at the bottom and top steps become the travel used, when every
        /// step was read.
        /// </summary>
        public void EndCalibration()
        {
            InCalibrationMode = false;
            if (!CalibrationCancelled && Array.TrueForAll(m_calibrationReadings, reading => reading.HasValue))
            {
                SetCalibration(m_calibrationReadings[0].Value, m_calibrationReadings[NumCalibrationSteps - 1].Value);
            }
            if (m_requestedFraction.HasValue)
            {
                SetPosition(m_requestedFraction.Value);
            }
        }

        #endregion
    }
}
