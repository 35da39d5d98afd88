using PRIBEVIO;
using TORTELIO.Middleware.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace TORTELIO.Middleware
{
    public static class AppState
    {
        public static ObservableCollection<LogViewModel> Logs { get; set; }
        public static MainViewModel MainState { get; set; }
       // LOG PATH
        public static string Disk
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);//%USERPROFILE%\AppData\Local
            }
        }
        
        public static string AppLogPath => $"{Disk}\\ElveRel Connector Service\\logs\\App\\";
        private static string PribevioLogPath = $"{Disk}\\ElveRel Connector Service\\logs\\Foresight\\";


        // APP KEY
        public static string PackageCaller { get; set; }
        /// <summary>
        /// Static field initializers run in textual order, so PribevioLogPath must stay declared above
        /// this line or DeviceAPI would receive null.
        /// </summary>
        public static DeviceAPI DeviceAPI = new DeviceAPI(PribevioLogPath);
        public static string AppKey = "YOUR_APP_KEY";



    }
}
