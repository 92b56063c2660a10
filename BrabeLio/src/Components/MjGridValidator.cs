using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Components
{
    public class MjGridValidator : Grid
    {
        /// <summary>
        /// Every child is checked, with no early exit on the first failure, so each invalid child
        /// shows its own error. The result is true only if all of them pass.
        /// </summary>
        public bool IsValid()
        {
            bool result = true;
            foreach (object control in this.Children)
            {
                if (!checkItem(control))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Disabled inputs are not checked; panels are searched for inputs inside them.
        /// </summary>
        private bool checkItem(object control)
        {
            if (control is UIElement element && !element.IsEnabled)
            {
                return true;
            }
            if (control is MjTextBox textBox)
            {
                return textBox.CheckIsRequired();
            }
            if (control is MjComboBox comboBox)
            {
                return comboBox.CheckIsRequired();
            }
            bool result = true;
            if (control is Panel panel)
            {
                foreach (object child in panel.Children)
                {
                    if (!checkItem(child))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
