/*
 * Drives a WPF updater window that checks the device and its encrypted serial file, fetches the
 * newest client package and installs it into the application folder. Control starts in
 * MainWindow_Loaded, which after three seconds calls getServerVersion. When the ping succeeds,
 * that method logs the device in, runs CheckData, asks the update service for a version and
 * downloads its zip with a WebClient. When the ping fails, it picks the highest-numbered zip
 * already saved under the Update folder. Both paths set ClientDownloadPath and end in
 * ExtractClientVersion, which unpacks the zip to a new temp folder and hands it to a
 * BackgroundWorker that updates the databases, replaces program files and writes AppVersion.txt.
 * Progress text, the progress maximum and error lists pass between the worker and the UI through
 * fields, and RunWorkerCompleted either lists the errors or shuts the application down with code
 * 101.
 */
using Ionic.Zip;
using Ionic.Zlib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ClientUpdator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Work is deferred to Loaded so the window is already shown when the busy indicator
            // and the later grids are switched.
            this.Loaded += MainWindow_Loaded;
        }
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the network, serial and update steps must not run, so the handler
            // stops here.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            BusyTitle = "در حال شناسایی سخت افزار";
            BusyState.ShowBusy();

            // The window's Dispatcher is passed to Helper.Future.Delay together with the callback,
            // which runs the whole online or offline update flow.
            Helper.Future.Delay(TimeSpan.FromSeconds(3),async () => {
                await getServerVersion();
            }, Dispatcher);
        }
        /// <summary>
        /// Resolves fileName against the application base directory and returns its UTF-8 text in
        /// Body. A missing file gives IsSuccess false with no ErrorMessage; any read exception
        /// gives IsSuccess false with the exception message, so callers never see an exception.
        /// </summary>
        public async Task<Helper.ErrorExceptionResult> LoadFileData(string fileName) {
            var rt = new Helper.ErrorExceptionResult
            {
                IsSuccess = true
            };
            try
            {
                var serialPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(serialPath))
                {
                    rt.IsSuccess = false;
                    return rt;
                }
                rt.Body = await File.ReadAllTextAsync(serialPath,System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
        /// <summary>
        /// Creates or overwrites the file in the base directory as UTF-8. Failures are returned as
        /// IsSuccess false with the exception message rather than thrown.
        /// </summary>
        public async Task<Helper.ErrorExceptionResult> SaveFileData(string fileName, string content)
        {
            var rt = new Helper.ErrorExceptionResult
            {
                IsSuccess = true
            };
            try
            {
               await File.WriteAllTextAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), content, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
        /// <summary>
        /// Deletes a file from the base directory and ignores every exception, so callers can use
        /// it to discard a bad serial file without checking whether it exists.
        /// </summary>
        internal void DeleteFileData(string v)
        {
            try
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, v));
            }
            catch { }
        }
        /// <summary>
        /// Swaps the busy grid for the error grid and clears the busy title. The download grid is
        /// not touched here.
        /// </summary>
        private void ShowErrorPage(string error) {
            gridShowBusy.Visibility = Visibility.Collapsed;
            gridError.Visibility = Visibility.Visible;
            BusyError = error;
            BusyTitle = "";
        }
        /// <summary>
        /// Registered under the name "ServerVersion" and read and written through the ServerVersion
        /// property below. The default UpdateModel in the metadata is one instance that every
        /// MainWindow shares until a value is set.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
     DependencyProperty.Register("ServerVersion", typeof(Models.UpdateModel),
        typeof(MainWindow), new PropertyMetadata(new Models.UpdateModel()));

        /// <summary>
        /// The default BusyIndicatorViewModel is a single instance held in the metadata.
        /// MainWindow_Loaded calls ShowBusy on it and getServerVersion calls Dismiss on it.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty =
     DependencyProperty.Register("BusyState", typeof(Helper.BusyIndicatorViewModel),
        typeof(MainWindow), new PropertyMetadata(new Helper.BusyIndicatorViewModel()));

        public static readonly DependencyProperty ActionHeaderProperty =
     DependencyProperty.Register("ActionHeader", typeof(string),
        typeof(MainWindow), new PropertyMetadata(""));

        public static readonly DependencyProperty ActionDetailProperty =
     DependencyProperty.Register("ActionDetail", typeof(string),
        typeof(MainWindow), new PropertyMetadata(""));

        public static readonly DependencyProperty BusyTitleProperty =
     DependencyProperty.Register("BusyTitle", typeof(string),
        typeof(MainWindow), new PropertyMetadata(""));

        /// <summary>
        /// The default is boxed as long because WPF requires the default value to match the
        /// registered type; a plain 0 would be an int and the registration would throw.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty =
     DependencyProperty.Register("ProgressValue", typeof(long),
        typeof(MainWindow), new PropertyMetadata((long)0));

        /// <summary>
        /// The maximum starts at 100. Download events later replace it with the byte total, and the
        /// worker replaces it with item counts.
        /// </summary>
        public static readonly DependencyProperty ProgressMaxProperty =
     DependencyProperty.Register("ProgressMax", typeof(long),
        typeof(MainWindow), new PropertyMetadata((long)100));

        public static readonly DependencyProperty ProgressPercentProperty =
     DependencyProperty.Register("ProgressPercent", typeof(int),
        typeof(MainWindow), new PropertyMetadata(0));

        public static readonly DependencyProperty BusyErrorProperty =
     DependencyProperty.Register("BusyError", typeof(string),
        typeof(MainWindow), new PropertyMetadata(""));
        /// <summary>
        /// Filled by CheckData from the decrypted serial file and refreshed from the server. It is
        /// set to null whenever the file is rejected.
        /// </summary>
        public Models.SerialModel Serial { get; set; }
        /// <summary>
        /// Reads AcSer.Dbx, decrypts it with the device id as key and checks that one of its
        /// SerialDetails belongs to this device. If the device login succeeds, the serial is then
        /// refreshed from the server, marked expired against the server date, and written back
        /// encrypted. Success is returned only when a serial stayed loaded and is not expired.
        /// </summary>
        public async Task<Helper.ErrorExceptionResult> CheckData() {
            var loadRt = await LoadFileData("AcSer.Dbx");
            if (!loadRt.IsSuccess)
            {
                // The error page is shown here and the returned result carries no ErrorMessage.
                ShowErrorPage("فایل سریال برنامه واکشی نشد" + Environment.NewLine + loadRt.ErrorMessage);
                return new Helper.ErrorExceptionResult
                {
                    IsSuccess = false,
                };
            }
            // Becomes true once the local serial passes the device check, and is cleared again
            // only when the server rejects the serial.
            var serialIsLoaded = false;
            try
            {
                var decriptedSerial = Helper.StringHelper.DecryptString(loadRt.Body, Api.DeviceService.DeviceId);
                Serial = Helper.StringHelper.ToObject<Models.SerialModel>(decriptedSerial);
                // A serial with no details cannot match any device, so the file is deleted and the
                // serial dropped.
                if (Serial.SerialDetails == null || Serial.SerialDetails.Count == 0)
                {
                    DeleteFileData("AcSer.Dbx");
                    Serial = null;
                }
                else if (!Serial.SerialDetails.Any(x => x.UniqueDeviceId == Api.DeviceService.DeviceId ))
                {
                    // None of the details names this device, so a serial file copied from another
                    // machine is discarded.
                    DeleteFileData("AcSer.Dbx");
                    Serial = null;
                }  
                if (Serial != null)
                {
                    serialIsLoaded = true;
                    Api.SerialService serialService = new Api.SerialService();
                    Api.DeviceService deviceService = new Api.DeviceService();              
                    // When the device login fails, no server check happens and the locally
                    // decrypted serial, with its stored IsExpired flag, decides the result.
                    if ((await deviceService.DeviceLoginAsync()).IsSuccess)
                    {
                        var checkedSerial = await serialService.GetSerial(Serial);
                        // A successful reply with a null Item leaves the local serial in place and
                        // saves nothing.
                        if (checkedSerial.IsSuccess && checkedSerial.Item != null)
                        {
                            var serverDate = await serialService.ServerDateAsync();
                            Serial = checkedSerial.Item;
                            if (Serial.ExpireDate.HasValue && serverDate.IsSuccess && serverDate.Item != null)
                            {
                                // The comparison is >=, so a server date equal to ExpireDate
                                // already counts as expired. The check is skipped when either date
                                // is missing or the date request failed.
                                if (serverDate.Item.Date >= Serial.ExpireDate.Value) {
                                    Serial.IsExpired = true;
                                }
                            }
                            // Re-encrypting with the same device id keeps the file readable by the
                            // decrypt step at the top of this method on the next run.
                            await SaveFileData("AcSer.Dbx", Helper.StringHelper.EncryptString(Helper.StringHelper.ToJson(Serial),Api.DeviceService.DeviceId));
                        }
                        // A failed server check deletes the file and clears the loaded flag, so
                        // the method returns the not-found result.
                        if (!checkedSerial.IsSuccess)
                        {
                            DeleteFileData("AcSer.Dbx");
                            Serial = null;
                            serialIsLoaded = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any decrypt, parse or service exception deletes the serial file. serialIsLoaded
                // keeps whatever value it had when the exception was thrown, so the result below
                // depends on how far the try block got.
                DeleteFileData("AcSer.Dbx");
            }
            if (serialIsLoaded)
            {
                if (Serial.IsExpired) {
                    return new Helper.ErrorExceptionResult
                    {
                        IsSuccess = false,
                        ErrorMessage = "تاریخ استفاده از سریال به اتمام رسیده است"
                    };
                }
                return new Helper.ErrorExceptionResult
                {
                    IsSuccess = true
                };
                
            }
            return new Helper.ErrorExceptionResult
            {
                IsSuccess = false,
                ErrorMessage = "سریال یافت نشد"
            };
        }
        /// <summary>
        /// Scans every subfolder of Update for top-level files named U*.zip. Each file name has its
        /// U letters removed and is parsed as an int, and the path with the largest number wins,
        /// compared numerically, so U12.zip beats U9.zip. Names that do not parse are skipped, and
        /// lastVer starts at 0, so only positive numbers are chosen. An empty string comes back
        /// when nothing qualifies or the Update folder cannot be listed.
        /// </summary>
        private string getDownloadedVersion()
        {
            var nullState = "";
            try
            {
                int lastVer = 0;
                string lastVerPath = "";
                var dirs = Directory.GetDirectories(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update"));
                foreach (var item in dirs)
                {
                    try
                    {
                        var files = Directory.GetFiles(item, "U*.zip", System.IO.SearchOption.TopDirectoryOnly);
                        foreach (var file in files)
                        {
                            var verStr = Path.GetFileNameWithoutExtension(file);
                            verStr = verStr.Replace("U", "");
                            try
                            {
                                var ver = Convert.ToInt32(verStr);
                                if (lastVer < ver)
                                {
                                    lastVer = ver;
                                    lastVerPath = file;
                                }
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                return lastVerPath;
            }
            catch
            {
                return nullState;
            }

        }
        /// <summary>
        /// Runs the whole check-and-update flow. With a successful ping it goes through device
        /// login, serial check and update query, then schedules the download. Without one it falls
        /// back to a zip already on disk. Each failure switches to the error grid and stops.
        /// </summary>
        private async Task getServerVersion() {
            var deviceService = new Api.DeviceService();
            if (await deviceService.PingAsync())
            {
                gridError.Visibility = Visibility.Collapsed;
                gridShowBusy.Visibility = Visibility.Visible;
                gridDownload.Visibility = Visibility.Collapsed;
                BusyTitle = "در حال دریافت مشخصات نسخه جدید";
                // Every later service call depends on this login, so a failure ends the flow with
                // the service's message.
                var deviceRt = await deviceService.DeviceLoginAsync();
                if (!deviceRt.IsSuccess)
                {
                    gridShowBusy.Visibility = Visibility.Collapsed;
                    gridError.Visibility = Visibility.Visible;
                    this.BusyError = deviceRt.ErrorMessage;
                    BusyTitle = "";
                    return;
                }
                // CheckData may already have shown its own error page before this result is
                // checked.
                var serialRt = await CheckData();
                if (!serialRt.IsSuccess)
                {
                    gridShowBusy.Visibility = Visibility.Collapsed;
                    gridError.Visibility = Visibility.Visible;
                    this.BusyError = serialRt.ErrorMessage;
                    BusyTitle = "";
                    return;
                }
                var updateService = new Api.UpdateService();
                var result = await updateService.CheckUpdateAsync(App.GetBetaVersion);
                BusyState.Dismiss();
                // With an update available, the download grid replaces the busy grid. The download
                // starts two seconds later, and exceptions thrown while starting it go to the
                // error page. Errors during the transfer arrive in Client_DownloadFileCompleted
                // instead.
                if (result.IsSuccess && result.Item != null) {
                    this.ServerVersion = result.Item;
                    ActionHeader = ServerVersion.Title;
                    ActionDetail = ServerVersion.Description;
                    gridShowBusy.Visibility = Visibility.Collapsed;
                    gridDownload.Visibility = Visibility.Visible;
                    BusyTitle = "در حال دانلود نسخه جدید";
                    Helper.Future.Delay(TimeSpan.FromSeconds(2), () => {
                        try
                        {
                            beginDownloadFile();
                        }
                        catch (Exception ex)
                        {
                            ShowErrorPage(ex.Message);
                        }
                    }, Dispatcher);
                }
                if (!result.IsSuccess)
                {
                    gridShowBusy.Visibility = Visibility.Collapsed;
                    gridError.Visibility = Visibility.Visible;
                    this.BusyError = result.ErrorMessage;
                    BusyTitle = "";
                    return;
                }
                // A successful reply without an item means the server has nothing newer to offer.
                if (result.Item == null)
                {
                    ShowErrorPage("نسخه جدیدی برای بروزرسانی یافت نشد");
                    return;
                }
                // This is also reached after a download was scheduled above, so the title set for
                // the download is cleared here.
                BusyTitle = "";
                gridShowBusy.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The offline path can only install a package that an earlier online run has
                // already downloaded.
                var downloadedPath = getDownloadedVersion();
                if (string.IsNullOrEmpty(downloadedPath))
                {
                    gridShowBusy.Visibility = Visibility.Collapsed;
                    gridError.Visibility = Visibility.Visible;
                    BusyError = "اتصال به اینترنت یافت نشد";
                    BusyTitle = "";
                }
                else
                {
                    BusyTitle = "شروع فرآیند بروزرسانی محلی";
                    Helper.Future.Delay(TimeSpan.FromSeconds(2), () => {
                        try
                        {
                            // ExtractClientVersion opens the zip named by ClientDownloadPath, so
                            // the path must be assigned before the call.
                            this.ClientDownloadPath = downloadedPath;
                            ExtractClientVersion();
                        }
                        catch (Exception ex)
                        {
                            BusyError = ex.Message;
                            gridError.Visibility = Visibility.Visible;
                        }
                    }, Dispatcher);
                }
               
            }
        }
        public Models.UpdateModel ServerVersion
        {
            get { return (Models.UpdateModel)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }
        public Helper.BusyIndicatorViewModel BusyState
        {
            get { return (Helper.BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }
        public string ActionHeader
        {
            get { return (string)GetValue(ActionHeaderProperty); }
            set { SetValue(ActionHeaderProperty, value); }
        }
        public string ActionDetail
        {
            get { return (string)GetValue(ActionDetailProperty); }
            set { SetValue(ActionDetailProperty, value); }
        }
        public string BusyTitle
        {
            get { return (string)GetValue(BusyTitleProperty); }
            set { SetValue(BusyTitleProperty, value); }
        }
        public long ProgressValue
        {
            get { return (long)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }
        public long ProgressMax
        {
            get { return (long)GetValue(ProgressMaxProperty); }
            set { SetValue(ProgressMaxProperty, value); }
        }
        public int ProgressPercent
        {
            get { return (int)GetValue(ProgressPercentProperty); }
            set { SetValue(ProgressPercentProperty, value); }
        }
        public string BusyError
        {
            get { return (string)GetValue(BusyErrorProperty); }
            set { SetValue(BusyErrorProperty, value); }
        }
        /// <summary>
        /// The zip to install, shared between beginDownloadFile or the offline branch, which set
        /// it, and ExtractClientVersion, which reads it.
        /// </summary>
        public string ClientDownloadPath { get; set; }
        /// <summary>
        /// Kept in a field so a retried download can dispose the previous client before creating a
        /// new one.
        /// </summary>
        WebClient client;
        /// <summary>
        /// Held in a field because WorkerUpdate_DoWork calls ReportProgress through it, so it must
        /// be assigned before RunWorkerAsync.
        /// </summary>
        BackgroundWorker workerUpdate;
        /// <summary>
        /// Builds the target path as Update\U{Version}\U{Version}.zip under the base directory, so
        /// version 12 is saved as Update\U12\U12.zip. That layout matches what getDownloadedVersion
        /// scans, so a later offline run can reuse the file. An older copy is deleted first,
        /// ignoring failures, and the file is fetched asynchronously from App.BaseUrl joined with
        /// DownloadUrl.
        /// </summary>
        private void beginDownloadFile()
        {
            if (client != null)
            client.Dispose();
            client = new WebClient();
            client.Credentials = new NetworkCredential("anyone", "anyone");
            client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            // Handlers are attached before DownloadFileAsync starts so no progress or completion
            // event is missed.
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            ClientDownloadPath = AppDomain.CurrentDomain.BaseDirectory;
            ClientDownloadPath = Path.Combine(ClientDownloadPath, "Update\\U" + ServerVersion.Version.ToString());
            if (!Directory.Exists(ClientDownloadPath))
                Directory.CreateDirectory(ClientDownloadPath);
            ClientDownloadPath = Path.Combine(ClientDownloadPath, "U" + ServerVersion.Version.ToString() + ".zip");
            if (File.Exists(ClientDownloadPath))
            {
                try
                {
                    File.Delete(ClientDownloadPath);
                }
                catch (Exception ex)
                {
                }
            }
            Uri uri = new Uri(App.BaseUrl + "/" + ServerVersion.DownloadUrl);
            client.DownloadFileAsync(uri, ClientDownloadPath);

        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Dispatcher.Invoke makes the dependency-property setters run on the window's thread,
            // which owns these properties.
            this.Dispatcher.Invoke(() => {
                ProgressMax = e.TotalBytesToReceive;
                ProgressValue = e.BytesReceived;
                ProgressPercent = e.ProgressPercentage;
            });
        }
        /// <summary>
        /// Runs when the transfer ends and checks the result in two steps. It first looks for a
        /// transfer error. It then compares the last reported byte counts to detect a short
        /// download. Only then does it schedule extraction.
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.BusyError = e.Error.Message;
                gridError.Visibility = Visibility.Visible;
                return;
            }
            // When the server sends no length, TotalBytesToReceive is -1, so the values differ and
            // this branch reports an incomplete download.
            if (this.ProgressMax != this.ProgressValue)
            {
                this.BusyError = "اطلاعات به صورت کامل دریافت نشد";
                gridError.Visibility = Visibility.Visible;
                return;
            }
            this.BusyTitle = "دریافت نسخه پایان یافت";
            Helper.Future.Delay(TimeSpan.FromSeconds(2), () => {
                try
                {
                    ExtractClientVersion();
                }
                catch (Exception ex)
                {
                    BusyError = ex.Message;
                    gridError.Visibility = Visibility.Visible;
                }
            }, Dispatcher);
        }
        public List<string> ErrorMessages { get { return errorMessages; } set { errorMessages = value; } }
        /// <summary>
        /// Unpacks the downloaded zip into a new folder under the system temp path, named by a GUID
        /// with dashes removed. Every extracted directory is recreated under the base directory,
        /// and the worker is then started with the temp path as its argument, so files can later be
        /// copied to the same relative places.
        /// </summary>
        private void ExtractClientVersion()
        {
            this.ErrorMessages = new List<string>();
            var tempPath = Path.GetTempPath();
            tempPath = Path.Combine(tempPath, Guid.NewGuid().ToString().Replace("-", ""));
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            using (ZipFile zipFile = new ZipFile(ClientDownloadPath))
            {
                zipFile.ExtractAll(tempPath);
            }
            // Make Directories
            var dirs = Directory.GetDirectories(tempPath, "*.*", System.IO.SearchOption.AllDirectories);
            foreach (var item in dirs)
            {
                try
                {
                    // The relative part of the temp subfolder is reapplied to the base directory,
                    // so temp\X\bin\sub becomes base\bin\sub. Failures to create a folder are
                    // ignored.
                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetRelativePath(tempPath, item));
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (Exception ex) { }
            }
            {
                // Progress is reset because the worker reuses ProgressValue and ProgressMax for
                // its own counts.
                ProgressValue = 0;
                ProgressMax = 0;
              workerUpdate = new BackgroundWorker();
                workerUpdate.WorkerReportsProgress = true;
                workerUpdate.WorkerSupportsCancellation = true;
                workerUpdate.DoWork += WorkerUpdate_DoWork;
                workerUpdate.ProgressChanged += WorkerUpdate_ProgressChanged;
                workerUpdate.RunWorkerCompleted += WorkerUpdate_RunWorkerCompleted;
                workerUpdate.RunWorkerAsync(tempPath);
            }
        }

        /// <summary>
        /// Runs after DoWork ends and hides the download grid. An exception from DoWork is shown as
        /// the error. Collected messages are listed in a modal window, each separated by blank
        /// lines, before the error page is shown. With no error and no messages, the application
        /// shuts down with exit code 101.
        /// </summary>
        private void WorkerUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            gridDownload.Visibility = Visibility.Collapsed;
            if (e.Error != null)
            {
                BusyError = e.Error.Message;
                gridError.Visibility = Visibility.Visible;
                return;
            }
            if (errorMessages.Count > 0)
            {
                Window window = new Window { Width = 800, Height = 600, WindowStartupLocation = WindowStartupLocation.CenterScreen , Title = "لیست خطاها", ResizeMode = ResizeMode.CanMinimize };
                window.Background = (SolidColorBrush)FindResource("Brush_1C1C1C");
                TextBox textBox = new TextBox { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto ,VerticalScrollBarVisibility = ScrollBarVisibility.Auto,Margin =new Thickness(5),Background = (SolidColorBrush)FindResource("Brush_1C1C1C") ,Foreground= Brushes.White,CaretBrush = Brushes.White, FontFamily= new FontFamily("Vazir FD-WOL") };
                foreach (var item in errorMessages)
                {
                    textBox.Text += item + Environment.NewLine + Environment.NewLine + Environment.NewLine;
                }
                window.Content = textBox;
                window.ShowDialog();
                BusyError = "بروز رسانی با خطا مواجه شد";
                gridError.Visibility = Visibility.Visible;
                return;
            }
            Application.Current.Shutdown(101);
        }
        /// <summary>
        /// progressDataTitle and progressDataMax are written by DoWork on the worker thread and
        /// copied to the UI in WorkerUpdate_ProgressChanged.
        /// </summary>
        string progressDataTitle = "";
        long progressDataMax;
        /// <summary>
        /// errorMessages is filled by DoWork and read in RunWorkerCompleted. Any entry stops the
        /// remaining install steps and prevents the shutdown.
        /// </summary>
        List<string> errorMessages;
        /// <summary>
        /// connectionStrings holds only the connection strings that opened successfully. Every
        /// executeScript and executeCmd call runs against each entry in turn.
        /// </summary>
        List<string> connectionStrings;
        /// <summary>
        /// scriptError collects errors from executeScript(SoftwareScript) and is reset at the start
        /// of every retry pass.
        /// </summary>
        List<string> scriptError = new List<string>();
        /// <summary>
        /// ReportProgress is given a loop index, not a percentage, so ProgressPercentage here is
        /// the current item index. For the third of ten scripts, the bar shows 2 of 10.
        /// </summary>
        private void WorkerUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ActionHeader = progressDataTitle;
            ProgressMax = progressDataMax;
            ProgressValue = e.ProgressPercentage;
        }
        /// <summary>
        /// Runs the install on the worker thread in a fixed order. It tests the databases, runs the
        /// package scripts, loads the system-table data, runs the extra SQL commands, replaces
        /// program files and writes the version file. Each early return follows at least one added
        /// error message, so RunWorkerCompleted then shows the list instead of shutting down.
        /// </summary>
        private void WorkerUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            errorMessages = new List<string>();
            var workingPath = e.Argument.ToString();
            connectionStrings = new List<string>();
            var cnnPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cnn.txt");
            progressDataTitle = "در حال چک کردن اتصال بانک های اطلاعاتی";
            // Each line of cnn.txt is one connection string. A database named master in any letter
            // case is skipped, and every other one is opened and closed once as a test. Databases
            // that fail to open are left out of connectionStrings without a message.
            if (File.Exists(cnnPath))
            {
                var connectionStringList = File.ReadAllLines(cnnPath,System.Text.Encoding.UTF8);
                progressDataMax = connectionStringList.Length;
                for (int i = 0; i < connectionStringList.Length; i++)
                {
                    var conn = new SqlConnection(connectionStringList[i]);
                    if (conn.Database.ToUpper() != "MASTER")
                    {
                        try
                        {
                            conn.Open();
                            conn.Close();
                            connectionStrings.Add(connectionStringList[i]);
                        }
                        catch (Exception ex)
                        {
                            if (conn.State != ConnectionState.Closed)
                                conn.Close();
                        }
                    }
                    workerUpdate.ReportProgress(i);
                }
            }
            else
            {
                errorMessages.Add("فایل تنظیمات بانک یافت نشد");
                return;
            }
            // With no reachable user database, nothing can be updated, so the install stops.
            if (connectionStrings.Count == 0)
            {
                errorMessages.Add("هیچ بانک اطلاعاتی جهت بروزرسانی یافت نشد");
                return;
            }
            var cur = 0;
            //در اجرای اسکریپت ها
            var scriptPath = Path.Combine(workingPath, "Script.scr");
            // The script file is optional. When it exists, it is decrypted and parsed into a list
            // of SoftwareScript.
            if (File.Exists(scriptPath))
            {
                var scripts = Helper.StringHelper.ToObject<List<Models.SoftwareScript>>
                    (Helper.StringHelper.DecryptString(File.ReadAllText(scriptPath,System.Text.Encoding.UTF8)));
                // Every script starts as pending so the retry loop runs each at least once.
                for (int i = 0; i < scripts.Count; i++)
                {
                    scripts[i].IsSuccess = false;
                }
                progressDataMax = scripts.Count;
                var nextMove = true;
                //اجرای فوت اولیه
                progressDataTitle = "در حال بروز رسانی بانک اطلاعاتی";
                // Drops every foreign key in each database so scripts can change tables without
                // constraint conflicts. The cursor builds one ALTER TABLE ... DROP statement per
                // key column, so a key spanning two columns yields two statements. The second of
                // these fails once the key is gone, and the TRY/CATCH absorbs that, so one failed
                // drop never stops the rest. The returned error string is not checked.
                this.executeScript(@"DECLARE @cmd NVARCHAR(MAX)
                                DECLARE CUR CURSOR FOR SELECT N'ALTER TABLE ['+OBJECT_SCHEMA_NAME(tp.object_id)+'].['+tp.name+N'] 
                                                                DROP '+fk.name 
                                                                AS Command FROM     sys.foreign_keys fk INNER JOIN  sys.tables tp ON fk.parent_object_id = tp.object_id INNER JOIN sys.tables tr ON fk.referenced_object_id = tr.object_id INNER JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id INNER JOIN sys.columns cp ON fkc.parent_column_id = cp.column_id AND fkc.parent_object_id = cp.object_id INNER JOIN sys.columns cr ON fkc.referenced_column_id = cr.column_id AND fkc.referenced_object_id = cr.object_id ORDER BY tp.name, cp.column_id
                                OPEN CUR
                                FETCH NEXT FROM CUR INTO @cmd
                                WHILE (@@FETCH_STATUS=0)
                                BEGIN
	                                BEGIN TRY
		                                EXEC(@cmd)
	                                END TRY
	                                BEGIN CATCH
	                                END CATCH
	                                FETCH NEXT FROM CUR INTO @cmd
                                END
                                CLOSE CUR
                                DEALLOCATE CUR");
                // Scripts whose SortOrderId is 14 run once before the others, ignoring their
                // result. Their IsSuccess stays false, so they run again in the first pass of the
                // loop.
                var sp = scripts.Where(x => x.SortOrderId == 14).ToList();
                foreach (var item in sp)
                {
                    this.executeScript(item);
                }
                // Repeats passes over the still-pending scripts so a script that depends on an
                // object created later in the same pass succeeds in a later pass. Setting cur to
                // 50 when nothing is pending makes the cur++ below end the loop at 51, and there
                // are at most 50 passes.
                while (nextMove && cur < 50)
                {
                    scriptError = new List<string>();
                    var unsuccess = scripts.Where(x => !x.IsSuccess).ToList();
                    progressDataMax = unsuccess.Count;
                    for (int i = 0; i < unsuccess.Count; i++)
                    {
                        var result = executeScript(unsuccess[i]);
                        // A script with RaiseErrorState true is marked done only when it succeeds
                        // on every database. A script with RaiseErrorState false is marked done
                        // after one attempt whatever its outcome, since its errors are never
                        // examined.
                        if (!result && unsuccess[i].RaiseErrorState)
                        {
                            unsuccess[i].IsSuccess = false;
                        }
                        if (!unsuccess[i].RaiseErrorState | result)
                        {
                            unsuccess[i].IsSuccess = true;
                        }
                        workerUpdate.ReportProgress(i);
                    }
                    var count = scripts.Count(x => !x.IsSuccess);
                    if (count == 0)
                    {
                        cur = 50;
                        scriptError = new List<string>();
                    }
                    cur++;
                }
                // After the last pass, scriptError holds only that pass's errors. Any of them
                // stops the install before data or files change.
                if (scriptError.Count > 0)
                {
                    errorMessages.AddRange(scriptError);
                    return;
                }
            }
            // بروزرسانی جداول سیستمی
            var sysTables = Helper.StringHelper.ToObject<List<Models.SoftwareSysTables>>(
                 Helper.StringHelper.DecryptString(File.ReadAllText(Path.Combine(workingPath, "TblHelp.tbl"),System.Text.Encoding.UTF8)));
            cur = 0;
            var insertTables = Directory.GetFiles(workingPath, "I*.data", System.IO.SearchOption.AllDirectories).ToList();
            var updateTables = Directory.GetFiles(workingPath, "U*.data", System.IO.SearchOption.AllDirectories);

            if (insertTables.Count > 0 || updateTables.Length > 0)
            {
                insertTables = insertTables.OrderBy(x => x).ToList();
                progressDataMax = insertTables.Count + updateTables.Length;
                progressDataTitle = "در حال ثبت جداول سیستمی";
                foreach (var table in insertTables)
                {
                    // The file name is split on underscores. Part 1 is the schema and parts 2 and
                    // later are rejoined with underscores, so I01_dbo_Order_Type gives tableName
                    // dbo.Order_Type and tableNameWithoutSchema Order_Type.
                    var fileName = Path.GetFileNameWithoutExtension(table).Split('_');
                    var tableName = fileName[1] + ".";
                    string tableNameWithoutSchema = "";
                    for (int i = 2; i < fileName.Length; i++)
                    {
                        tableName += fileName[i];
                        tableNameWithoutSchema += fileName[i];
                        if (i >= 2 && i < fileName.Length - 1)
                        {
                            tableName += "_";
                            tableNameWithoutSchema += "_";
                        }
                    }
                    // Each data file is decrypted text holding DataTable XML. Its column order
                    // becomes both the INSERT column list and the value order.
                    var textReader = new StringReader(Helper.StringHelper.DecryptString(File.ReadAllText(table, System.Text.Encoding.UTF8)));
                    var dt = new DataTable();
                    dt.ReadXml(textReader);
                    string columns = "";
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(columns))
                            columns += ",";
                        columns += dt.Columns[i].ColumnName;
                    }
                    // The table's TblHelp entry supplies IdColumn. When no entry matches, sysTable
                    // is null and the IdColumn lookup below throws, which ends DoWork with
                    // e.Error.
                    var sysTable = sysTables.FirstOrDefault(x => x.TableName == tableNameWithoutSchema);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string values = "";
                        var parameters = new Dictionary<string, object>();
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(values))
                                values += ",";
                            // DBNull becomes a literal NULL. Any other value is passed as
                            // parameter @p{j}, using its string form with each single quote turned
                            // into a double-quote character, so O'Brien is sent as O"Brien.
                            if (dt.Rows[i][j] == DBNull.Value)
                            {
                                values += "NULL";
                            }
                            else
                            {
                                values += "@p" + j;
                                parameters.Add("@p" + j, dt.Rows[i][j].ToString().Replace("'", Convert.ToChar(34).ToString()));
                            }
                        }
                        parameters.Add("@id", dt.Rows[i][sysTable.IdColumn].ToString());
                        // The IF NOT EXISTS guard on the id column lets the same package run again
                        // without duplicating rows. The statement runs on every reachable
                        // database.
                        var cmd = "IF NOT EXISTS(SELECT TOP 1 * FROM " + tableName + " WHERE " + sysTable.IdColumn + "=@id) INSERT INTO " + tableName
                            + "(" + columns + ")VALUES(" + values + ")";
                        var error = executeScript(cmd, parameters);
                        if (!string.IsNullOrEmpty(error))
                        {
                            errorMessages.Add(error);
                        }
                    }
                    // Progress advances once per file, not once per row.
                    workerUpdate.ReportProgress(cur);
                    cur++;
                }
                foreach (var table in updateTables)
                {
                    var fileName = Path.GetFileNameWithoutExtension(table).Split('_');
                    var tableName = fileName[1] + ".";
                    string tableNameWithoutSchema = "";
                    for (int i = 2; i < fileName.Length; i++)
                    {
                        tableName += fileName[i];
                        tableNameWithoutSchema += fileName[i];
                        if (i >= 2 && i < fileName.Length - 1)
                        {
                            tableName += "_";
                            tableNameWithoutSchema += "_";
                        }
                    }
                    var textReader = new StringReader(Helper.StringHelper.DecryptString(File.ReadAllText(table, System.Text.Encoding.UTF8)));
                    var dt = new DataTable();
                    dt.ReadXml(textReader);
                    // An update file whose table has no TblHelp entry is skipped entirely, without
                    // advancing progress.
                    var sysTable = sysTables.FirstOrDefault(x => x.TableName == tableNameWithoutSchema);
                    if (sysTable != null)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string values = "UPDATE " + tableName + " SET " + Environment.NewLine;
                            string columns = "";
                            var parameters = new Dictionary<string, object>();
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                // The id column is left out of SET and used only in WHERE. For
                                // columns Id, Name, Code with IdColumn Id, a row becomes UPDATE
                                // dbo.X SET Name=@p1,Code=@p2 WHERE Id=@id. Values here are passed
                                // unchanged, unlike the insert path.
                                if (dt.Columns[j].ColumnName == sysTable.IdColumn)
                                {
                                    continue;
                                }
                                if (!string.IsNullOrEmpty(columns))
                                    columns += ",";
                                columns += dt.Columns[j].ColumnName + "=";
                                if (dt.Rows[i][j] == DBNull.Value)
                                {
                                    columns += "NULL ";
                                }
                                else
                                {
                                    columns += "@p" + j;
                                    parameters.Add("@p" + j, dt.Rows[i][j].ToString());
                                }
                            }
                            parameters.Add("@id", dt.Rows[i][sysTable.IdColumn].ToString());
                            values += columns + " WHERE " + sysTable.IdColumn + "=@id";
                            var error = executeScript(values, parameters);
                            if (!string.IsNullOrEmpty(error))
                            {
                                errorMessages.Add(error);
                            }
                        }
                        workerUpdate.ReportProgress(cur);
                        cur++;
                    }
                }
            }

            //اجرای اس کیوال کامند ها
            if (File.Exists(Path.Combine(workingPath,"SqlCommand.cmsq"))) {
                // The optional command file is decrypted and run once per database. Its failures
                // are ignored and add no message.
                var read = Helper.StringHelper.DecryptString(File.ReadAllText(Path.Combine(workingPath, "SqlCommand.cmsq"), System.Text.Encoding.UTF8));
                foreach (var item in connectionStrings)
                {
                    var cmd = new SqlCommand(read);
                    var cnn = new SqlConnection(item);
                    cmd.Connection = cnn;
                    cmd.CommandType = CommandType.Text;
                    try
                    {
                        cnn.Open();
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                    catch (Exception ex)
                    {
                        if (cnn.State != ConnectionState.Closed)
                            cnn.Close();
                    }
                }
            }
            // Any data error stops the install before program files are replaced.
            if (errorMessages.Count > 0)
            {
                return;
            }
            //اجرای فایل های جدید
            var filePaths = Directory.GetFiles(workingPath, "*.*1", System.IO.SearchOption.AllDirectories).ToList();
            progressDataMax = filePaths.Count;
            progressDataTitle = "در حال بروزرسانی نرم افزار ";
            cur = 0;
            foreach (var item in filePaths)
            {
                var fileName = item.ToLower().Replace(workingPath.ToLower(), "");
                if (fileName.StartsWith("\\"))
                {
                    fileName = fileName.Substring(1);
                }
                fileName = fileName.Substring(0, fileName.Length - 1);
                var targetItem = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                try
                {
                    // Processes with two fixed names, plus any process named after the file being
                    // replaced, are killed before each copy so the target file is not held open.
                    killProcess("accser.exe");
                    killProcess("acc.exe");
                    killProcess(fileName);
                }
                catch (Exception ex) { }
                try{
                    // An overwrite copy is tried first, then a byte-for-byte rewrite. If both
                    // fail, a message is added and the loop continues with the remaining files.
                    File.Copy(item, targetItem, true);
                }
                catch (Exception ex) {
                    try
                    {
                        var data = File.ReadAllBytes(item);
                        File.WriteAllBytes(targetItem, data);
                    }
                    catch (Exception ex2)
                    {
                        errorMessages.Add("جایگزینی فایل انجام نشد" + Environment.NewLine + targetItem + Environment.NewLine + "************************************");
                    }
                }
                workerUpdate.ReportProgress(cur);
                cur++;
            }
            if (errorMessages.Count > 0)
            {
                return;
            }
           
            //بروزرسانی ورژن برنامه
            var version = File.ReadAllText(Path.Combine(workingPath, "AppVersion.txt"));
            // The package's AppVersion.txt is copied last, so the recorded version changes only
            // after the databases and every file were updated without errors.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppVersion.txt"), version, System.Text.Encoding.UTF8);
        }
        /// <summary>
        /// Kills processes matching the file name, but does nothing for clientupdator.exe. The
        /// first loop compares ProcessName with the lowercased name minus .exe, which cannot match
        /// when the name contains a folder such as bin\app.exe. The second loop looks up the bare
        /// name without extension, so bin\app.exe finds processes named app, and a non-exe file
        /// such as data.dll looks up processes named data. Kill failures are ignored.
        /// </summary>
        private void killProcess(string filename) {
            if (Path.GetFileName(filename).ToLower() == "clientupdator.exe") {
                return;
            }
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (process.ProcessName.ToLower() == filename.ToLower().Replace(".exe", ""))
                    {
                        process.Kill();
                    }
                }
                catch (Exception ex)
                {

                }
            }
            foreach (Process clsProcess in Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(filename)))
            {
                try
                {
                    clsProcess.Kill();
                }
                catch (Exception ex) { }
            }
        }
        /// <summary>
        /// Runs one text command, with optional parameters added by AddWithValue, on every
        /// reachable database, each over its own connection. It returns an empty string when all
        /// succeed, otherwise only the message of the last failing database, so a failure on A
        /// followed by one on B reports B.
        /// </summary>
        private string executeScript(string command, Dictionary<string, object> parameters = null)
        {
            var error = "";
            foreach (var item in connectionStrings)
            {
                var cmd = new SqlCommand(command);
                var cnn = new SqlConnection(item);
                cmd.Connection = cnn;
                cmd.CommandType = CommandType.Text;
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    }
                }
                try
                {
                    cnn.Open();
                    cmd.ExecuteNonQuery();
                    cnn.Close();
                }
                catch (Exception ex)
                {
                    if (cnn.State != ConnectionState.Closed)
                        cnn.Close();
                    error = "DataBase " + cnn.Database + Environment.NewLine + command + Environment.NewLine + "********************************" + Environment.NewLine + ex.ToString();
                }
            }
            return error;
        }
        /// <summary>
        /// Runs a script on every database and returns false when it failed on at least one. Errors
        /// are considered only when RaiseErrorState is true. In that case a failed command is
        /// retried as its ALTER form from getCommand, for objects that already exist, and only a
        /// failed retry is recorded in scriptError.
        /// </summary>
        private bool executeScript(Models.SoftwareScript softwareScript)
        {
            var rt = true;
            foreach (var item in connectionStrings)
            {
                var error = executeCmd(softwareScript.Command,item);
                if (softwareScript.RaiseErrorState && !string.IsNullOrEmpty(error)) {
                    error = executeCmd(getCommand(softwareScript.Command), item);
                    if (!string.IsNullOrEmpty(error)) {
                        rt = false;
                        scriptError.Add(error);
                    }
                }
                
            }
            return rt;
        }
        /// <summary>
        /// Replaces the first CREATE, found case-insensitively anywhere in the text, with ALTER, so
        /// CREATE PROCEDURE p becomes ALTER  PROCEDURE p, the extra space being harmless. The index
        /// + 6 skips the six letters of CREATE. Text without CREATE is returned unchanged, and no
        /// encryption marker is then converted.
        /// </summary>
        private string getCommand(string cmd)
        {
            var index = cmd.ToUpper().IndexOf("CREATE");
            if (index >= 0)
            {
                var before = cmd.Substring(0, index);
                var after = cmd.Substring(index + 6);
                var rt = before + "ALTER " + after;
                // Each call turns the first marker written as -- followed by 0 to 12 spaces and
                // encrypt into WITH ENCRYPTION. Every spacing variant replaces at most one
                // occurrence.
                rt = ReplaceString(rt, "--encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "-- encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--  encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--   encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--    encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--     encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--      encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--       encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--        encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--         encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--          encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--           encrypt", " WITH ENCRYPTION ");
                rt = ReplaceString(rt, "--            encrypt", " WITH ENCRYPTION ");
                return rt;
            }
            return cmd;
        }
        /// <summary>
        /// Upper-cases both strings to find the first case-insensitive match, and replaces only
        /// that one occurrence. The text is returned unchanged when there is no match.
        /// </summary>
        private string ReplaceString(string cmd, string replace, string replaceto) {
            var index = cmd.ToUpper().IndexOf(replace.ToUpper());
            if (index >= 0)
            {
                var before = cmd.Substring(0, index);
                var after = cmd.Substring(index + replace.Length);
                return before + replaceto + after;
            }
            return cmd;
        }
        /// <summary>
        /// Runs one command on one database over a new connection. It returns an empty string on
        /// success, or a message with the database name, the command and the exception text,
        /// closing the connection when the failure left it open.
        /// </summary>
        private string executeCmd(string command,string cnnStr) {
            var cmd = new SqlCommand(command);
            var cnn = new SqlConnection(cnnStr);
            cmd.Connection = cnn;
            cmd.CommandType = CommandType.Text;
            try
            {
                cnn.Open();
                cmd.ExecuteNonQuery();
                cnn.Close();
            }
            catch (Exception ex)
            {
                if (cnn.State != ConnectionState.Closed)
                    cnn.Close();
                return "DataBase :" + cnn.Database + Environment.NewLine + "*******************" + command + Environment.NewLine + ex.ToString();
            }
            return "";
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Retry repeats the whole flow from the ping, including the device login and the serial
        /// check.
        /// </summary>
        private async void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            await getServerVersion();
        }

        private void btnErrorCopy_Click(object sender, RoutedEventArgs e) {
            Clipboard.SetText(this.BusyError);
        }
    }
}
