using System.Windows;

namespace RecoveRx
{
    /// <summary>
    /// The program's start: it opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
