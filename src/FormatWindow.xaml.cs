/*
 * Shows a dialog with the fast and complete format descriptions from Language. It is centred over
 * the window passed to the constructor once loaded, and the OK button closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MahApps.Metro.Controls;

namespace RecoveRx
{
    /// <summary>
    /// Interaction logic for FormatWindow.xaml
    /// </summary>
    public partial class FormatWindow : MetroWindow
    {
        private MetroWindow parent;

        public FormatWindow(MetroWindow window)
        {
            InitializeComponent();
            parent = window;

            Language language = new Language();
            FormatInfoTextBox.Text = language.For_fastInfo + "\n\n" + language.For_completeInfo;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is known only after layout. For example, parent Left 100 and Width 800
            // with a 400-wide dialog give Left 300.
            this.Left = parent.Left + ((parent.Width - this.ActualWidth) / 2);
            this.Top = parent.Top + ((parent.Height - this.ActualHeight) / 2);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
