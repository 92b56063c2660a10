/*
 * Keeps a running minimum, maximum, total and count of ulong samples passed to SetMinMax, and
 * formats them in ToString. Reset returns to the empty state.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Timing
{
    public class MinMaxTickTiming
    {
        /// <summary>
        /// Starts at ulong.MaxValue so that the first sample always replaces it.
        /// </summary>
        private ulong m_min = ulong.MaxValue;
        private ulong m_max;
        private ulong m_tot;
        private uint m_count;

        public void SetMinMax(ulong value)
        {
            if (value < m_min)
            {
                m_min = value;
            }
            if (value > m_max)
            {
                m_max = value;
            }

            m_tot += value;
            ++m_count;
        }

        public void Reset()
        {
            m_min = ulong.MaxValue;
            m_max = 0;
            m_tot = 0;
            m_count = 0;
        }

        public override string ToString()
        {
            if (m_count == 0)
            {
                return "No data.";
            }

            // The average uses integer division, so a total of 7 over 2 samples prints as 3.000.
            return $"Min {m_min,5:0.000}, " +
                $"Max {m_max,9:####0.000}, " +
                $"Ave {m_tot / m_count,5:0.000}, " +
                $"Count {m_count}";
        }
    }
}
