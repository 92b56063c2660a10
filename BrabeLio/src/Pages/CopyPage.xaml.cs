using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for CopyPage.xaml
    /// </summary>
    public partial class CopyPage : UserControl
    {
        public CopyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the installer's App folder into the App folder under PathToSetup, lists the copied
        /// files in Files.txt for DeleteFilesPage and the setup kind in Setup.txt for a repair, then
        /// writes the install path that CheckExistsPage reads and the entry that starts the
        /// uninstall. A network client goes on to choose its server, the others to InstallSql.
        /// </summary>
        public async Task CheckData()
        {
            try
            {
                var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App");
                var target = Path.Combine(App.PathToSetup, "App");
                var files = new List<string>();
                await Task.Run(() =>
                {
                    foreach (var item in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                    {
                        var n = Path.Combine(target, Path.GetRelativePath(source, item));
                        // Database files of an earlier install hold its data and are kept.
                        if (File.Exists(n) && (n.EndsWith(".mdf", StringComparison.OrdinalIgnoreCase) || n.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(n));
                        File.Copy(item, n, true);
                        files.Add(n);
                    }
                });
                var save = await App.MainWindow.SaveFileData("Files.txt", files);
                if (save.IsSuccess)
                {
                    save = await App.MainWindow.SaveFileData("Setup.txt", App.IsSingleSetup ? "Single" : App.Network_IsServer ? "Server" : "Client");
                }
                if (!save.IsSuccess)
                {
                    throw new Exception(save.ErrorMessage);
                }

                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\TortaRex"))
                {
                    rk.SetValue("Path", App.PathToSetup);
                }
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TortaRex"))
                {
                    rk.SetValue("DisplayName", "TortaRex");
                    rk.SetValue("UninstallString", "\"" + Environment.ProcessPath + "\" uninstall");
                }
            }
            catch (Exception ex)
            {
                App.MainWindow.ShowErrorCopyPage(ex);
                return;
            }
            App.MainWindow.CurrentPage = App.IsNetworkSetup && App.Network_IsClient ? CurrentPageEnum.ConnectionString : CurrentPageEnum.InstallSql;
        }
    }
}
