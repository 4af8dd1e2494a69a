using System.Windows.Controls;
using TestDisk;

namespace RecoveRx
{
    /// <summary>
    /// One partition of a disk in the recovery tab's disk list.
    /// </summary>
    public partial class DiskListItem : UserControl
    {
        public partition_t Partition;

        public DiskListItem(partition_t partition)
        {
            InitializeComponent();
            Partition = partition;
            ModelLabel.Content = partition.disk.model;
            NameLabel.Content = partition.fsname != "" ? partition.fsname : "No Name";
            LetterLabel.Content = partition.letter;
            SizeLabel.Content = (partition.size / 1073741824.0).ToString("F1") + " GB";
        }
    }
}
