/*
 * TextBox that filters keystrokes by TextMode, validates its text, shows a hint while empty,
 * offers inline help from a template border, and runs a command on Enter. OnKeyDown rejects
 * disallowed keys through isDigitKey before passing on to the base class; losing focus runs
 * checkValue, and CheckIsRequired runs the same checks for callers in the assembly, both reporting
 * through RequiredErrorVisibility and RequiredErrorText. ShowHintText is recomputed on load, text
 * change and focus loss and cleared on focus, while InlineHelpIsOpen is set by a border click or
 * the first focus and cleared on focus loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AccSer.Components
{
    [TemplatePart(Name = "Part_BorderHelp", Type = typeof(Border))]
    public class MjTextBox : TextBox
    {
        const string Part_BorderHelp = "Part_BorderHelp";
        /// <summary>
        /// Set on the first focus that opens inline help, so automatic opening happens once per
        /// control; later opens need a click on the help border.
        /// </summary>
        bool IsFirstFocused;

        /// <summary>
        /// Template part that opens the inline help when clicked; null when the template lacks it,
        /// which also stops the first-focus opening.
        /// </summary>
        Border borderHelp { get; set; }
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register("HintText", typeof(object), typeof(MjTextBox),
            new PropertyMetadata(null));

        public static readonly DependencyProperty RequiredErrorVisibilityProperty =
    DependencyProperty.Register("RequiredErrorVisibility", typeof(Visibility), typeof(MjTextBox),
    new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty RequiredErrorTextProperty =
    DependencyProperty.Register("RequiredErrorText", typeof(string), typeof(MjTextBox),
    new PropertyMetadata(""));

        /// <summary>
        /// Rounds the template's corners by 5 units unless set otherwise.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MjTextBox),
new PropertyMetadata(new CornerRadius(5)));

        /// <summary>
        /// Derived flag: true only while HintText is set and Text is empty, recomputed by the event
        /// handlers.
        /// </summary>
        public static readonly DependencyProperty ShowHintTextProperty =
DependencyProperty.Register("ShowHintText", typeof(bool), typeof(MjTextBox),
new PropertyMetadata(false));

        public static readonly DependencyProperty TextLabelProperty =
            DependencyProperty.Register("TextLabel", typeof(string), typeof(MjTextBox),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LabelBrushProperty =
            DependencyProperty.Register("LabelBrush", typeof(Brush), typeof(MjTextBox),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LabelFontSizeProperty =
            DependencyProperty.Register("LabelFontSize", typeof(double), typeof(MjTextBox),
            new PropertyMetadata(12d));

        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(MjTextBox),
            new PropertyMetadata(Visibility.Visible));


        static MjTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MjTextBox), new FrameworkPropertyMetadata(typeof(MjTextBox)));
        }

        /// <summary>
        /// Unhooks the old border before looking up the new one so applying a new template never
        /// leaves a handler on a discarded border or adds it twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (this.borderHelp != null)
            {
                this.borderHelp.MouseLeftButtonDown -= this.BorderHelp_MouseLeftButtonDown;
            }

            base.OnApplyTemplate();

            this.borderHelp = base.GetTemplateChild(Part_BorderHelp) as Border;

            if (this.borderHelp != null)
            {
                this.borderHelp.MouseLeftButtonDown += this.BorderHelp_MouseLeftButtonDown;
            }

        }
        private void BorderHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.InlineHelpIsOpen = true;
        }

        public MjTextBox()
        {
            this.GotFocus += MjTextBox_GotFocus;
            this.LostFocus += MjTextBox_LostFocus;
            this.Loaded += MjTextBox_Loaded;
            this.TextChanged += MjTextBox_TextChanged;
        }

        /// <summary>
        /// In the numeric modes a key isDigitKey rejects is marked handled before the base TextBox
        /// sees it; Enter is on every allowed list, so after the base handling it can still reach
        /// EnterKeyCommand, which runs with the current Text as parameter only when CanExecute
        /// accepts that text.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (this.TextMode)
            {
                case TextBoxTypes.NumberValue:
                case TextBoxTypes.MobileValue:
                case TextBoxTypes.DecimalValue:
                    if (!this.isDigitKey(e.Key, this.TextMode == TextBoxTypes.DecimalValue))
                    {
                        e.Handled = true;
                    }
                    break;
                case TextBoxTypes.StringValue:
                    break;
                case TextBoxTypes.EmailValue:
                    break;
                default:
                    break;
            }
            base.OnKeyDown(e);

            if (e.Key == Key.Enter && this.EnterKeyCommand != null && this.EnterKeyCommand.CanExecute(this.Text))
            {
                this.EnterKeyCommand?.Execute(this.Text);
            }
        }


        /// <summary>
        /// Builds the list of accepted keys on each call: digits from both rows and the numeric
        /// keypad, modifier keys, and editing and navigation keys including Enter.
        /// </summary>
        private bool isDigitKey(Key key, bool useDecimal = false)
        {
            List<Key> allowKeys = new List<Key>()
            {
                Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9,
                Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4, Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9,
                Key.RightCtrl, Key.LeftCtrl, Key.RightShift, Key.LeftShift, Key.RightAlt, Key.LeftAlt,
                Key.Back, Key.Delete, Key.Tab, Key.Left, Key.Right, Key.Up, Key.Down, Key.Insert, Key.Home, Key.End, Key.Enter
            };

            // Decimal mode adds three separator keys but allows only one separator in the text:
            // with Text "12.5", pressing the keypad Decimal key finds "." already present and
            // returns false, while in "125" it returns true. Any other key just returns its list
            // membership.
            if (useDecimal)
            {
                allowKeys.Add(Key.OemPeriod);
                allowKeys.Add(Key.OemQuestion);
                allowKeys.Add(Key.Decimal);

                bool a = allowKeys.Any(x => x == key);
                if (a && (key == Key.OemPeriod || key == Key.OemQuestion || key == Key.Decimal))
                {
                    if (this.Text.Contains(".") || this.Text.Contains("/"))
                    {
                        return false;
                    }
                }
                return a;
            }

            else
            {
                // With Shift held the digit keys are dropped from the list, so Shift plus a digit
                // is rejected while Shift plus an arrow key still passes.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    allowKeys = new List<Key>()
                    {
                        Key.RightCtrl, Key.LeftCtrl, Key.RightShift, Key.LeftShift, Key.RightAlt, Key.LeftAlt,
                        Key.Back, Key.Delete, Key.Tab, Key.Left, Key.Right, Key.Up, Key.Down, Key.Insert, Key.Home, Key.End, Key.Enter
                    };
                }

                return allowKeys.Any(x => x == key);
            }

        }

        /// <summary>
        /// Shows the hint only when HintText is set and the box is empty; typing the first
        /// character hides it.
        /// </summary>
        private void MjTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(this.Text))
            {
                this.ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
        }


        /// <summary>
        /// TextMode and IsRequired are plain CLR properties read at key and validation time, so
        /// they can be set in XAML but not bound.
        /// </summary>
        public TextBoxTypes TextMode { get; set; }
        public bool IsRequired { get; set; }

        /// <summary>
        /// Fails at once for an empty required box, setting the error text; every other case is
        /// decided by checkValue, which repeats the emptiness test before parsing.
        /// </summary>
        internal bool CheckIsRequired()
        {
            this.RequiredErrorVisibility = Visibility.Collapsed;
            if (this.IsRequired && string.IsNullOrEmpty(this.Text))
            {
                this.RequiredErrorVisibility = Visibility.Visible;
                this.RequiredErrorText = "ورود اطلاعات ضروری است";
                return false;
            }
            return this.checkValue();
        }
        private void MjTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(this.Text))
            {
                this.ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
        }

        private void MjTextBox_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowHintText = false;
        }

        private void MjTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(this.Text))
            {
                this.ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
        }

        /// <summary>
        /// Refreshes the hint, closes the inline help and runs checkValue so the error appears on
        /// leaving the box; the boolean result is not used here.
        /// </summary>
        private void MjTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(this.Text))
            {
                this.ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
            this.InlineHelpIsOpen = false;
            this.checkValue();
        }

        /// <summary>
        /// Clears the error, then lets an empty optional box pass and fails an empty required one;
        /// non-empty text is parsed according to TextMode, and a parse failure sets the error
        /// visibility and text.
        /// </summary>
        private bool checkValue()
        {
            this.RequiredErrorVisibility = Visibility.Collapsed;

            if (!this.IsRequired && string.IsNullOrEmpty(this.Text))
            {
                return true;
            }
            else if (this.IsRequired && string.IsNullOrEmpty(this.Text))
            {
                this.RequiredErrorVisibility = Visibility.Visible;
                this.RequiredErrorText = "ورود اطلاعات ضروری است";
                return false;
            }

            bool result;
            switch (this.TextMode)
            {
                case TextBoxTypes.NumberValue:
                case TextBoxTypes.MobileValue:
                    try
                    {
                        // Every "+" is removed before parsing as a 64-bit integer, so "+98912"
                        // passes as 98912, while letters or a value beyond Int64 range throw and
                        // land in the catch.
                        Convert.ToInt64(this.Text.Replace("+", ""));
                        result = true;
                    }
                    catch
                    {
                        this.RequiredErrorVisibility = Visibility.Visible;
                        this.RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        result = false;
                    }
                    break;
                case TextBoxTypes.DecimalValue:
                    try
                    {
                        // Parsed with the current culture, so which separator is accepted follows
                        // the user's culture settings.
                        var aa = Convert.ToDecimal(this.Text);
                        result = true;
                    }
                    catch
                    {
                        this.RequiredErrorVisibility = Visibility.Visible;
                        this.RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        result = false;
                    }
                    break;
                case TextBoxTypes.EmailValue:
                    try
                    {
                        // The MailAddress constructor throws on text it cannot read as an address;
                        // the created object is discarded.
                        new MailAddress(this.Text);
                        result = true;
                    }
                    catch
                    {
                        this.RequiredErrorVisibility = Visibility.Visible;
                        this.RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        result = false;
                    }
                    break;
                case TextBoxTypes.StringValue:
                // String mode and any unlisted mode accept any non-empty text without touching the
                // error display.
                default:
                    return true;
            }

            return result;
        }

        /// <summary>
        /// Opens inline help on the first focus only when the help border exists and InlineHelp has
        /// content, then hides the error and hint while the user edits.
        /// </summary>
        private void MjTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsFirstFocused == false && this.borderHelp != null && this.InlineHelp != null)
            {
                IsFirstFocused = true;
                this.InlineHelpIsOpen = true;
            }
            this.RequiredErrorVisibility = Visibility.Collapsed;
            this.ShowHintText = false;
        }

        public object HintText
        {
            get { return GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }
        public Visibility RequiredErrorVisibility
        {
            get { return (Visibility)GetValue(RequiredErrorVisibilityProperty); }
            set { SetValue(RequiredErrorVisibilityProperty, value); }
        }
        public string RequiredErrorText
        {
            get { return (string)GetValue(RequiredErrorTextProperty); }
            set { SetValue(RequiredErrorTextProperty, value); }
        }
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        public bool ShowHintText
        {
            get { return (bool)GetValue(ShowHintTextProperty); }
            set { SetValue(ShowHintTextProperty, value); }
        }
        public string TextLabel
        {
            get { return (string)GetValue(TextLabelProperty); }
            set { SetValue(TextLabelProperty, value); }
        }
        public Brush LabelBrush
        {
            get { return (Brush)GetValue(LabelBrushProperty); }
            set { SetValue(LabelBrushProperty, value); }
        }
        public double LabelFontSize
        {
            get { return (double)GetValue(LabelFontSizeProperty); }
            set { SetValue(LabelFontSizeProperty, value); }
        }
        public Visibility LabelVisibility
        {
            get { return (Visibility)GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }




        public static readonly DependencyProperty InlineHelpProperty =
    DependencyProperty.Register("InlineHelp", typeof(object), typeof(MjTextBox),
    new PropertyMetadata(null, onInlineHelpChanged));

        public object InlineHelp
        {
            get { return GetValue(InlineHelpProperty); }
            set { SetValue(InlineHelpProperty, value); }
        }
        /// <summary>
        /// Keeps InlineHelpVisibility in step with InlineHelp: Visible for any non-null content,
        /// Collapsed for null.
        /// </summary>
        private static void onInlineHelpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as MjTextBox;
            if (ctrl == null)
            {
                return;
            }
            if (ctrl.InlineHelp == null)
            {
                ctrl.InlineHelpVisibility = Visibility.Collapsed;
            }
            else
            {
                ctrl.InlineHelpVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Defaults to Collapsed, matching InlineHelp's null default, since onInlineHelpChanged
        /// only runs once InlineHelp is actually changed.
        /// </summary>
        public static readonly DependencyProperty InlineHelpVisibilityProperty =
            DependencyProperty.Register("InlineHelpVisibility", typeof(Visibility), typeof(MjTextBox),
            new PropertyMetadata(Visibility.Collapsed));
        public Visibility InlineHelpVisibility
        {
            get { return (Visibility)GetValue(InlineHelpVisibilityProperty); }
            set { SetValue(InlineHelpVisibilityProperty, value); }
        }


        /// <summary>
        /// Set by a help-border click or the first focus and reset on focus loss.
        /// </summary>
        public static readonly DependencyProperty InlineHelpIsOpenProperty =
            DependencyProperty.Register("InlineHelpIsOpen", typeof(bool), typeof(MjTextBox),
            new PropertyMetadata(false));
        public bool InlineHelpIsOpen
        {
            get { return (bool)GetValue(InlineHelpIsOpenProperty); }
            set { SetValue(InlineHelpIsOpenProperty, value); }
        }



        /// <summary>
        /// Invoked by OnKeyDown on Enter with the Text as parameter.
        /// </summary>
        public static readonly DependencyProperty EnterKeyCommandProperty =
DependencyProperty.Register("EnterKeyCommand", typeof(ICommand), typeof(MjTextBox),
new PropertyMetadata(null));


        public ICommand EnterKeyCommand
        {
            get { return (ICommand)GetValue(EnterKeyCommandProperty); }
            set { SetValue(EnterKeyCommandProperty, value); }
        }
    }
}
