using System.Reflection;
using System.Windows;
using MahApps.Metro.Controls;

namespace RecoveRx
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : MetroWindow
    {
        private MetroWindow parent;

        public AboutWindow(MetroWindow window)
        {
            InitializeComponent();
            parent = window;

            Language language = new Language();
            Title = language.Main_about;
            AppNameLabel.Content = language.Main_appname;
            VersionLabel.Content = language.Main_version + " " + Assembly.GetExecutingAssembly().GetName().Version;
            Copyright1TextBlock.Text = language.Main_copyright1;
            Copyright2TextBlock.Text = language.Main_copyright2;
            CloseButton.Content = language.Main_close;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Centred over the owner once its own size is known, as FormatWindow does.
            this.Left = parent.Left + ((parent.Width - this.ActualWidth) / 2);
            this.Top = parent.Top + ((parent.Height - this.ActualHeight) / 2);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
