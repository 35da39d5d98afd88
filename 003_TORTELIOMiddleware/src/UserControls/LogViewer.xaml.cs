using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace TORTELIO.Middleware.UserControls;

public partial class LogViewer : UserControl
{
    /// <summary>
    /// Stays null until the Loaded event finds it, so scrolling is skipped for any log added before
    /// the control is loaded.
    /// </summary>
    private ScrollViewer logScrollViewer;

    public LogViewer()
    {
        InitializeComponent();
        // The handler is never detached, so the shared log collection holds a reference to this
        // control for as long as the collection lives.
        AppState.Logs.CollectionChanged += Logs_CollectionChanged;
        this.DataContext = AppState.Logs;
    }

    /// <summary>
    /// This is the event handler for the collection changed event.
    /// It allows us to scroll to the latest event added.
    /// </summary>
    private void Logs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Invoke on the UI thread
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
            // Queued at Background priority so the ListBox has laid out the new item before the
            // scroll happens.
            ScrollToBottom();

        }), DispatcherPriority.Background);
    }

    private void ScrollToBottom()
    {
        if (logScrollViewer != null)
        {
            logScrollViewer.ScrollToBottom();
        }
    }

    /// <summary>
    /// Depth-first search of the visual tree that returns the first ScrollViewer found, or null
    /// when the subtree has none.
    /// </summary>
    private ScrollViewer FindScrollViewer(DependencyObject parent)
    {
        if (parent is ScrollViewer)
        {
            return (ScrollViewer)parent;
        }
        else
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer result = FindScrollViewer(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The ListBox template, and so its ScrollViewer, exists only after loading, so the search
    /// cannot run in the constructor.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Attempt to find the ScrollViewer once the control is fully loaded.
        logScrollViewer = FindScrollViewer(logItemsControl);
    }
}
