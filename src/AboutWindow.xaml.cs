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
        public AboutWindow(MetroWindow window)
        {
            InitializeComponent();
            // Centred over its owner (WindowStartupLocation), as FormatWindow centres itself.
            Owner = window;

            Language language = new Language();
            Title = language.Main_about;
            AppNameLabel.Content = language.Main_appname;
            VersionLabel.Content = language.Main_version + " " + Assembly.GetExecutingAssembly().GetName().Version;
            Copyright1TextBlock.Text = language.Main_copyright1;
            Copyright2TextBlock.Text = language.Main_copyright2;
            CloseButton.Content = language.Main_close;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
