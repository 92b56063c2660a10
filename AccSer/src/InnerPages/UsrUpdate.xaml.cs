using AccSer.Api;
using AccSer.Helper;
using AccSer.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.InnerPages
{
    /// <summary>
    /// Interaction logic for UsrUpdate.xaml
    /// </summary>
    public partial class UsrUpdate : UserControl, Helper.IWizardPage
    {
        /// <summary>
        /// Raised when the user skips the update.
        /// </summary>
        public event EventHandler CancelClick;

        public UsrUpdate()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty UpdateProperty =
            DependencyProperty.Register("Update", typeof(UpdateModel), typeof(UsrUpdate), new PropertyMetadata(null));

        public UpdateModel Update
        {
            get { return (UpdateModel)GetValue(UpdateProperty); }
            set { SetValue(UpdateProperty, value); }
        }

        /// <summary>
        /// Compares the server's newest version with AppVersion.txt, which ClientUpdator writes. A
        /// newer version shows this page and stops the chain; no answer from the server lets it go on.
        /// </summary>
        public async Task<ErrorExceptionResult> CheckData()
        {
            var versionFile = await App.MainForm.LoadFileData("AppVersion.txt");
            if (versionFile.IsSuccess && int.TryParse(versionFile.Body?.Trim(), out int version))
            {
                App.AppVersion = version;
            }

            var result = await new UpdateService().CheckUpdateAsync();
            if (result.IsSuccess && result.Item != null && result.Item.Version > App.AppVersion)
            {
                Update = result.Item;
                // A forced update cannot be skipped.
                btnCancel.Visibility = Update.HasForce ? Visibility.Collapsed : Visibility.Visible;
                App.MainForm.ChangeChildToShow(CurrentWindowState.Update);
                return new ErrorExceptionResult() { IsSuccess = false };
            }
            return new ErrorExceptionResult() { IsSuccess = true };
        }

        #region Events
        /// <summary>
        /// ClientUpdator downloads and installs the new version, so this program closes.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientUpdator.exe"));
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                App.MainForm.ShowErrorPage("برنامه بروزرسانی اجرا نشد" + Environment.NewLine + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
