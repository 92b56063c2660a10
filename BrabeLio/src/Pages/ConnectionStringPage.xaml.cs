/*
 * Lets the user pick a local SQL Server instance or a remote server address with credentials,
 * tests a connection to master, and then either attaches the application's database (local) or
 * writes connection-string files into the App folder under App.PathToSetup (server). Either way
 * the main window moves to CongPage. CheckData must be called first to show only the radio buttons
 * that fit the setup mode. Choosing local fills the instance list on first use. The start button
 * runs TestConnection, which shows BusyState during the async work and dismisses it when done.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using BrabeLio.Helper;
using ShareTools.Db;

namespace BrabeLio.Pages
{
    public partial class ConnectionStringPage : UserControl
    {
        /// <summary>
        /// The default BusyIndicatorViewModel comes from the property metadata, so it is one
        /// instance shared by every page that never sets its own value.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel), typeof(ConnectionStringPage),
                new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get => (BusyIndicatorViewModel)GetValue(BusyStateProperty);
            set => SetValue(BusyStateProperty, value);
        }
        public ConnectionStringPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously. A network client gets only the server
        /// option and a single or network-server setup gets only local. If none of these flags is
        /// set, both options stay visible.
        /// </summary>
        public async Task CheckData()
        {
            if (App.IsNetworkSetup && App.Network_IsClient)
            {
                rdoLocal.Visibility = Visibility.Collapsed;
                rdoServer.IsChecked = true;
            }

            if (App.IsSingleSetup || (App.IsNetworkSetup && App.Network_IsServer))
            {
                rdoServer.Visibility = Visibility.Collapsed;
                rdoLocal.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns early when the combo already has entries, so checking local again adds no
        /// duplicates.
        /// </summary>
        private void GetDataSources2()
        {
            if (cmbLocalInstance.Items.Count > 0)
                return;
            foreach (string item in DatabaseHelper.GetLocalDataSources())
            {
                cmbLocalInstance.Items.Add(item);
            }
        }

        /// <summary>
        /// When local is chosen, cmbLocalInstance must have a selected item, or
        /// SelectedItem.ToString() throws.
        /// </summary>
        private async Task AttachDatabase(bool showError)
        {
            BusyState.ShowBusy();
            string cnString = "";
            if (StringHelper.GetValue(rdoLocal.IsChecked))
            {
                cnString = DatabaseHelper.GetConnectionString(cmbLocalInstance.SelectedItem.ToString(), "master", txtUsername.Text, txtPwd.Text, true);
            }
            else
            {
                cnString = DatabaseHelper.GetConnectionString(txtServerIp.Text, "master", txtUsername.Text, txtPwd.Text, true);
            }

            var result = await DatabaseHelper.AttachDatabase(cnString, System.IO.Path.Combine(App.PathToSetup, "App"));
            // The error is shown only when the attach failed and showError is true. In every other
            // case the page navigates to CongPage.
            if (!result.IsSuccess & showError)
            {
                StringHelper.ShowError(result.ErrorMessage, "");
            }
            else
            {
                App.MainWindow.CurrentPage = CurrentPageEnum.CongPage;
            }
            BusyState.Dismiss();
        }

        private async Task TestConnection()
        {
            // Nothing runs, not even the busy indicator, while the form fails validation.
            if (!gridValidator.IsValid())
            {
                return;
            }

            BusyState.ShowBusy();
            string cnnString = "";
            if (StringHelper.GetValue(rdoLocal.IsChecked))
            {
                cnnString = DatabaseHelper.GetConnectionString(cmbLocalInstance.SelectedItem.ToString(), "master", txtUsername.Text, txtPwd.Text, true);
            }
            else
            {
                cnnString = DatabaseHelper.GetConnectionString(txtServerIp.Text, "master", txtUsername.Text, txtPwd.Text, false);
            }

            // The master connection string is displayed before it is checked, so it stays visible
            // if the check fails.
            txtCnnShow.Text = cnnString;
            var result = await DatabaseHelper.CheckConnectionString(cnnString);
            if (!result.IsSuccess)
            {
                StringHelper.ShowError(result.ErrorMessage, "");
                // Dismissed here because the return skips the Dismiss at the end.
                BusyState.Dismiss();
                return;
            }

            if (StringHelper.GetValue(rdoLocal.IsChecked))
            {
                // AttachDatabase shows and dismisses BusyState itself and handles navigation.
                // Dismiss is then called a second time at the end of this method.
                await AttachDatabase(true);
            }
            else
            {
                // Server path: no attach. Connection strings for MainIRDB are saved for the
                // application instead.
                string cnn = "";
                string cnn2 = "";
                if (StringHelper.GetValue(rdoLocal.IsChecked))
                {
                    cnn = DatabaseHelper.GetConnectionString(cmbLocalInstance.SelectedItem.ToString(), "MainIRDB", txtUsername.Text, txtPwd.Text, true);
                }
                else
                {
                    cnn = DatabaseHelper.GetConnectionString(txtServerIp.Text, "MainIRDB", txtUsername.Text, txtPwd.Text, false);
                }

                if (StringHelper.GetValue(rdoLocal.IsChecked))
                {
                    cnn2 = DatabaseHelper.GetConnectionString(cmbLocalInstance.SelectedItem.ToString(), "MainIRDB", txtUsername.Text, txtPwd.Text, true);
                }
                else
                {
                    cnn2 = DatabaseHelper.GetConnectionString(txtServerIp.Text, "MainIRDB", txtUsername.Text, txtPwd.Text, false);
                }

                // cnn.txt gets both strings as a list. MasterCS.txt gets the master string with
                // OLE DB provider settings put in front of it.
                DatabaseHelper.SaveConnectionString(System.IO.Path.Combine(App.PathToSetup, "App"), new List<string> { cnn, cnn2 }, "cnn.txt");
                DatabaseHelper.SaveConnectionString(System.IO.Path.Combine(App.PathToSetup, "App"), "Provider=SQLOLEDB.1;Persist Security Info=True;" + cnnString, "MasterCS.txt");
                App.MainWindow.CurrentPage = CurrentPageEnum.CongPage;
            }
            BusyState.Dismiss();
        }
        private void rdoServer_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void MjTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void rdoLocal_Checked(object sender, RoutedEventArgs e)
        {
            // Instances are loaded only the first time local is selected.
            if (cmbLocalInstance.Items.Count == 0)
            {
                GetDataSources2();
            }
        }

        private async void btnStartSetup_Click(object sender, RoutedEventArgs e)
        {
            await TestConnection();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this page.
            Application.Current.Shutdown();
        }
    }
}
