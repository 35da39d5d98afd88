using TORTELIO.Middleware.Helpers;
using TORTELIO.Middleware.Models;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TORTELIO.Middleware.ViewModels;

/// <summary>
/// This is the main viewmodel for the MainWindow.
/// It keeps track of devices and connections
/// </summary>
public class MainViewModel : PropertyChangedBase
{
    /// <summary>
    /// Both collections start empty in the constructor, so a view bound to them never sees null.
    /// </summary>
    private ObservableCollection<DeviceModel> _devices;
    private ObservableCollection<ConnectionModel> _connections;

    /// <summary>
    /// List of all available devices discovered
    /// </summary>
    public ObservableCollection<DeviceModel> Devices
    {
        get => _devices;
        // Replacing the whole collection raises a change notification, while adding or removing
        // items relies on the ObservableCollection's own events.
        set
        {
            _devices = value;
            OnPropertyChanged(nameof(Devices));
        }
    }

    /// <summary>
    /// List of all client service connections.
    /// </summary>
    public ObservableCollection<ConnectionModel> Connections
    {
        get => _connections;
        set
        {
            _connections = value;
            OnPropertyChanged(nameof(Connections));
        }
    }

    /// <summary>
    /// The setters are used rather than the fields, so a binding made before construction finishes
    /// still receives the values.
    /// </summary>
    public MainViewModel()
    {
        Devices = new ObservableCollection<DeviceModel>();
        Connections = new ObservableCollection<ConnectionModel>();
    }
}
