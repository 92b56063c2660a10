using BrabeLio.Components;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for DeleteFilesPage.xaml
    /// </summary>
    public partial class DeleteFilesPage : UserControl
    {
        public DeleteFilesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Deletes the files CopyPage listed in Files.txt and the two registry keys it wrote, then
        /// ends the program. Started with "uninstall", the install path comes from the registry.
        /// A file that cannot be deleted (an attached database) is left in place.
        /// </summary>
        public async Task CheckData()
        {
            try
            {
                if (string.IsNullOrEmpty(App.PathToSetup))
                {
                    using RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\TortaRex");
                    App.PathToSetup = rk?.GetValue("Path")?.ToString();
                }
                var files = await App.MainWindow.LoadFileLines("Files.txt");
                if (!files.IsSuccess && files.ErrorMessage != null)
                {
                    throw new Exception(files.ErrorMessage);
                }
                await Task.Run(() =>
                {
                    foreach (var item in files.ListItems ?? new List<string>())
                    {
                        try
                        {
                            File.Delete(item);
                        }
                        catch { }
                    }
                });
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\TortaRex", false);
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TortaRex", false);
                MessageBox.Show("نرم افزار حذف شد");
            }
            catch (Exception ex)
            {
                IMessageBoxShow.ShowError("خطا در حذف نرم افزار" + Environment.NewLine + ex.Message);
            }
            Application.Current.Shutdown();
        }
    }
}
