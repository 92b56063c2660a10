/*
 * Provides the loading page: bindable ActionTitle and ActionValue properties for progress text and
 * a number, plus a busy indicator switched on when the control loads. As a wizard page, its check
 * always succeeds.
 */
using AccSer.Helper;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.InnerPages
{
    /// <summary>
    /// Interaction logic for UsrLoading.xaml
    /// </summary>
    public partial class UsrLoading : UserControl, Helper.IWizardPage
    {
        public UsrLoading()
        {
            InitializeComponent();
            // Loaded can fire again each time the control re-enters the visual tree, so ShowBusy
            // may be called more than once.
            this.Loaded += UsrLoading_Loaded;
        }

        private void UsrLoading_Loaded(object sender, RoutedEventArgs e)
        {
            this.BusyState.ShowBusy();
        }

        public static readonly DependencyProperty ActionTitleProperty =
        DependencyProperty.Register("ActionTitle", typeof(string), typeof(UsrLoading),
        new PropertyMetadata(""));

        public string ActionTitle
        {
            get { return (string)GetValue(ActionTitleProperty); }
            set { SetValue(ActionTitleProperty, value); }
        }

        public static readonly DependencyProperty ActionValueProperty =
        DependencyProperty.Register("ActionValue", typeof(int), typeof(UsrLoading),
        new PropertyMetadata(0));

        public int ActionValue
        {
            get { return (int)GetValue(ActionValueProperty); }
            set { SetValue(ActionValueProperty, value); }
        }

        /// <summary>
        /// As with the other pages, the default BusyIndicatorViewModel is a single instance shared
        /// by all instances that keep the default.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel), typeof(UsrLoading), new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        /// <summary>
        /// There is nothing to await, so this method completes synchronously with success.
        /// </summary>
        public async Task<Helper.ErrorExceptionResult> CheckData()
        {            
            return new Helper.ErrorExceptionResult() { IsSuccess = true };
        }
    }
}
