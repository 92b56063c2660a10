/*
 * Hosts the installer wizard: one window holds a single instance of each page and switches between
 * them through the CurrentPage dependency property. Pages reach the window through App.MainWindow
 * and set CurrentPage, which fires a change callback. The callback shows the matching page and
 * awaits its CheckData, so a page refreshes each time it becomes current. The window also offers
 * helpers that route errors to the error page. Other helpers read or write text files under the
 * App subfolder of App.PathToSetup and report failure through a success flag instead of throwing.
 */
using BrabeLio.Helper;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using BrabeLio.Pages;

namespace BrabeLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Pages are created once with the window and reused, so any state they hold persists
        /// between visits.
        /// </summary>
        private CheckExistsPage checkExistsPage = new CheckExistsPage();
        private CongPage congPage = new CongPage();
        private CopyPage copyPage = new CopyPage();
        private ErrorPage errorPage = new ErrorPage();
        /// <summary>
        /// Public so other pages can hand it the setup path through App.MainWindow.
        /// </summary>
        public InstallPage installPage = new InstallPage();
        private InstallSqlPage installSqlPage = new InstallSqlPage();
        private ReadyToInstallPage readyToInstallPage = new ReadyToInstallPage();
        private ConnectionStringPage connectionStringPage = new ConnectionStringPage();
        private DeleteFilesPage deleteFilesPage = new DeleteFilesPage();

        public MainWindow()
        {
            InitializeComponent();
            // Must run before any page navigates, since pages reach this window only through
            // App.MainWindow.
            App.MainWindow = this;
            // An empty Grid is added ahead of the pages; changeChild never selects it.
            gridChildren.ItemsToShow.Add(new System.Windows.Controls.Grid());
            gridChildren.ItemsToShow.Add(checkExistsPage);
            gridChildren.ItemsToShow.Add(congPage);
            gridChildren.ItemsToShow.Add(copyPage);
            gridChildren.ItemsToShow.Add(errorPage);
            gridChildren.ItemsToShow.Add(installPage);
            gridChildren.ItemsToShow.Add(installSqlPage);
            gridChildren.ItemsToShow.Add(readyToInstallPage);
            gridChildren.ItemsToShow.Add(connectionStringPage);
            gridChildren.ItemsToShow.Add(deleteFilesPage);
            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// After half a second, moves from the default Splash value to the existence check, or from
        /// ReadyToUninstall (set by App for an uninstall launch) to file deletion. Any other
        /// starting page is left unchanged.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (CurrentPage == CurrentPageEnum.Splash)
            {
                Future.Delay(TimeSpan.FromMilliseconds(500), () => CurrentPage = CurrentPageEnum.CheckExistsPage);
            }
            else if (CurrentPage == CurrentPageEnum.ReadyToUninstall)
            {
                Future.Delay(TimeSpan.FromMilliseconds(500), 
                    () => CurrentPage = CurrentPageEnum.DeleteFiles);
            }
        }

        /// <summary>
        /// Defaults to Splash. The callback runs only when the value actually changes, so setting
        /// the current page again does not rerun its CheckData.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
        DependencyProperty.Register("CurrentPage", typeof(CurrentPageEnum),
        typeof(MainWindow), new PropertyMetadata(CurrentPageEnum.Splash, onCurrentPageChanged));

        public CurrentPageEnum CurrentPage
        {
            get { return (CurrentPageEnum)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// async void because WPF property callbacks cannot return a Task. An exception from a
        /// page's CheckData is raised on the dispatcher instead of reaching the code that set
        /// CurrentPage.
        /// </summary>
        private async static void onCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await (d as MainWindow)?.changeChild();
        }

        /// <summary>
        /// Shows the page matching CurrentPage, then awaits its CheckData. Splash, ReadyToUninstall
        /// and any other value fall to default and change nothing.
        /// </summary>
        private async Task changeChild()
        {
            switch (CurrentPage)
            {
                case CurrentPageEnum.InstallPage:
                    gridChildren.ShowChild(installPage);
                    await installPage.CheckData();
                    break;
                case CurrentPageEnum.ErrorPage:
                    gridChildren.ShowChild(errorPage);
                    await errorPage.CheckData();
                    break;
                case CurrentPageEnum.CopyPage:
                    gridChildren.ShowChild(copyPage);
                    await copyPage.CheckData();
                    break;
                case CurrentPageEnum.CongPage:
                    gridChildren.ShowChild(congPage);
                    await congPage.CheckData();
                    break;
                case CurrentPageEnum.InstallSql:
                    gridChildren.ShowChild(installSqlPage);
                    await installSqlPage.CheckData();
                    break;
                case CurrentPageEnum.CheckExistsPage:
                    gridChildren.ShowChild(checkExistsPage);
                    await checkExistsPage.CheckData();
                    break;
                case CurrentPageEnum.ReadyToInstall:
                    gridChildren.ShowChild(readyToInstallPage);
                    await readyToInstallPage.CheckData();
                    break;
                case CurrentPageEnum.ConnectionString:
                    gridChildren.ShowChild(connectionStringPage);
                    await connectionStringPage.CheckData();
                    break;
                case CurrentPageEnum.DeleteFiles:
                    gridChildren.ShowChild(deleteFilesPage);
                    await deleteFilesPage.CheckData();
                    break;
                default:
                    break;
            }
        }

        private void btnCloseSmall_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>
        /// Sends a file-copy failure to the error page. It prefixes the exception message with a
        /// fixed text, sets IsInCopyFile to true and then navigates.
        /// </summary>
        internal void ShowErrorCopyPage(System.Exception ex)
        {
            errorPage.ErrorMessage = "خطا در نصب فایل های برنامه"+ Environment.NewLine + ex.Message;
            errorPage.IsInCopyFile = true;
            CurrentPage = CurrentPageEnum.ErrorPage;
        }

        /// <summary>
        /// Counterpart of ShowErrorCopyPage with its own message prefix and IsInCopyFile set to
        /// false.
        /// </summary>
        internal void ShowErrorSqlPage(System.Exception ex)
        {
            errorPage.ErrorMessage = "خطا در نصب نرم افزارهای ضروری" + Environment.NewLine + ex.Message;
            errorPage.IsInCopyFile = false;
            CurrentPage = CurrentPageEnum.ErrorPage;
        }

        /// <summary>
        /// Reads a file under &lt;PathToSetup&gt;\App as UTF-8 lines into ListItems. For example,
        /// PathToSetup "C:\X" and fileName "a.txt" give "C:\X\App\a.txt". A missing file returns
        /// IsSuccess false with no ErrorMessage, while a read error also fills ErrorMessage, so
        /// callers can tell the two apart. A null PathToSetup makes Path.Combine throw, and that is
        /// caught like any other error.
        /// </summary>
        public async Task<ErrorExceptionResult<string>> LoadFileLines(string fileName)
        {
            var rt = new ErrorExceptionResult<string>() { IsSuccess = true };
            try
            {
                var pp = Path.Combine(App.PathToSetup, "App\\" + fileName);
                if (!File.Exists(pp))
                {
                    rt.IsSuccess = false;
                    return rt;
                }
                var itms = await File.ReadAllLinesAsync(pp,Encoding.UTF8);
                rt.ListItems = itms.ToList();
            }
            catch (System.Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }

        /// <summary>
        /// Same path rule and error handling as LoadFileLines, returning the whole text in Body.
        /// </summary>
        public async Task<ErrorExceptionResult> LoadFileData(string fileName)
        {
            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                var pp = Path.Combine(App.PathToSetup, "App\\" + fileName);
                if (!File.Exists(pp))
                {
                    rt.IsSuccess = false;
                    return rt;
                }
                rt.Body = await File.ReadAllTextAsync(pp, Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }

        /// <summary>
        /// Writes the text as UTF-8, creating or overwriting the file. There is no existence check,
        /// so a missing App folder comes back as IsSuccess false with an ErrorMessage.
        /// </summary>
        public async Task<ErrorExceptionResult> SaveFileData(string fileName, string content)
        {
            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                var pp = Path.Combine(App.PathToSetup, "App\\" + fileName);
                await File.WriteAllTextAsync(pp, content, Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }

        /// <summary>
        /// List overload that writes each item as one line, matching what LoadFileLines reads back.
        /// </summary>
        public async Task<ErrorExceptionResult> SaveFileData(string fileName, List<string> content)
        {
            var rt = new ErrorExceptionResult() { IsSuccess = true };
            try
            {
                var pp = Path.Combine(App.PathToSetup, "App\\" + fileName);
                await File.WriteAllLinesAsync(pp, content,Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                rt.IsSuccess = false;
                rt.ErrorMessage = ex.Message;
            }
            return rt;
        }
    }
}
