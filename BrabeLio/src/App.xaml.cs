/*
 * Starts the installer by routing unhandled UI-thread exceptions to a handler that logs and shows
 * them. It then opens the splash window or, when a start argument asks to uninstall, a main window
 * already set to the uninstall page. The static properties hold install-wide state that pages and
 * windows read and write: the setup folder, mode flags and the start arguments.
 */
using BrabeLio.Components;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace BrabeLio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static MainWindow MainWindow
        {
            get; set;
        }

        /// <summary>
        /// Root folder of the installation. MainWindow's file helpers and the finish page build
        /// paths under its App subfolder, so it must be set before they run.
        /// </summary>
        public static string PathToSetup { get; internal set; }
        public static bool IsSingleSetup { get; internal set; }
        public static bool IsNetworkSetup { get; internal set; }
        public static bool Network_IsClient { get; internal set; }
        public static bool Network_IsServer { get; internal set; }
        /// <summary>
        /// Set to true by the existence check when the registry already holds an install path.
        /// </summary>
        public static bool IsInRepaireMode { get; set; }

        public static string[] StartArguments { get; set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            var show = new SplashScreen();

            // Any argument containing "uninstall", in any letter case, opens the main window on
            // the uninstall page and skips the splash. For example, with args {"/x",
            // "--Uninstall"} the loop stops at the second item.
            if (e != null && e.Args != null && e.Args.Count() > 0)
            {
                StartArguments = e.Args;

                var loadMust = false;

                foreach (var item in e.Args)
                {
                    if (item.ToLower().Contains("uninstall"))
                    {
                        loadMust = true;
                        var mw = new MainWindow()
                        {
                            CurrentPage = CurrentPageEnum.ReadyToUninstall
                        };
                        mw.Show();
                        break;
                    }
                }
                if (!loadMust)
                {
                    show.Show();
                }
            }
            else
            {
                show.Show();
            }
        }

        /// <summary>
        /// Writes the event args and exception text to two fixed log files and ignores write
        /// failures, so logging cannot raise a new exception. It then shows the exception and sets
        /// Handled so the application keeps running.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                File.WriteAllText(@"d:\setuplog.txt", e.ToString() + Environment.NewLine + e.Exception.ToString());
            }
            catch { }
            try
            {
                File.WriteAllText(@"d:\setuplog2.txt", e.ToString() + Environment.NewLine + e.Exception.ToString());
            }
            catch { }
            MessageBox.Show(e.Exception.ToString());
            e.Handled = true;
        }

        /// <summary>
        /// Same logging and handling as App_DispatcherUnhandledException.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                File.WriteAllText(@"d:\setuplog.txt", e.ToString() + Environment.NewLine + e.Exception.ToString());
            }
            catch { }
            try
            {
                File.WriteAllText(@"d:\setuplog2.txt", e.ToString() + Environment.NewLine + e.Exception.ToString());
            }
            catch { }
            MessageBox.Show(e.Exception.ToString());
            e.Handled = true;
        }
    }
}
