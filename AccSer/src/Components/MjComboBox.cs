/*
 * Extends ComboBox with a label, a required-selection check and a template border that opens the
 * drop-down when clicked. Gaining focus hides the error, while losing focus or changing the
 * selection runs CheckIsRequired again, which shows or hides it through RequiredErrorVisibility.
 * The border handler exists only once the template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AccSer.Components
{
    [TemplatePart(Name = "Border", Type = typeof(Border))]
    public class MjComboBox : ComboBox
    {
        const string Part_Border = "Border";

        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText",typeof(string),typeof(MjComboBox),
            new PropertyMetadata(""));

        public static readonly DependencyProperty RequiredErrorVisibilityProperty =
            DependencyProperty.Register("RequiredErrorVisibility", typeof(Visibility), typeof(MjComboBox),
            new PropertyMetadata(Visibility.Collapsed));


        /// <summary>
        /// Points the default style key at this type, so the control takes its template from a
        /// style keyed by MjComboBox instead of the plain ComboBox look.
        /// </summary>
        static MjComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MjComboBox), new FrameworkPropertyMetadata(typeof(MjComboBox)));
        }

        private Border TemplateBorder { get; set; }

        /// <summary>
        /// Detaches the handler from the previous border before fetching the new one, so
        /// re-templating never leaves it on a discarded border or adds it twice; with no part named
        /// Border nothing is hooked.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (this.TemplateBorder != null)
            {
                this.TemplateBorder.MouseLeftButtonDown -= this.GridRoot_MouseLeftButtonDown;
            }

            base.OnApplyTemplate();

            this.TemplateBorder = base.GetTemplateChild(Part_Border) as Border;

            if (this.TemplateBorder != null)
            {
                this.TemplateBorder.MouseLeftButtonDown += this.GridRoot_MouseLeftButtonDown;
            }

        }
        private void GridRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsDropDownOpen = true;
        }

        public MjComboBox()
        {
            this.GotFocus += MjComboBox_GotFocus;
            this.LostFocus += MjComboBox_LostFocus;
            this.SelectionChanged += MjComboBox_SelectionChanged;
        }

        private void MjComboBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsDropDownOpen = true;
        }

        private void MjComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.CheckIsRequired();
        }

        private void MjComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.CheckIsRequired();
        }

        private void MjComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.RequiredErrorVisibility = Visibility.Collapsed;
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }
        public Visibility RequiredErrorVisibility
        {
            get { return (Visibility)GetValue(RequiredErrorVisibilityProperty); }
            set { SetValue(RequiredErrorVisibilityProperty, value); }
        }

        /// <summary>
        /// Plain CLR property, so it can be set in XAML but cannot be a binding target.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Clears the error first, then fails only when IsRequired is set and nothing is selected;
        /// SelectedIndex -1 makes the error visible and returns false, and a non-required box
        /// returns true.
        /// </summary>
        internal bool CheckIsRequired()
        {
            this.RequiredErrorVisibility = Visibility.Collapsed;

            if (this.IsRequired)
            {
                if (this.SelectedItem == null || this.SelectedIndex < 0)
                {
                    this.RequiredErrorVisibility = Visibility.Visible;
                    return false;
                }
            }

            return true;
        }
    }
}
