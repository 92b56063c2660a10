/*
 * Final page: its start button tries to launch AccSer.exe from the App subfolder of the setup path
 * and ignores any launch failure. Both buttons then shut the application down, and CheckData does
 * nothing.
 */
using BrabeLio.Helper;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for CongPage.xaml
    /// </summary>
    public partial class CongPage : UserControl
    {
        public CongPage()
        {
            InitializeComponent();
        }

        public async Task CheckData()
        {
            
        }

        private void btnStartSetup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var nMain = Path.Combine(App.PathToSetup, "App\\AccSer.exe");
                Process.Start(nMain);
            }
            catch { }
            // Shutdown runs whether or not the launch succeeded.
            Application.Current.Shutdown();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
