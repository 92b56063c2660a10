/*
 * Holds static state for the whole process: tokens, the hardware-derived device id that MainForm
 * stores after startup, the main window instance, the API base address and the serial model.
 */
using AccSer.Models;
using System.Windows;
using System.Windows.Threading;

namespace AccSer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string UserToken { get; set; }
        public static string DeviceToken { get; set; }
        public static string DeviceId { get; set; }
        public static int AppVersion { get; set; } = 0;
        public static MainForm MainForm { get; set; }
        public static string BaseUrl = "https://api.accounting.example";
        public static SerialModel Serial { get; internal set; }
    }
}
