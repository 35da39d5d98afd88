using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using PRIBEVIO;
using Serilog;
using TORTELIO.Middleware.Behaviors;
using TORTELIO.Middleware.Constants;
using TORTELIO.Middleware.Helpers;
using TORTELIO.Middleware.ViewModels;
using WebSocketSharp.Server;

namespace TORTELIO.Middleware
{
    public partial class App : Application
    {
        /// <summary>
        /// Clients connect to ws://127.0.0.1:WebSocketPort/WebSocketPath.
        /// </summary>
        public const int WebSocketPort = 8181;
        public const string WebSocketPath = "/";

        private WebSocketServer _server;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppState.Logs = new ObservableCollection<LogViewModel>();
            AppState.MainState = new MainViewModel();
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(AppState.AppLogPath + "log.txt")
                .CreateLogger();

            // Initialize throws on a key it rejects (length, or the licence service's refusal):
            // the refusal is logged and the app runs on.
            try
            {
                DeviceAPI.Initialize(AppState.AppKey);
            }
            catch (Exception ex)
            {
                LogHelper.Write("SDK initialization failed: " + ex.Message, LogLevel.Error);
            }

            // Binding to loopback means only this machine can reach the port.
            _server = new WebSocketServer(IPAddress.Loopback, WebSocketPort);
            // websocket-sharp creates a new GcQuadBehavior for each client session.
            _server.AddWebSocketService<GcQuadBehavior>(WebSocketPath);
            _server.Start();
            LogHelper.Write($"WebSocket server listening on ws://127.0.0.1:{WebSocketPort}{WebSocketPath}");

            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // _server is still null if startup threw before creating it.
            _server?.Stop();
            AppState.DeviceAPI.Shutdown();
            // Flushes buffered log entries. It runs after the SDK shutdown so that shutdown's
            // entries are kept.
            Log.CloseAndFlush();
            base.OnExit(e);
        }
    }
}
