/*
 * Checks that the database can be reached. It reads a connection string from cnn.txt through the
 * main form and tries to open it. If that fails, it asks the shared database helper to test and
 * attach a database from the application's base directory. A missing, faulty or empty settings
 * file sends the user to the error page and stops the wizard. A connection that still can't be
 * made switches the main form to the Database page, where Retry reruns the main form's checks and
 * Cancel shuts the application down.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.InnerPages
{
    public enum EnumDatabasePages
    {
        ShowNotConnected,
        ShowFileUnknown
    }

    /// <summary>
    /// Interaction logic for UsrDatabase.xaml
    /// </summary>
    public partial class UsrDatabase : UserControl, Helper.IWizardPage
    {
        public UsrDatabase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to ShowNotConnected until something sets another value.
        /// </summary>
        public static readonly DependencyProperty CurPageProperty =
         DependencyProperty.Register("CurPage", typeof(EnumDatabasePages), typeof(UsrDatabase),
         new PropertyMetadata(EnumDatabasePages.ShowNotConnected));

        public EnumDatabasePages CurPage
        {
            get { return (EnumDatabasePages)GetValue(CurPageProperty); }
            set { SetValue(CurPageProperty, value); }
        }

        public async Task<Helper.ErrorExceptionResult> CheckData()
        {
            var data = await App.MainForm.LoadFileLines("cnn.txt");

            if (!data.IsSuccess)
            {
                if (string.IsNullOrEmpty(data.ErrorMessage))
                    App.MainForm.ShowErrorPage("فایل تنظیمات بانک اطلاعاتی یافت نشد");
                else
                    App.MainForm.ShowErrorPage("فایل تنظیمات بانک اطلاعاتی دارای خطا می باشد" + Environment.NewLine + data.ErrorMessage);
                // These settings-file failures set Continue to false explicitly, unlike the
                // connection failures below, which leave Continue unset and show the Database page
                // instead of the error page.
                return new Helper.ErrorExceptionResult() { IsSuccess = false, Continue = false };
            }

            if (data.ListItems == null || data.ListItems.Count == 0)
            {
                App.MainForm.ShowErrorPage("فایل تنظیمات بانک اطلاعاتی خالی است");
                return new Helper.ErrorExceptionResult() { IsSuccess = false, Continue = false };
            }

            try
            {
                // Only the first line of cnn.txt is used as the connection string; any further
                // lines are ignored.
                SqlConnection cnn = new SqlConnection(data.ListItems[0]);
                await cnn.OpenAsync();
                // The connection serves only as a probe: it is closed at once, and any exception
                // from building or opening it falls through to the attach attempt.
                cnn.Close();
                return new Helper.ErrorExceptionResult() { IsSuccess = true };
            }
            catch(Exception)
            {
                try
                {
                    // This fallback runs only when the stored connection string could not be
                    // opened; a failed result or an exception both end on the Database page.
                    var result = await ShareTools.Db.DatabaseHelper.TestAndAttachDatabaseByDefaultOnSetup(AppDomain.CurrentDomain.BaseDirectory);
                    if(!result.IsSuccess)
                    {
                        App.MainForm.ChangeChildToShow(CurrentWindowState.Database);
                        return new Helper.ErrorExceptionResult() { IsSuccess = false };
                    }
                    return new Helper.ErrorExceptionResult() { IsSuccess = true };
                }
                catch(Exception)
                {
                    App.MainForm.ChangeChildToShow(CurrentWindowState.Database);
                    return new Helper.ErrorExceptionResult() { IsSuccess = false };
                }
            }
        }

        private async void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            // The main form is put back on the Loading page before its whole check sequence runs
            // again, so this page is replaced while the checks run.
            App.MainForm.ChangeChildToShow(CurrentWindowState.Loading);
            await App.MainForm.CheckData();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
