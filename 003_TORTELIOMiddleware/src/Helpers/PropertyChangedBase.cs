/*
 * Base class that raises PropertyChanged through BeginInvoke on the WPF application dispatcher, so
 * handlers run on the UI thread later, whatever thread set the property.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace TORTELIO.Middleware.Helpers;
public class PropertyChangedBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }));        
    }
}
