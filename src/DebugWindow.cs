using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FitmentDesk
{
    /// <summary>
    /// The log window: the logger's lines of this run, read-only.
    /// </summary>
    public class DebugWindow : Window
    {
        public DebugWindow()
        {
            Title = "Fitment Desk — Log";
            Width = 900;
            Height = 560;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBox
            {
                Text = string.Join(Environment.NewLine, Logger.GetLines()),
                IsReadOnly = true,
                FontFamily = new FontFamily("Consolas, Courier New"),
                FontSize = 12,
                TextWrapping = TextWrapping.NoWrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
            };
        }

        /// <summary>
        /// Logs the exception and shows it in an error message box. Callable from any thread, also
        /// before the application or the main window exists.
        /// </summary>
        public static void ShowExceptionDialog(string context, Exception ex)
        {
            Logger.LogException(context, ex);
            Action show = () => MessageBox.Show(context + ":" + Environment.NewLine + ex.GetType().Name + ": " + ex.Message,
                "Fitment Desk", MessageBoxButton.OK, MessageBoxImage.Error);
            var app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess() && !app.Dispatcher.HasShutdownStarted)
                app.Dispatcher.Invoke(show);
            else
                show();
        }
    }
}
