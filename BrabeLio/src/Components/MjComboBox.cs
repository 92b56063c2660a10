using System.Windows.Controls;
using System.Windows.Media;

namespace BrabeLio.Components
{
    /// <summary>
    /// Combo box that MjGridValidator checks for a required selection.
    /// </summary>
    public class MjComboBox : ComboBox
    {
        public bool IsRequired { get; set; }

        /// <summary>
        /// A required box with nothing selected gets a red border until it passes a later check.
        /// </summary>
        internal bool CheckIsRequired()
        {
            ClearValue(BorderBrushProperty);
            if (this.IsRequired && (this.SelectedItem == null || this.SelectedIndex < 0))
            {
                this.BorderBrush = Brushes.Red;
                return false;
            }
            return true;
        }
    }
}
