/*
 * A WPF text box that filters keystrokes by TextMode, shows a hint while it is empty and
 * unfocused, checks its text when it loses focus, and runs EnterKeyCommand when Enter is pressed.
 * The control keeps its state in dependency properties for the template to bind: ShowHintText,
 * RequiredErrorVisibility with RequiredErrorText, and InlineHelpVisibility with InlineHelpIsOpen.
 * Focus events drive the cycle. Gaining focus clears the error and the hint and may open the help,
 * while losing focus restores the hint, closes the help and runs checkValue. Forms can call
 * CheckIsRequired to run the same check and get a pass or fail.
 */
using ClientUpdator.Api;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ClientUpdator.Components
{
    /// <summary>
    /// The template may supply a Border with this name. A click on it opens the inline help, and if
    /// the border is missing the control still works but help never opens by itself.
    /// </summary>
    [TemplatePart(Name = Part_BorderHelp, Type = typeof(Border))]
    public class MjTextBox : TextBox
    {
        private const string Part_BorderHelp = "Part_BorderHelp";
        /// <summary>
        /// Ensures the inline help opens automatically only on the first focus that has both help
        /// content and the border, not on every later focus.
        /// </summary>
        private bool IsFirstFocused = false;

        /// <summary>
        /// HintText is typed as object, so any content can serve as the hint. ShowHintText decides
        /// when it shows.
        /// </summary>
        public static readonly DependencyProperty
       HintTextProperty = DependencyProperty.Register(
       "HintText",
       typeof(object),
       typeof(MjTextBox),
       new PropertyMetadata(null));

        public static readonly DependencyProperty
           RequiredErrorVisibilityProperty = DependencyProperty.Register(
           "RequiredErrorVisibility",
           typeof(Visibility),
           typeof(MjTextBox),
           new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty
           RequiredErrorTextProperty = DependencyProperty.Register(
           "RequiredErrorText",
           typeof(string),
           typeof(MjTextBox),
           new PropertyMetadata(""));

        /// <summary>
        /// The default rounds all four corners by 5.
        /// </summary>
        public static readonly DependencyProperty
           CornerRadiusProperty = DependencyProperty.Register(
           "CornerRadius",
           typeof(CornerRadius),
           typeof(MjTextBox),
           new PropertyMetadata(new CornerRadius() { BottomLeft = 5, BottomRight = 5, TopLeft = 5, TopRight = 5 }));

        public static readonly DependencyProperty
           ShowHintTextProperty = DependencyProperty.Register(
           "ShowHintText",
           typeof(bool),
           typeof(MjTextBox),
           new PropertyMetadata(false));

        public static readonly DependencyProperty
          TextLabelProperty = DependencyProperty.Register(
          "TextLabel",
          typeof(string),
          typeof(MjTextBox),
          new PropertyMetadata(null));

        public static readonly DependencyProperty
         LabelBrushProperty = DependencyProperty.Register(
         "LabelBrush",
         typeof(Brush),
         typeof(MjTextBox),
         new PropertyMetadata(null));

        public static readonly DependencyProperty
         LabelFontSizeProperty = DependencyProperty.Register(
         "LabelFontSize",
         typeof(double),
         typeof(MjTextBox),
         new PropertyMetadata(12.0));

        public static readonly DependencyProperty
         LabelVisibilityProperty = DependencyProperty.Register(
         "LabelVisibility",
         typeof(Visibility),
         typeof(MjTextBox),
         new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// The change callback keeps InlineHelpVisibility in step with whether InlineHelp is null.
        /// </summary>
        public static readonly DependencyProperty
         InlineHelpProperty = DependencyProperty.Register(
         "InlineHelp",
         typeof(object),
         typeof(MjTextBox),
         new PropertyMetadata(null, onInlineHelpChanged));

        public static readonly DependencyProperty
      InlineHelpVisibilityProperty = DependencyProperty.Register(
      "InlineHelpVisibility",
      typeof(Visibility),
      typeof(MjTextBox),
      new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Set true by a click on the help border or by the first qualifying focus, and reset to
        /// false on every loss of focus.
        /// </summary>
        public static readonly DependencyProperty
     InlineHelpIsOpenProperty = DependencyProperty.Register(
     "InlineHelpIsOpen",
     typeof(bool),
     typeof(MjTextBox),
     new PropertyMetadata(false));

        /// <summary>
        /// When it runs, the command receives the current Text as its parameter.
        /// </summary>
        public static readonly DependencyProperty
        EnterKeyCommandProperty = DependencyProperty.Register(
        "EnterKeyCommand",
        typeof(ICommand),
        typeof(MjTextBox),
        new PropertyMetadata(null));


        private Border borderHelp { get; set; }

        static MjTextBox()
        {
            // Makes the control look up a default style keyed to its own type rather than reuse
            // the plain TextBox style, so Part_BorderHelp and the bound properties come from that
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MjTextBox), new FrameworkPropertyMetadata(typeof(MjTextBox)));
        }

        public override void OnApplyTemplate()
        {
            // Detaches the handler from the previous template's border so that re-templating does
            // not leave a stale or duplicate subscription.
            if (borderHelp != null)
            {
                borderHelp.MouseLeftButtonDown -= BorderHelp_MouseLeftButtonDown;
            }
            base.OnApplyTemplate();
            borderHelp = GetTemplateChild(Part_BorderHelp) as Border;
            if (borderHelp != null)
            {
                borderHelp.MouseLeftButtonDown += BorderHelp_MouseLeftButtonDown;
            }
        }

        private void BorderHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InlineHelpIsOpen = true;
        }

        public MjTextBox()
        {
            this.GotFocus += MjTextBox_GotFocus;
            this.LostFocus += MjTextBox_LostFocus;
            this.Loaded += MjTextBox_Loaded;
            this.TextChanged += MjTextBox_TextChanged;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys outside the mode's allowed set are marked handled before the base handler runs.
            // Email and every mode without a case pass through unfiltered.
            switch (TextMode)
            {
                case TextBoxTypes.DecimalValue:
                    if (!isDigitKey(e.Key, TextMode == TextBoxTypes.DecimalValue))
                    {
                        e.Handled = true;
                    }
                    break;
                case TextBoxTypes.NumberValue:
                case TextBoxTypes.MobileValue:
                    if (!isDigitKey(e.Key))
                    {
                        e.Handled = true;
                    }
                    break;
                case TextBoxTypes.EmailValue:
                    break;
            }



            base.OnKeyDown(e);

            // Enter is in every allowed list, so it reaches this point in numeric modes too. The
            // command runs after base processing and only if CanExecute accepts the current text.
            if (e.Key == Key.Enter && EnterKeyCommand != null)
            {
                if (EnterKeyCommand.CanExecute(Text))
                {
                    EnterKeyCommand?.Execute(Text);
                }
            }
        }
       
        /// <summary>
        /// Rebuilds the allowed list on each call: digits from both rows, modifier keys and editing
        /// or navigation keys. Decimal mode adds three separator keys and refuses a separator once
        /// the text already holds "." or "/". For example, with text "12.5" a period key returns
        /// false, while with "12" it returns true.
        /// </summary>
        private bool isDigitKey(Key key, bool useDecimal=false)
        {
            List<Key> DigitKeyList = new List<Key>()
            {
                //number
                Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4, Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9
                ,Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9
                //Modifiers
                ,Key.RightCtrl, Key.LeftCtrl, Key.RightShift, Key.LeftShift, Key.RightAlt, Key.LeftAlt
                //Other
                ,Key.Back, Key.Delete, Key.Tab, Key.Left, Key.Right, Key.Up, Key.Down, Key.Insert, Key.Home, Key.End, Key.Enter
            };

            if (useDecimal)
            {
                DigitKeyList.Add(Key.OemPeriod);
                DigitKeyList.Add(Key.OemQuestion);
                DigitKeyList.Add(Key.Decimal);

                bool isDecimalKey = DigitKeyList.Any(x => x == key);

                if (isDecimalKey)
                {
                    if ((key == Key.OemPeriod || key == Key.OemQuestion || key == Key.Decimal) && (this.Text.Contains(".") || this.Text.Contains("/")))
                    {
                        return false;
                    }
                }



                return isDecimalKey;
            }
            else
            {
                
                // In integer modes, holding Shift leaves only modifier and navigation keys
                // allowed, so Shift with a top-row digit is rejected. Decimal mode does no such
                // check.
                if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    DigitKeyList=new List<Key>()
                    {
                        //Modifiers
                        Key.RightCtrl, Key.LeftCtrl, Key.RightShift, Key.LeftShift, Key.RightAlt, Key.LeftAlt
                        //Other
                       ,Key.Back, Key.Delete, Key.Tab, Key.Left, Key.Right, Key.Up, Key.Down, Key.Insert, Key.Home, Key.End, Key.Enter
                    };
                }
                
                return DigitKeyList.Any(x => x == key);
            } 
        }

        private void MjTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs even while the box has focus, so deleting all the text brings the hint
            // back until the next focus.
            if (this.HintText != null && string.IsNullOrEmpty(Text))
            {
                ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
        }

        /// <summary>
        /// TextMode and IsRequired are plain CLR properties, so XAML can set them to literal values
        /// but cannot bind to them.
        /// </summary>
        public TextBoxTypes TextMode { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Public entry point for form-level validation. The required-and-empty branch here repeats
        /// the one in checkValue, and everything else falls through to checkValue's per-mode check.
        /// </summary>
        internal bool CheckIsRequired()
        {
            RequiredErrorVisibility = Visibility.Collapsed;
            if (IsRequired && string.IsNullOrEmpty(this.Text))
            {
                RequiredErrorVisibility = Visibility.Visible;
                RequiredErrorText = "ورود اطلاعات ضروری است";
                return false;
            }
            else
            {
                return checkValue();
            }
        }

        private void MjTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(Text))
            {
                ShowHintText = true;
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

        /// <summary>
        /// Sets the first hint state once the control is loaded, before any focus or text event has
        /// run.
        /// </summary>
        private void MjTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(Text))
            {
                ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
        }

        private void MjTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.HintText != null && string.IsNullOrEmpty(Text))
            {
                ShowHintText = true;
            }
            else
            {
                ShowHintText = false;
            }
            InlineHelpIsOpen = false;
            // The result is ignored here. On loss of focus the check only updates the error
            // display.
            checkValue();
        }

        /// <summary>
        /// The order matters. Empty optional text passes, empty required text fails, and only
        /// non-empty text reaches the per-mode parse. Each failure shows the error and returns
        /// false.
        /// </summary>
        private bool checkValue()
        {
            RequiredErrorVisibility = Visibility.Collapsed;
            if (!IsRequired && string.IsNullOrEmpty(this.Text))
            {
                return true;
            }

            if (IsRequired && string.IsNullOrEmpty(this.Text))
            {
                RequiredErrorVisibility = Visibility.Visible;
                RequiredErrorText = "ورود اطلاعات ضروری است";
                return false;
            }
            switch (TextMode)
            {
                case TextBoxTypes.StringValue:
                    return true;
                case TextBoxTypes.NumberValue:
                case TextBoxTypes.MobileValue:
                    try
                    {
                        // A "+" is removed anywhere in the text before parsing, so "+123" passes
                        // while "12a" fails. A value beyond the Int64 range throws an overflow
                        // error, which the catch also treats as invalid.
                        var i = Convert.ToInt64(Text.Replace("+", ""));
                        return true;
                    }
                    catch
                    {
                        RequiredErrorVisibility = Visibility.Visible;
                        RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        return false;
                    }
                case TextBoxTypes.DecimalValue:
                    try
                    {
                        // Convert.ToDecimal parses with the current culture. Whether "." or "/",
                        // both allowed by the key filter, is accepted as a separator therefore
                        // depends on that culture.
                        var i = Convert.ToDecimal(Text);
                        return true;
                    }
                    catch
                    {
                        RequiredErrorVisibility = Visibility.Visible;
                        RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        return false;
                    }
                case TextBoxTypes.EmailValue:
                    try
                    {
                        // The MailAddress constructor throws on text it cannot parse, and that
                        // failure is the only email check made here.
                        var m = new MailAddress(Text);
                        return true;
                    }
                    catch
                    {
                        RequiredErrorVisibility = Visibility.Visible;
                        RequiredErrorText = "ورود اطلاعات صحیح ضروری است";
                        return false;
                    }
                // EmailOrPhoneValue, PackageNameValue, BankCardValue and BankAccountNumber have no
                // case here, so any non-empty text passes.
                default:
                    return true;
            }
        }

        private void MjTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Help opens automatically only when the template border exists and InlineHelp has
            // content, and only on the first such focus.
            if (!IsFirstFocused && borderHelp != null && this.InlineHelp != null)
            {
                IsFirstFocused = true;
                InlineHelpIsOpen = true;
            }
            RequiredErrorVisibility = Visibility.Collapsed;
            ShowHintText = false;
        }

        public object HintText
        {
            get
            {
                return GetValue(HintTextProperty);
            }
            set
            {
                SetValue(HintTextProperty, value);
            }
        }
        public Visibility RequiredErrorVisibility
        {
            get
            {
                return (Visibility)GetValue(RequiredErrorVisibilityProperty);
            }
            set
            {
                SetValue(RequiredErrorVisibilityProperty, value);
            }
        }
        public string RequiredErrorText
        {
            get
            {
                return (string)GetValue(RequiredErrorTextProperty);
            }
            set
            {
                SetValue(RequiredErrorTextProperty, value);
            }
        }
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
        public bool ShowHintText
        {
            get
            {
                return (bool)GetValue(ShowHintTextProperty);
            }
            set
            {
                SetValue(ShowHintTextProperty, value);
            }
        }

        public string TextLabel
        {
            get
            {
                return (string)GetValue(TextLabelProperty);
            }
            set
            {
                SetValue(TextLabelProperty, value);
            }
        }
        public Brush LabelBrush
        {
            get
            {
                return (Brush)GetValue(LabelBrushProperty);
            }
            set
            {
                SetValue(LabelBrushProperty, value);
            }
        }
        public double LabelFontSize
        {
            get
            {
                return (double)GetValue(LabelFontSizeProperty);
            }
            set
            {
                SetValue(LabelFontSizeProperty, value);
            }
        }
        public Visibility LabelVisibility
        {
            get
            {
                return (Visibility)GetValue(LabelVisibilityProperty);
            }
            set
            {
                SetValue(LabelVisibilityProperty, value);
            }
        }
        public object InlineHelp
        {
            get
            {
                return GetValue(InlineHelpProperty);
            }
            set
            {
                SetValue(InlineHelpProperty, value);
            }
        }

        private static void onInlineHelpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MjTextBox mjTextBox = d as MjTextBox;
            if (mjTextBox == null)
                return;

            // Reads the new value through the property, so setting InlineHelp to null hides the
            // help and any other value shows it.
            if (mjTextBox.InlineHelp == null)
            {
                mjTextBox.InlineHelpVisibility = Visibility.Collapsed;
                return;
            }

            mjTextBox.InlineHelpVisibility = Visibility.Visible;
        } 
        public Visibility InlineHelpVisibility
        {
            get
            {
                return (Visibility)GetValue(InlineHelpVisibilityProperty);
            }
            set
            {
                SetValue(InlineHelpVisibilityProperty, value);
            }
        }
        public bool InlineHelpIsOpen
        {
            get
            {
                return (bool)GetValue(InlineHelpIsOpenProperty);
            }
            set
            {
                SetValue(InlineHelpIsOpenProperty, value);
            }
        }
        public ICommand EnterKeyCommand
        {
            get
            {
                return (ICommand)GetValue(EnterKeyCommandProperty);
            }
            set
            {
                SetValue(EnterKeyCommandProperty, value);
            }
        }
    }
}
