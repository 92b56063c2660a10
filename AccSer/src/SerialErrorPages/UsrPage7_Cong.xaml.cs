using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// The serial is saved: the check chain goes on from the serial check.
    /// </summary>
    public partial class UsrPage7_Cong : SerialPageBase
    {
        public UsrPage7_Cong()
        {
            InitializeComponent();
        }

        private async void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            App.MainForm.ChangeChildToShow(CurrentWindowState.Loading);
            await App.MainForm.CheckDataContinue();
        }
    }
}
