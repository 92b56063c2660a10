/*
 * First wizard page: it looks up an existing install path in the registry after a delay. When a
 * non-empty path is found, it stores the path in App and on the install page, switches App into
 * repair mode and sets AlreadyInstalled. Otherwise it moves straight to the install page. From the
 * found state, the buttons move to the install page, move to file deletion after confirmation, or
 * shut down.
 */
using BrabeLio.Components;
using BrabeLio.Helper;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for CheckExistsPage.xaml
    /// </summary>
    public partial class CheckExistsPage : UserControl
    {
        public CheckExistsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default BusyIndicatorViewModel is created once in the metadata, so every
        /// CheckExistsPage shares that instance unless BusyState is assigned.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty = DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel),
        typeof(CheckExistsPage), new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        public static readonly DependencyProperty AlreadyInstalledProperty = DependencyProperty.Register("AlreadyInstalled", typeof(bool),
        typeof(CheckExistsPage), new PropertyMetadata(false));

        public bool AlreadyInstalled
        {
            get { return (bool)GetValue(AlreadyInstalledProperty); }
            set { SetValue(AlreadyInstalledProperty, value); }
        }

        /// <summary>
        /// Reads "Path" under SOFTWARE\Microsoft\Windows\CurrentVersion\TortaRex in HKLM. The keys
        /// are opened writable and the subkey is created if missing, so this needs write access to
        /// HKLM and leaves an empty key on first run. A missing parent key throws. Any error
        /// reading the value returns "".
        /// </summary>
        private string GetInstallPath()
        {
            using RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion", true);
            if (rk == null)
            {
                throw new Exception("Uninstall registry key not found.");
            }
            try
            {
                using RegistryKey regKey = rk.OpenSubKey("TortaRex", true) ?? rk.CreateSubKey("TortaRex");
                var val = regKey.GetValue("Path");
                return val == null ? "" : val.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Shows the busy indicator and schedules checkExists for five seconds later without
        /// awaiting it. The returned task therefore completes at once.
        /// </summary>
        public async Task CheckData()
        {
            BusyState.ShowBusy();
            Future.Delay(TimeSpan.FromSeconds(5), checkExists);
        }

        /// <summary>
        /// Any exception, including the throw for a missing parent registry key, is swallowed and
        /// treated as not installed, so control falls through to the install page.
        /// </summary>
        private void checkExists()
        {
            try
            {
                var reval = GetInstallPath();
                if (!string.IsNullOrEmpty(reval))
                {
                    App.PathToSetup = reval;
                    // Passes the found path to the install page and clears its null flag.
                    App.MainWindow.installPage.PathToSetup = reval;
                    App.MainWindow.installPage.PathToSetupIsNull = false;
                    App.IsInRepaireMode = true;
                    BusyState.Dismiss();
                    AlreadyInstalled = true;
                    return;
                }
            }
            catch
            {
            }
            BusyState.Dismiss();
            App.MainWindow.CurrentPage = CurrentPageEnum.InstallPage;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void btnchange_Click(object sender, RoutedEventArgs e)
        {
            App.MainWindow.CurrentPage = CurrentPageEnum.InstallPage;
        }

        private void btnDeleteSetup_Click(object sender, RoutedEventArgs e)
        {
            // Deletion starts only after the user confirms the yes/no prompt.
            if (IMessageBoxShow.ShowYesNo("آیا از حذف نرم افزار مطمئن هستید?", "", "تایید", "انصراف"))
            {
                App.MainWindow.CurrentPage = CurrentPageEnum.DeleteFiles;
            }
        }
    }
}
