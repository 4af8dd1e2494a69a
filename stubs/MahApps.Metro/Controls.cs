// Stand-in for the MahApps.Metro library (not served by the package registry here): only the two
// controls that RecoveRx uses, a plain window and a busy indicator.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The base class of every RecoveRx window: a plain WPF window.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// A busy indicator shown as an indeterminate progress bar, which moves while IsActive is set
    /// and is hidden otherwise.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        public bool IsActive
        {
            get { return IsIndeterminate; }
            set
            {
                IsIndeterminate = value;
                Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
