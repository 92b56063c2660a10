/*
 * Lets the user choose the install folder and setup kind. CheckData fills the page before it is
 * shown: it offers a default folder for a new install, or restores the stored kind for a repair.
 * The Next button copies the choices into App's static settings and moves on to ReadyToInstall.
 */
using BrabeLio.Helper;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for InstallPage.xaml
    /// </summary>
    public partial class InstallPage : UserControl
    {
        public InstallPage()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty PathToSetupProperty = DependencyProperty.Register("PathToSetup", typeof(string),
        typeof(InstallPage), new PropertyMetadata(""));

        public string PathToSetup
        {
            get { return (string)GetValue(PathToSetupProperty); }
            set { SetValue(PathToSetupProperty, value); }
        }

        /// <summary>
        /// True until CheckExistsPage finds an earlier install; that install's folder cannot be
        /// changed.
        /// </summary>
        public static readonly DependencyProperty PathToSetupIsNullProperty = DependencyProperty.Register("PathToSetupIsNull", typeof(bool),
        typeof(InstallPage), new PropertyMetadata(true));

        public bool PathToSetupIsNull
        {
            get { return (bool)GetValue(PathToSetupIsNullProperty); }
            set { SetValue(PathToSetupIsNullProperty, value); }
        }

        /// <summary>
        /// A new install is offered a folder under Program Files; a repair gets back the setup
        /// kind that CopyPage stored in Setup.txt.
        /// </summary>
        public async Task CheckData()
        {
            if (PathToSetupIsNull)
            {
                // A folder already in PathToSetup is kept, so coming back to this page does not
                // overwrite the user's choice.
                if (string.IsNullOrEmpty(PathToSetup))
                {
                    // Example: with Program Files at C:\Program Files this gives C:\Program
                    // Files\TortaRex.
                    PathToSetup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "TortaRex");
                }
                return;
            }
            // A failed read leaves the radio buttons as they are.
            var kind = await App.MainWindow.LoadFileData("Setup.txt");
            if (kind.IsSuccess)
            {
                // A Body that matches none of the three strings leaves all three buttons
                // unchecked.
                rdoSingle.IsChecked = kind.Body == "Single";
                rdoNetworkServer.IsChecked = kind.Body == "Server";
                rdoNetworkClient.IsChecked = kind.Body == "Client";
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            App.PathToSetup = PathToSetup;
            // Unset buttons count as unchecked; any choice other than Single is a network setup,
            // with server and client each read from its own button.
            App.IsSingleSetup = StringHelper.GetValue(rdoSingle.IsChecked);
            App.IsNetworkSetup = !App.IsSingleSetup;
            App.Network_IsServer = StringHelper.GetValue(rdoNetworkServer.IsChecked);
            App.Network_IsClient = StringHelper.GetValue(rdoNetworkClient.IsChecked);
            App.MainWindow.CurrentPage = CurrentPageEnum.ReadyToInstall;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
