namespace AccSer.Components
{
    public partial class MjGridValidator
    {
        /// <summary>
        /// Runs the required and format check of a text box or combo box; any other child passes.
        /// </summary>
        private bool checkItem(object control)
        {
            if (control is MjTextBox textBox)
            {
                return textBox.CheckIsRequired();
            }
            if (control is MjComboBox comboBox)
            {
                return comboBox.CheckIsRequired();
            }
            return true;
        }
    }
}
