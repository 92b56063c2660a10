/*
 * Hosts the serial-registration sub-pages and validates the stored serial. The constructor gives
 * eight child pages one shared busy state and a back-reference to this control, then registers
 * them in gridChildrn so ShowChild can switch between them. CheckData decrypts AcSer.Dbx with the
 * device id and requires a detail entry for this device. If the serial service and device login
 * answer, it refreshes the serial from the server and saves it when it changed. A serial that
 * survives these checks fills SerialInformation and App.Serial; otherwise the main form switches
 * to the Serial page and the check fails.
 */
using AccSer.Api;
using AccSer.Helper;
using AccSer.Models;
using AccSer.SerialErrorPages;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.InnerPages
{
    /// <summary>
    /// Interaction logic for UsrSerial.xaml
    /// </summary>
    public partial class UsrSerial : UserControl, Helper.IWizardPage
    {
        public UsrSerial()
        {
            InitializeComponent();
            // initializeChilds needs gridChildrn from InitializeComponent; the child page
            // properties already exist because property initializers run before the constructor
            // body.
            initializeChilds();
        }

        // Using a DependencyProperty as the backing store for BusyState.
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel), typeof(UsrSerial), new PropertyMetadata(new BusyIndicatorViewModel()));


        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        private void initializeChilds()
        {
            // Every child gets the same BusyState instance, so a busy state set from one page
            // shows on all of them.
            selectPage.BusyState = this.BusyState;
            demoMobilePage.BusyState = this.BusyState;
            demoCityPage.BusyState = this.BusyState;
            enterSerialPage.BusyState = this.BusyState;
            findSerialPage.BusyState = this.BusyState;
            findSerialListPage.BusyState = this.BusyState;
            congPage.BusyState = this.BusyState;
            enterSmsPage.BusyState = this.BusyState;

            selectPage.ParentCtrl = this;
            demoMobilePage.ParentCtrl = this;
            demoCityPage.ParentCtrl = this;
            enterSerialPage.ParentCtrl = this;
            findSerialPage.ParentCtrl = this;
            findSerialListPage.ParentCtrl = this;
            congPage.ParentCtrl = this;
            enterSmsPage.ParentCtrl = this;

            // Each page must be registered here before ShowChild can display it.
            this.gridChildrn.ItemsToShow.Add(selectPage);
            this.gridChildrn.ItemsToShow.Add(demoMobilePage);
            this.gridChildrn.ItemsToShow.Add(demoCityPage);
            this.gridChildrn.ItemsToShow.Add(enterSerialPage);
            this.gridChildrn.ItemsToShow.Add(findSerialPage);
            this.gridChildrn.ItemsToShow.Add(findSerialListPage);
            this.gridChildrn.ItemsToShow.Add(congPage);
            this.gridChildrn.ItemsToShow.Add(enterSmsPage);
        }

        public void ShowChild(FrameworkElement element)
        {
            gridChildrn.ShowChild(element);
        }

        public UsrPage1_Select selectPage { get; set; } = new UsrPage1_Select();
        public UsrPage2_DemoMobile demoMobilePage { get; set; } = new UsrPage2_DemoMobile();
        public UsrPage3_DemoCity demoCityPage { get; set; } = new UsrPage3_DemoCity();
        public UsrPage3_EnterSerial enterSerialPage { get; set; } = new UsrPage3_EnterSerial();
        public UsrPage5_FindSerialMobile findSerialPage { get; set; } = new UsrPage5_FindSerialMobile();
        public UsrPage6_FindSerialList findSerialListPage { get; set; } = new UsrPage6_FindSerialList();
        public UsrPage7_Cong congPage { get; set; } = new UsrPage7_Cong();
        public UsrPage8_EnterSmsValue enterSmsPage { get; set; } = new UsrPage8_EnterSmsValue();


        public SerialModel Serial { get; set; }
        public SerialInformation SerialInformation { get; set; }

        public async System.Threading.Tasks.Task<Helper.ErrorExceptionResult> CheckData()
        {
            //read user data from file
            var dataResult = await App.MainForm.LoadFileData("AcSer.Dbx");
            if (!dataResult.IsSuccess)
            {
                // An empty error message is taken as "no serial file yet" and leads to serial
                // entry; a non-empty one is a read failure and goes to the error page.
                if (String.IsNullOrEmpty(dataResult.ErrorMessage))
                {
                    App.MainForm.ChangeChildToShow(CurrentWindowState.Serial);
                    return new Helper.ErrorExceptionResult { IsSuccess = false };
                }
                else
                {
                    App.MainForm.ShowErrorPage("فایل سریال برنامه واکشی نشد" + Environment.NewLine + dataResult.ErrorMessage);
                    return new Helper.ErrorExceptionResult { IsSuccess = false };
                }
            }

            bool serialIsLoaded = false;
            try
            {
                // The file is decrypted with App.DeviceId as the key; if decryption or parsing
                // throws, the catch below deletes the file and the check fails.
                var jsonValue = StringHelper.DecryptString(dataResult.Body, App.DeviceId);
                Serial = StringHelper.ToObject<SerialModel>(jsonValue);

                if (Serial.SerialDetails == null || Serial.SerialDetails.Count == 0)
                {
                    App.MainForm.DeleteFileData("AcSer.Dbx");
                    Serial = null;
                }
                else
                {
                    // A serial with details is kept only if at least one detail's UniqueDeviceId
                    // equals this device's id.
                    if (Serial.SerialDetails.Any(x => x.UniqueDeviceId == App.DeviceId) == false)
                    {
                        App.MainForm.DeleteFileData("AcSer.Dbx");
                        Serial = null;
                    }
                }

                if (Serial != null)
                {
                    // The flag is set before any server contact, so if the ping or device login
                    // doesn't succeed, the local serial is still accepted.
                    serialIsLoaded = true;

                    //Check serial is valid on server
                    SerialService serialService = new SerialService();
                    var serialConnectionResult = await serialService.PingAsync();
                    if (serialConnectionResult)
                    {
                        UserService userService = new UserService();
                        var deviceLoginResult = await userService.DeviceLogin();
                        if (deviceLoginResult.IsSuccess)
                        {
                            var getSerialResult = await serialService.GetSerial(Serial);
                            if (getSerialResult.IsSuccess && getSerialResult.Item != null)
                            {
                                var serverDateResult = await serialService.ServerDateAsync();
                                // Local and server copies are compared by their JSON form; only
                                // when they differ is the server copy adopted and written back
                                // encrypted.
                                if (StringHelper.ToJson(Serial) != StringHelper.ToJson(getSerialResult.Item))
                                {
                                    Serial = getSerialResult.Item;
                                    // IsExpired is set only with a server date: an expiry equal to
                                    // or before the server date counts as expired.
                                    if (Serial.ExpireDate.HasValue && serverDateResult.IsSuccess && serverDateResult.Item != null)
                                        if (serverDateResult.Item.Date >= Serial.ExpireDate.Value)
                                            Serial.IsExpired = true;

                                    await App.MainForm.SaveFileData("AcSer.Dbx", StringHelper.EncryptString(StringHelper.ToJson(Serial), App.DeviceId));
                                }
                            }
                            // An explicit server failure discards the local serial and its file; a
                            // success with no item keeps the local serial unchanged.
                            if (getSerialResult.IsSuccess == false)
                            {
                                App.MainForm.DeleteFileData("AcSer.Dbx");
                                Serial = null;
                                serialIsLoaded = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception deletes the file, but serialIsLoaded keeps whatever value it had
                // reached, so an exception during the server calls still lets the local Serial
                // continue below.
                App.MainForm.DeleteFileData("AcSer.Dbx");
            }

            if (serialIsLoaded)
            {
                // Serial type 1 is checked against the local clock; when expired, it shows a
                // message and requests shutdown.
                if (Serial.LinkSerialTypeId == 1)
                {
                    if (Serial.ExpireDate.HasValue)
                    {
                        if (Serial.ExpireDate.Value < DateTime.Now)
                        {
                            StringHelper.ShowError("اعتبار نسخه آزمایشی به اتمام رسیده است", "");

                            // Shutdown is only requested; errors while switching to the Serial
                            // page are ignored, and execution continues to build SerialInformation
                            // and return success.
                            Application.Current.Shutdown();
                            try
                            {
                                App.MainForm.ChangeChildToShow(CurrentWindowState.Serial);
                            }
                            catch { }
                        }
                    }
                }

                // PackageId is always 1. For serial type 1 the limits are 150 for NumberOfPerson,
                // 2 for NumberOfUsers and 30 for NumberOfSanad; every other type gets 0 for these
                // three.
                SerialInformation = new Models.SerialInformation()
                {
                    NumberOfComputer = Serial.SessionCount,
                    PackageId = 1,
                    NumberOfPerson = Serial.LinkSerialTypeId == 1 ? 150 : 0,
                    NumberOfUsers = Serial.LinkSerialTypeId == 1 ? 2 : 0,
                    NumberOfSanad = Serial.LinkSerialTypeId == 1 ? 30 : 0,
                    ExpireMonthLengt = Serial.MonthLength,
                    SerialType = Serial.LinkSerialTypeId
                };

                // Publishing to App.Serial is what UsrExpireDate's check later reads.
                App.Serial = Serial;
                return new Helper.ErrorExceptionResult { IsSuccess = true };
            }


            // Reached when no serial was loaded or one was discarded.
            App.MainForm.ChangeChildToShow(CurrentWindowState.Serial);
            return new Helper.ErrorExceptionResult { IsSuccess = false };
        }
    }
}
