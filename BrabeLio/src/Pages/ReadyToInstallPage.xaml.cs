using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for ReadyToInstallPage.xaml
    /// </summary>
    public partial class ReadyToInstallPage : UserControl
    {
        public ReadyToInstallPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the folder and setup kind chosen on InstallPage before anything is written.
        /// </summary>
        public async Task CheckData()
        {
            var kind = App.IsSingleSetup ? "Single" : App.Network_IsServer ? "Network server" : "Network client";
            txtSummary.Text = App.PathToSetup + Environment.NewLine + kind;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            App.MainWindow.CurrentPage = CurrentPageEnum.CopyPage;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
