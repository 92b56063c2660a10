using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Gives the text to show for its function: the function's label (its text value) when it
    /// has one, else the longest of its legends that fits textMaxLength (the shortest, cut, when
    /// none fits). LegendOrLabelChanged carries the text, or null while the output is invalid.
    /// </summary>
    public class LegendOrLabelEventAssignerControl : AssignerControl
    {
        private readonly int m_textMaxLength;
        private string m_legend;
        private string m_label;
        private bool m_outputValid;

        public LegendOrLabelEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index, int textMaxLength)
            : base(name, regularity, regular, index)
        {
            m_textMaxLength = textMaxLength;
        }

        public event EventHandler<ValueEventArgs> LegendOrLabelChanged;

        public override void Prepare(PrepareEventArgs e)
        {
            var legends = e.Legends ?? Array.Empty<string>();
            m_legend = legends.Where(legend => legend.Length <= m_textMaxLength).OrderByDescending(legend => legend.Length).FirstOrDefault()
                       ?? legends.OrderBy(legend => legend.Length).FirstOrDefault()?.Truncate(m_textMaxLength);
            m_outputValid = e.OutputValid != OutputValidity.Invalid_Output_Disabled;
            Raise();
        }

        public override void Display(ValueEventArgs e)
        {
            m_label = (e as TextValueEventArgs)?.TxtValue?.Truncate(m_textMaxLength);
            Raise();
        }

        private void Raise()
        {
            var text = string.IsNullOrEmpty(m_label) ? m_legend : m_label;
            LegendOrLabelChanged?.Invoke(this, m_outputValid ? new TextValueEventArgs(text ?? string.Empty) : null);
        }
    }
}
