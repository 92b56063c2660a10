/*
 * Grid that validates its child elements and links itself to a FormValidator, so the form's
 * IsValid call reaches this grid once the Validator property is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccSer.Components
{
    public partial class MjGridValidator : Grid, IDataValidator
    {
        public MjGridValidator()
        {
            this.Loaded += MjGridValidator_Loaded;
        }

        private void MjGridValidator_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public bool IsValid()
        {
            bool result = true;
            // Keeps looping after a failure so checkItem runs on every child, not only up to the
            // first invalid one; an empty grid is valid.
            foreach (object control in this.Children)
            {
                if (!checkItem(control))
                {
                    result = false;
                }
            }

            return result;
        }

        public static readonly DependencyProperty ValidatorProperty =
       DependencyProperty.Register("Validator",
       typeof(FormValidator), typeof(MjGridValidator),
       new PropertyMetadata(null, onValidatorChanged));

        public FormValidator Validator
        {
            get
            {
                return (FormValidator)GetValue(ValidatorProperty);
            }
            set
            {
                SetValue(ValidatorProperty, value);
            }
        }
        /// <summary>
        /// Runs whenever Validator changes, including the first assignment from XAML, and hands
        /// this grid to the new FormValidator.
        /// </summary>
        private static void onValidatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MjGridValidator)?.registerValidator();
        }

        private void registerValidator()
        {
            if (this.Validator != null)
            {
                this.Validator.Validator = this;
            }

        }
    }
}
