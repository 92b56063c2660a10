/*
 * Startup window that first makes sure the process is elevated, and otherwise relaunches itself
 * with the runas verb and exits. Once elevated, it copies each .ttf font from the bundled
 * App\Fonts folder into the Windows fonts folder when it is not already there, advancing a
 * progress bar per file. If any font was copied, it starts a bundled font registration tool. It
 * then opens MainWindow and hides itself.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Security.Principal;
using BrabeLio.Helper;
using BrabeLio.Components;
using System.IO;
using System.Threading.Tasks;

namespace BrabeLio
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();

            Loaded += SplashScreen_Loaded;
        }

        /// <summary>
        /// True when the current Windows identity is in the built-in Administrators role. Under
        /// UAC, a non-elevated process of an admin user returns false.
        /// </summary>
        private bool IsRunningAsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static readonly DependencyProperty ActTitleProperty = DependencyProperty.Register("ActTitle", typeof(string),
        typeof(SplashScreen), new PropertyMetadata(""));

        public string ActTitle
        {
            get { return (string)GetValue(ActTitleProperty); }
            set { SetValue(ActTitleProperty, value); }
        }

        private async void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // The relaunch path is BaseDirectory plus FriendlyName plus ".exe". This process shuts
            // down whether or not the elevated copy starts. A refused UAC prompt makes
            // Process.Start throw, which shows the error message instead.
            if (!IsRunningAsAdministrator())
            {
                // Restart program and run as admin
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName + ".exe"));
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                try
                {
                    Process.Start(startInfo);
                }
                catch (Exception)
                {
                    IMessageBoxShow.ShowError("اجرای برنامه نیاز به سطح دسترسی مدیر سیستم دارد");
                }
                Application.Current.Shutdown();
                return;
            }
            // Guards against Loaded firing again while fonts are still being copied.
            if (BusyState.IsBusy) return;
            BusyState.ShowBusy();

            var fontsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App\\Fonts");
            try
            {
                // A missing Fonts folder makes GetFiles throw, so the outer catch shows the error
                // and MainWindow is never opened.
                var fileNames = Directory.GetFiles(fontsFolder, "*.ttf", SearchOption.TopDirectoryOnly);
                ProgressMaximom = fileNames.Length;
                ProgressValue = 0;
                var runReg = false;
                foreach (var item in fileNames)
                {
                    ActTitle = Path.GetFileNameWithoutExtension(item);
                    // Each copy runs off the UI thread, one file at a time. Every await resumes on
                    // the UI thread, so ActTitle and ProgressValue are set there.
                    await Task.Run(() =>
                    {
                        var n = Path.GetFileName(item);
                        try
                        {
                            var winFonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                            n = Path.Combine(winFonts, n);
                            // Fonts already present are skipped. A copy error is swallowed per
                            // file, so one failed font does not stop the rest.
                            if (!File.Exists(n))
                            {
                                File.Copy(item, n);
                                runReg = true;
                            }
                        }
                        catch { }
                    });
                    ProgressValue++;
                }
                if (runReg)
                {
                    var fone = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App\\Reg\\FReg8664\\FontReg.exe");
                    try
                    {
                        // Started hidden with the argument "Copy" and not waited on; a start
                        // failure is ignored.
                        Process.Start(new ProcessStartInfo() { FileName = fone, UseShellExecute = false, Arguments = "Copy" , WindowStyle = ProcessWindowStyle.Hidden });
                    }
                    catch { }

                }
                new MainWindow().Show();
                Hide();
            }
            catch (Exception ex)
            {
                IMessageBoxShow.ShowError("خطایی در برنامه اتفاق افتاد" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Like the page's BusyState, this default instance is shared by every SplashScreen unless
        /// it is assigned.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty = DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel),
        typeof(SplashScreen), new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int),
        typeof(SplashScreen), new PropertyMetadata(0));

        public int ProgressValue
        {
            get { return (int)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        /// <summary>
        /// Set to the number of font files before copying; ProgressValue counts up to it.
        /// </summary>
        public static readonly DependencyProperty ProgressMaximomProperty = DependencyProperty.Register("ProgressMaximom", typeof(int),
        typeof(SplashScreen), new PropertyMetadata(0));

        public int ProgressMaximom
        {
            get { return (int)GetValue(ProgressMaximomProperty); }
            set { SetValue(ProgressMaximomProperty, value); }
        }

        private void btnCloseSmall_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
