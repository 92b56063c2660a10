/*
 * Shows an error text held in ErrorDescription, which the main form's error page presumably fills.
 * Retry raises OnRetry for whoever subscribed, Cancel shuts the application down, and the copy
 * button puts the description on the clipboard.
 */
using AccSer.Helper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.InnerPages
{
    /// <summary>
    /// Interaction logic for UsrError.xaml
    /// </summary>
    public partial class UsrError : UserControl
    {
        public event EventHandler OnRetry;
        public UsrError()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ErrorDescriptionProperty =
         DependencyProperty.Register("ErrorDescription", typeof(string), typeof(UsrError), new PropertyMetadata(""));

        public string ErrorDescription
        {
            get { return (string)GetValue(ErrorDescriptionProperty); }
            set { SetValue(ErrorDescriptionProperty, value); }
        }

        #region Events
        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, Retry does nothing.
            if (OnRetry != null)
                OnRetry(this, new EventArgs());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void btnErrorCopy_Click(object sender, RoutedEventArgs e)
        {
            // Clipboard failures are swallowed, so a failed copy gives the user no feedback.
            try
            {
                Clipboard.SetText(ErrorDescription);
            }
            catch(Exception)
            {
            }
        }
        #endregion
    }
}
