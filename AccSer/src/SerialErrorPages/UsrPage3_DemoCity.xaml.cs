/*
 * Fills the demo form's province and city lists from the server and sends the completed user to
 * CreateDemo. Start must run first: it keeps the UserModel from the SMS step and loads the
 * provinces. Choosing a province clears the city list and reloads it. Next copies the form into
 * that same user, and on success saveSerial stores the returned serial and moves on.
 */
using AccSer.Api;
using AccSer.Models;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Last step of the demo request: name, company, province and city, then CreateDemo.
    /// </summary>
    public partial class UsrPage3_DemoCity : SerialPageBase
    {
        private UserModel user;

        public UsrPage3_DemoCity()
        {
            InitializeComponent();
        }

        public async Task Start(UserModel user)
        {
            this.user = user;
            BusyState.ShowBusy();
            var result = await new StateService().CallApiGetAllAsync("", 1, "");
            BusyState.Dismiss();
            // On failure checkResult shows the error, and the province list keeps whatever it held
            // before.
            if (checkResult(result))
            {
                cmbState.ItemsSource = result.ListItems;
            }
        }

        private async void cmbState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The city list is cleared first, so a city from the previous province cannot stay
            // selectable while the new list loads or after loading fails; a cleared selection also
            // ends here.
            cmbCity.ItemsSource = null;
            if (cmbState.SelectedItem is StateModel state)
            {
                BusyState.ShowBusy();
                // The chosen province's Id is sent as the filter's Id.
                var result = await new CityService().CallApiGetAllAsync("Page", new FilterModel<CityModel>() { Id = state.Id });
                BusyState.Dismiss();
                if (checkResult(result))
                {
                    cmbCity.ItemsSource = result.ListItems;
                }
            }
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (!gridForm.IsValid())
            {
                return;
            }
            // The user object kept by Start is filled in, so the mobile number, captcha and SMS
            // data from earlier steps are sent with it.
            user.DisplayName = txtDisplayName.Text;
            user.CompanyName = txtCompanyName.Text;
            user.CityId = ((CityModel)cmbCity.SelectedItem).Id;
            BusyState.ShowBusy("در حال ایجاد نسخه آزمایشی");
            var result = await new SerialService().CreateDemo(user);
            BusyState.Dismiss();
            if (checkResult(result))
            {
                await saveSerial(result.Item);
            }
        }
    }
}
