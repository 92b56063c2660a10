/*
 * A launcher window that runs a chain of startup checks, shows one child page at a time, and then
 * starts the accounting programs. On the first load, CheckData computes a hardware-based device id
 * and then asks the database, update, serial and expiry-date pages to check in turn. Any failed
 * check ends the chain early. The CurState dependency property decides which page gridChildrens
 * shows. The retry and update-cancel handlers resume the chain at a stage chosen from the loading
 * page's step number. Helper methods read and write UTF-8 text files in the application's base
 * directory.
 */
namespace AccSer
{
    using AccSer.Helper;
    using AccSer.InnerPages;
    using HardwareInformation;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    public partial class MainForm : Window
    {
        /// <summary>
        /// Loaded can be raised more than once for a window, so this flag limits the check chain to
        /// the first time.
        /// </summary>
        private bool isFirstLoaded = true;
        /// <summary>
        /// Each page is created once and reused. initializePages registers these instances, and
        /// changeState switches between the same objects.
        /// </summary>
        private UsrLoading loadingPage = new UsrLoading();
        private UsrDatabase databasePage = new UsrDatabase();
        private UsrUpdate updatePage = new UsrUpdate();
        private UsrSerial serialPage = new UsrSerial();
        private UsrError errorPage = new UsrError();
        private UsrExpireDate expireDatePage = new UsrExpireDate();
        /// <summary>
        /// The pages are wired before Loaded is subscribed, and the instance is published through
        /// App.MainForm for static access.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
            this.initializePages();
            this.Loaded += this.MainForm_Loaded;
            App.MainForm = this;
        }

        private void MainForm_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirstLoaded)
            {
                isFirstLoaded = false;
                // CheckData is not awaited here. It is handed to Future.Delay with a one-second
                // span and this window's Dispatcher.
                Future.Delay(TimeSpan.FromSeconds(1), async () =>
                {
                    await CheckData();
                }, this.Dispatcher);
            }
        }
        /// <summary>
        /// Hooks the update page's cancel and the error page's retry so they resume the chain, then
        /// adds all six pages to gridChildrens.ItemsToShow.
        /// </summary>
        private void initializePages()
        {
            this.updatePage.CancelClick += this.UpdatePage_CancelClick;
            this.errorPage.OnRetry += this.ErrorPage_OnRetry;

            gridChildrens.ItemsToShow.Add(loadingPage);
            gridChildrens.ItemsToShow.Add(updatePage);
            gridChildrens.ItemsToShow.Add(databasePage);
            gridChildrens.ItemsToShow.Add(serialPage);
            gridChildrens.ItemsToShow.Add(errorPage);
            gridChildrens.ItemsToShow.Add(expireDatePage);
        }

        internal void ShowAgain()
        {
        }

        /// <summary>
        /// ActionValue is the step that the chain reached: 1 device id, 2 database, 3 update, 4
        /// serial, 5 expiry date. A failure at step 3 or earlier reruns everything from the
        /// hardware id onward. A failure at 4 or 5 resumes at the serial check and skips the
        /// database and update stages. For example, ActionValue 4 leads to CheckDataContinue.
        /// </summary>
        private async void ErrorPage_OnRetry(object sender, EventArgs e)
        {
            this.CurState = CurrentWindowState.Loading;
            if (this.loadingPage.ActionValue <= 3)
            {
                await this.CheckData();
            }
            else
            {
                await this.CheckDataContinue();
            }
        }

        /// <summary>
        /// The file name is resolved against the base directory. Every exception is swallowed, so
        /// the caller cannot tell whether a file existed or was removed.
        /// </summary>
        internal void DeleteFileData(string v)
        {
            try
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, v));
            }
            catch
            {
            }
        }

        #region Dependency Propertys

        /// <summary>
        /// Assigning a new value runs onCurStateChanged and then changeState. The default is
        /// Loading. WPF runs the callback only when the value actually changes, so assigning the
        /// current state again does not call ShowChild again.
        /// </summary>
        public CurrentWindowState CurState
        {
            get { return (CurrentWindowState)GetValue(CurStateProperty); }
            set { SetValue(CurStateProperty, value); }
        }
        public static readonly DependencyProperty CurStateProperty =
            DependencyProperty.Register(
                nameof(CurState),
                typeof(CurrentWindowState),
                typeof(MainForm),
                new PropertyMetadata(CurrentWindowState.Loading, onCurStateChanged)
            );
        /// <summary>
        /// d is the MainForm that owns the property. The as-cast with ?. does nothing for any other
        /// object.
        /// </summary>
        private static void onCurStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MainForm)?.changeState();
        }
        /// <summary>
        /// Each of the six states maps to exactly one page. A value outside these cases leaves the
        /// current page on screen.
        /// </summary>
        private void changeState()
        {
            switch (this.CurState)
            {
                case CurrentWindowState.Loading:
                    {
                        this.gridChildrens.ShowChild(loadingPage);
                        break;
                    }
                case CurrentWindowState.Error:
                    {
                        this.gridChildrens.ShowChild(errorPage);
                        break;
                    }
                case CurrentWindowState.Update:
                    {
                        this.gridChildrens.ShowChild(updatePage);
                        break;
                    }
                case CurrentWindowState.Serial:
                    {
                        this.gridChildrens.ShowChild(serialPage);
                        break;
                    }
                case CurrentWindowState.Database:
                    {
                        this.gridChildrens.ShowChild(databasePage);
                        break;
                    }
                case CurrentWindowState.ExpireDate:
                    {
                        this.gridChildrens.ShowChild(expireDatePage);
                        break;
                    }
            }
        }

        #endregion
        /// <summary>
        /// Steps 1 to 3. Each stage returns a result, and when IsSuccess is false the chain stops
        /// here without changing the page itself. The Persian strings are the status titles shown
        /// on the loading page.
        /// </summary>
        public async Task CheckData()
        {
            await this.LoadDeviceId();
            loadingPage.ActionTitle = "چک کردن بانک اطلاعاتی";
            loadingPage.ActionValue = 2;
            var rs = await this.databasePage.CheckData();
            if (!rs.IsSuccess)
            {
                return;
            }
            loadingPage.ActionTitle = "چک کردن نسخه جدید";
            loadingPage.ActionValue = 3;
            rs = await this.updatePage.CheckData();
            if (!rs.IsSuccess)
            {
                return;
            }
            await CheckDataContinue();
        }

        /// <summary>
        /// Steps 4 and 5. Step 5 sets no new ActionTitle, so the serial-check title stays visible
        /// during the expiry check. ExecuteAccounting runs only when both checks succeed.
        /// </summary>
        public async Task CheckDataContinue()
        {
            loadingPage.ActionTitle = "چک کردن سریال نرم افزار";
            loadingPage.ActionValue = 4;
            var rs = await this.serialPage.CheckData();
            if (!rs.IsSuccess)
            {
                return;
            }
            loadingPage.ActionValue = 5;
            rs = await this.expireDatePage.CheckData();
            if (!rs.IsSuccess)
            {
                return;
            }

            this.ExecuteAccounting();
        }
        /// <summary>
        /// Does nothing, and leaves the window open, when SerialInformation is null.
        /// SerialInformation.ToString() is the command-line argument for both accounting programs.
        /// Each Process.Start failure is swallowed, so the later launches still run and the window
        /// still closes.
        /// </summary>
        public void ExecuteAccounting()
        {
            if (this.serialPage.SerialInformation != null)
            {
                // acc.exe runs only for AccAndOnline or AccOnly, while accounting.exe below runs for
                // every status.
                if (this.serialPage.Serial.OnlineStatus == Models.OnlineStatus.AccAndOnline || this.serialPage.Serial.OnlineStatus == Models.OnlineStatus.AccOnly)
                {
                    try
                    {
                        // acc.exe gets the base directory as its working directory and loads the
                        // user profile. The accounting.exe launch below sets neither.
                        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acc.exe"), this.serialPage.SerialInformation.ToString())
                        {
                            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                            LoadUserProfile = true,
                        };
                        Process.Start(info);
                    }
                    catch
                    {
                    }
                }
                try
                {
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounting.exe"), this.serialPage.SerialInformation.ToString());
                }
                catch
                {
                }
                // The online module runs only for AccAndOnline or OnlineOnly. The copy beside this
                // launcher is used first, and the Online subfolder is the fallback.
                if (this.serialPage.Serial.OnlineStatus == Models.OnlineStatus.AccAndOnline || this.serialPage.Serial.OnlineStatus == Models.OnlineStatus.OnlineOnly)
                {
                    try
                    {
                        string dir = AppDomain.CurrentDomain.BaseDirectory;
                        string file = Path.Combine(dir, "accser.online.exe");
                        if (File.Exists(file))
                        {
                            // Both copies of the online module receive the single argument
                            // "silent".
                            Process.Start(file, "silent");
                        }
                        else
                        {
                            file = Path.Combine(dir, "Online\\accser.online.exe");
                            Process.Start(file, "silent");
                        }
                    }
                    catch
                    {
                    }
                }
                // Closing happens inside the null check, so it follows the launch attempts whether
                // or not they succeeded.
                this.Close();
            }
        }

        /// <summary>
        /// The description is set before the state changes, so the error page already has its text
        /// when it appears.
        /// </summary>
        public void ShowErrorPage(string errorTitle)
        {
            errorPage.ErrorDescription = errorTitle;
            CurState = CurrentWindowState.Error;
        }

        public void ChangeChildToShow(CurrentWindowState state)
        {
            this.CurState = state;
        }


        /// <summary>
        /// A missing file returns IsSuccess false with no ErrorMessage. A read exception also
        /// returns false but carries the exception message, so callers can tell the two cases
        /// apart. On success the lines go into ListItems.
        /// </summary>
        public async Task<ErrorExceptionResult<string>> LoadFileLines(string fileName)
        {
            var rt = new ErrorExceptionResult<string>() { IsSuccess = true };
            try
            {
                var fileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(fileDir))
                {
                    rt.IsSuccess = false;
                    return rt;
                }
                string[] values = await File.ReadAllLinesAsync(fileDir, Encoding.UTF8);
                rt.ListItems = values.ToList();
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
        /// <summary>
        /// Same contract as LoadFileLines, except the whole text goes into Body.
        /// </summary>
        public async Task<ErrorExceptionResult> LoadFileData(string fileName)
        {
            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                var fileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(fileDir))
                {
                    rt.IsSuccess = false;
                    return rt;
                }
                rt.Body = await File.ReadAllTextAsync(fileDir, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
        /// <summary>
        /// Saving "AcSer.Dbx" first deletes SerialParam.txt and SerialDate.txt and ignores any
        /// failure. The name comparison is ordinal and case-sensitive, so "acser.dbx" does not
        /// trigger the deletes. The deletes happen even if the write below then fails. An existing
        /// target file is overwritten.
        /// </summary>
        public async Task<ErrorExceptionResult> SaveFileData(string fileName, string content)
        {
            if (fileName == "AcSer.Dbx")
            {
                try
                {
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SerialParam.txt"));
                }
                catch (Exception)
                {
                }
                try
                {
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SerialDate.txt"));
                }
                catch (Exception)
                {
                }
            }

            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                await File.WriteAllTextAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), content, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
        /// <summary>
        /// Writes each list item as one line. Unlike the string overload, it deletes no files for
        /// any file name.
        /// </summary>
        public async Task<ErrorExceptionResult> SaveFileData(string fileName, List<string> content)
        {
            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                await File.WriteAllLinesAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), content, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }

        /// <summary>
        /// Step 1. getDeviceId runs on the thread pool so the hardware query does not block the UI
        /// thread.
        /// </summary>
        private async Task LoadDeviceId()
        {
            this.loadingPage.ActionTitle = "در حال دریافت اطلاعات سخت افزاری";
            this.loadingPage.ActionValue = 1;
            App.DeviceId = await Task.Run(getDeviceId);
        }

        /// <summary>
        /// Calls GatherInformation three times and ignores any failures, then makes a fourth call
        /// whose result is the only one used. The text BoardName + BoardVersion + ":" + BoardVendor
        /// is encoded as UTF-16, hashed with MD5 and written as uppercase hex. The 16-byte hash
        /// gives 32 characters, and a byte 0x0A becomes "0A". If the fourth call or the hashing
        /// throws, the result is StringHelper.GetMD5 of one fixed string, so every machine on that
        /// path gets the same id.
        /// </summary>
        private static string getDeviceId()
        {
            try
            {
                MachineInformationGatherer.GatherInformation(true);
            }
            catch
            {
            }
            try
            {
                MachineInformationGatherer.GatherInformation(true);
            }
            catch
            {
            }
            try
            {
                MachineInformationGatherer.GatherInformation(true);
            }
            catch
            {
            }
            try
            {
                MachineInformation data = MachineInformationGatherer.GatherInformation(true);
                var a = data.SmBios.BoardName + data.SmBios.BoardVersion + ":" + data.SmBios.BoardVendor;
                using (var md5 = MD5.Create())
                {
                    var v = Encoding.Unicode.GetBytes(a);
                    byte[] hash = md5.ComputeHash(v);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sb.Append(hash[i].ToString("X2"));
                    }
                    return sb.ToString();
                }
            }
            catch
            {
                return Helper.StringHelper.GetMD5("DemoUser1234");
            }
        }

        /// <summary>
        /// Cancelling the update skips that stage. The loading page comes back and the chain
        /// resumes at the serial check.
        /// </summary>
        private async void UpdatePage_CancelClick(object sender, EventArgs e)
        {
            this.CurState = CurrentWindowState.Loading;
            await this.CheckDataContinue();
        }

        /// <summary>
        /// DragMove throws InvalidOperationException unless the left button is down, hence the
        /// check.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Closes the window without launching anything, even partway through the check chain.
        /// </summary>
        private void btnCloseSmall_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
