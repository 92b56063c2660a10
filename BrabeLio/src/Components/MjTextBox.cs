using System.Windows.Controls;
using System.Windows.Media;

namespace BrabeLio.Components
{
    /// <summary>
    /// Text box that MjGridValidator checks for a required value.
    /// </summary>
    public class MjTextBox : TextBox
    {
        public bool IsRequired { get; set; }

        /// <summary>
        /// An empty required box gets a red border until it passes a later check.
        /// </summary>
        internal bool CheckIsRequired()
        {
            ClearValue(BorderBrushProperty);
            if (this.IsRequired && string.IsNullOrEmpty(this.Text))
            {
                this.BorderBrush = Brushes.Red;
                return false;
            }
            return true;
        }
    }
}
