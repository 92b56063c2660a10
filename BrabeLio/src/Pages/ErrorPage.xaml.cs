using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for ErrorPage.xaml
    /// </summary>
    public partial class ErrorPage : UserControl
    {
        public ErrorPage()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string),
        typeof(ErrorPage), new PropertyMetadata(""));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// True when copying files failed, false when installing prerequisites failed; Retry runs
        /// that stage again.
        /// </summary>
        public bool IsInCopyFile { get; set; }

        /// <summary>
        /// Has nothing to load; MainWindow sets the message before showing the page.
        /// </summary>
        public async Task CheckData()
        {
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            App.MainWindow.CurrentPage = IsInCopyFile ? CurrentPageEnum.CopyPage : CurrentPageEnum.InstallSql;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
