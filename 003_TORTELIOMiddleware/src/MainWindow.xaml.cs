using System.Windows;

namespace TORTELIO.Middleware
{
    /// <summary>
    /// Shows the devices and connections of AppState.MainState, and the log.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = AppState.MainState;
        }
    }
}
