using System.Windows;

namespace AccSer.Components
{
    /// <summary>
    /// Message dialog shown for a WpfErrorDialogModel; ShowDialog returns true for the yes button.
    /// </summary>
    public partial class WpfErrorDialog : Window, IMessageBoxShow
    {
        public WpfErrorDialog(WpfErrorDialogModel model)
        {
            InitializeComponent();
            this.Model = model;
        }

        public WpfErrorDialogModel Model
        {
            get { return (WpfErrorDialogModel)DataContext; }
            set { DataContext = value; }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
