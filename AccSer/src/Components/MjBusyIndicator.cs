/*
 * A ContentControl that exposes a BusyState view model, with ShowBusy and Dismiss setting its
 * IsBusy flag on or off.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccSer.Components
{
    public class MjBusyIndicator : ContentControl
    {
        /// <summary>
        /// The default instance is made once, at registration, and is shared by every control that
        /// never sets BusyState, so ShowBusy on one such control affects all of them.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty = DependencyProperty.Register("BusyState", typeof(Helper.BusyIndicatorViewModel), typeof(MjBusyIndicator), new PropertyMetadata(new Helper.BusyIndicatorViewModel()));
        public Helper.BusyIndicatorViewModel BusyState
        {
            get { return (Helper.BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        public void ShowBusy()
        {
            this.BusyState.IsBusy = true;
            
        }

        public void Dismiss()
        {
            this.BusyState.IsBusy = false;
        }

    }
}
