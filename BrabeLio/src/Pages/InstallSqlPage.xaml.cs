using ShareTools.Db;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace BrabeLio.Pages
{
    /// <summary>
    /// Interaction logic for InstallSqlPage.xaml
    /// </summary>
    public partial class InstallSqlPage : UserControl
    {
        public InstallSqlPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Installs the SQLSHH instance from the installer's Sql folder unless it is already there,
        /// then attaches the databases with the default sa login. A failed install goes to the
        /// error page; a failed attach lets the user choose the server on ConnectionStringPage.
        /// </summary>
        public async Task CheckData()
        {
            try
            {
                var sources = await Task.Run(DatabaseHelper.GetLocalDataSources);
                if (!sources.Exists(x => x.Equals(".\\SQLSHH", StringComparison.OrdinalIgnoreCase)))
                {
                    var setup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sql\\setup.exe");
                    var args = "/QS /ACTION=Install /FEATURES=SQLEngine /INSTANCENAME=SQLSHH /SECURITYMODE=SQL /SAPWD=\"" + DatabaseHelper.DefaultPwd
                        + "\" /SQLSYSADMINACCOUNTS=\"BUILTIN\\Administrators\" /TCPENABLED=1 /IACCEPTSQLSERVERLICENSETERMS";
                    using var process = Process.Start(new ProcessStartInfo(setup, args) { UseShellExecute = false });
                    await process.WaitForExitAsync();
                    if (process.ExitCode != 0)
                    {
                        throw new Exception("SQL Server setup exit code " + process.ExitCode);
                    }
                }
            }
            catch (Exception ex)
            {
                App.MainWindow.ShowErrorSqlPage(ex);
                return;
            }
            var result = await DatabaseHelper.TestAndAttachDatabaseByDefaultOnSetup(Path.Combine(App.PathToSetup, "App"));
            App.MainWindow.CurrentPage = result.IsSuccess ? CurrentPageEnum.CongPage : CurrentPageEnum.ConnectionString;
        }
    }
}
