using System.Windows.Controls;

namespace RecoveRx
{
    /// <summary>
    /// One file type of the recovery options: its check box and its caption.
    /// </summary>
    public partial class FileTypeListItem : UserControl
    {
        public FileTypeListItem()
        {
            InitializeComponent();
        }
    }
}
