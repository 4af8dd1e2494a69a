/*
 * Runs the window's background work for its three tabs: scanning disks and partitions for file
 * recovery, formatting USB cards, and checking for a card reader for the card lock. Tab changes
 * and WMI device events both lead to the same choices, keyed by mainTabIndex (0 runs the recovery
 * scan, 1 the format screen, 2 the card lock scan). These choices pick which BackgroundWorker to
 * start and which of diskLabelTimer and passwordCheckTimer should run. The workers query WMI or
 * call into CFormatatDLL and TestDisk off the UI thread, and they hand control changes back
 * through Dispatcher.Invoke or the worker events. FormatMain records the letter being formatted in
 * DiskPathCheck, which OnWMIEvent then uses to tell whether a removed device was the one being
 * formatted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using System.Management;
using TestDisk;
using ATA;

using MessageBox = System.Windows.MessageBox;

namespace RecoveRx
{
    public partial class MainWindow
    {
        #region < Device Detect >
        /// <summary>
        /// Handles device arrival and removal events. Only the tab shown (mainTabIndex 0, 1 or 2)
        /// decides which worker runs or which screen is reset, and a worker already busy is never
        /// started a second time.
        /// </summary>
        public void OnWMIEvent(object sender, EventArrivedEventArgs e)
        {
            // TargetInstance is the WMI object the event is about; when the event carries none,
            // nothing below runs.
            PropertyData targetInstance = e.NewEvent.Properties["TargetInstance"];
            Language language = new Language();
            
            if (targetInstance != null)
            {
                // The card lock tab polls with passwordCheckTimer, so it stops the disk label timer
                // and makes sure the poll timer is running.
                if (!CardLock_Scan_Worker.IsBusy && mainTabIndex == 2)
                {
                    CardLock_Scan_Worker.RunWorkerAsync();
                    if (diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Stop();
                    }
                    
                    if (!passwordCheckTimer.IsEnabled)
                    {
                        passwordCheckTimer.Start();
                    }
                }

                // Tab 0 stops both timers before rescanning, so neither polls while the recovery
                // disk list is rebuilt.
                if (!Recovery_Scan_Worker.IsBusy && mainTabIndex == 0)
                {
                    if (diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Stop();
                    }

                    if (passwordCheckTimer.IsEnabled)
                    {
                        passwordCheckTimer.Stop();
                    }
                    Recovery_Scan_Worker.RunWorkerAsync();
                }
              
                // Tab 1 with no format running puts the format screen back to its starting state
                // and reloads the USB disk list, so an inserted or removed card shows up as a
                // fresh choice. The return at the end keeps the removal check below from running,
                // so that check only sees tab 1 while FormatWorker is busy.
                if (!FormatWorker.IsBusy && 1 == mainTabIndex)
                {
                    if (passwordCheckTimer.IsEnabled)
                    {
                        passwordCheckTimer.Stop();
                    }
                    
                    if (!diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Start();
                    }
                    
                    // Each Invoke waits until the UI thread has run its delegate at Background
                    // priority, so these steps take effect one after another in this order while
                    // the WMI thread blocks.
                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        sizeLabel.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        FSLabel.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        diskSizeLabel.Content = language.For_selectDisk;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        CardTypeGrid.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        VolumeLabelGrid.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        FormatTypeGrid.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        formatButton.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        SDRadioButton.IsChecked = false;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        CFRadioButton.IsChecked = false;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {                        
                        // Restores the fixed default text of the volume label box.
                        volumnLabelTextBox.Text = "GALVONIA";
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        // OptRadioButton is the format choice checked by default, and
                        // ComRadioButton is cleared.
                        OptRadioButton.IsChecked = true;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        ComRadioButton.IsChecked = false;
                        return null;
                    }), null);
                   
                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        formatButton.IsEnabled = false;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        formatProgressBar.Value = 0;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        percentLabel.Content = "0%";
                        return null;
                    }), null);                                      
                                       
                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        // GetUSBStorage rebuilds DiskComboBox, so it also has to run on the UI
                        // thread, and the combo is enabled only after its items are rebuilt.
                        GetUSBStorage();
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        DiskComboBox.IsEnabled = true;
                        return null;
                    }), null);

                    return;
                }

                // For a removal during a format, the letter in DiskPathCheck, set by FormatMain,
                // is looked up among the drives still present. Example: while E is being
                // formatted, drive names look like "E:\", so Substring(0, 1) gives "E". If no
                // drive starts with "E", the card is gone and bForceOffDevice stays true.
                if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent" && mainTabIndex == 1)
                {
                    bForceOffDevice = true;
                    DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                    foreach (DriveInfo drive in drives)
                    {
                        if (drive.Name.Substring(0, 1) == DiskPathCheck)
                        {
                            bForceOffDevice = false;
                            break;
                        }
                    }

                    // Only a vanished drive resets the screen; removing some other device while
                    // the formatted letter is still present leaves the screen alone. FormatWorker
                    // itself is not stopped here.
                    if (bForceOffDevice)
                    {
                        if (passwordCheckTimer.IsEnabled)
                        {
                            passwordCheckTimer.Stop();
                        }

                        if (!diskLabelTimer.IsEnabled)
                        {
                            diskLabelTimer.Start();
                        }

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            sizeLabel.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            FSLabel.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            diskSizeLabel.Content = language.For_selectDisk;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            CardTypeGrid.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            VolumeLabelGrid.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            FormatTypeGrid.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            formatButton.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            SDRadioButton.IsChecked = false;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            CFRadioButton.IsChecked = false;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            volumnLabelTextBox.Text = "GALVONIA";
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            OptRadioButton.IsChecked = true;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            ComRadioButton.IsChecked = false;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            formatButton.IsEnabled = false;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            formatProgressBar.Value = 0;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            percentLabel.Content = "0%";
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            // Resets the estimate label to FormatTime's text for 0, which the
                            // branch above does not do.
                            format_estimateTimeLabel.Content = FormatTime(0);
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            GetUSBStorage();
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            DiskComboBox.IsEnabled = true;
                            return null;
                        }), null);

                    }
                }
            }
        }

        /// <summary>
        /// Only the TabControl's own event switches tabs: the lists inside the tabs raise
        /// SelectionChanged too, and it bubbles up to here. The first tab is selected while
        /// InitializeComponent runs, before the workers are set up, so its work waits for Loaded.
        /// </summary>
        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == MainTabControl)
            {
                mainTabIndex = MainTabControl.SelectedIndex;
                if (IsLoaded)
                {
                    StartTabWork();
                }
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartTabWork();
        }

        /// <summary>
        /// Starts the work of the tab shown, with the timers it needs, the way OnWMIEvent does
        /// for a device event. A worker already busy is not started again.
        /// </summary>
        private void StartTabWork()
        {
            // Unlike OnWMIEvent, the timers are stopped or started without checking IsEnabled, and
            // tab 1 reloads the disk list without resetting the rest of the format screen.
            if (mainTabIndex == 0)
            {
                diskLabelTimer.Stop();
                passwordCheckTimer.Stop();
                if (!Recovery_Scan_Worker.IsBusy)
                {
                    Recovery_Scan_Worker.RunWorkerAsync();
                }
            }
            else if (mainTabIndex == 1)
            {
                passwordCheckTimer.Stop();
                diskLabelTimer.Start();
                // This runs on the UI thread, so GetUSBStorage needs no Dispatcher.Invoke here.
                GetUSBStorage();
            }
            else if (mainTabIndex == 2)
            {
                diskLabelTimer.Stop();
                passwordCheckTimer.Start();
                if (!CardLock_Scan_Worker.IsBusy)
                {
                    CardLock_Scan_Worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Lists the USB disks that have drive letters, one entry each, named by its letters
        /// joined by ",".
        /// </summary>
        private void GetUSBStorage()
        {
            // USBVolumeList and DiskComboBox are cleared and filled together, so within this
            // method the combo item at index n and USBVolumeList[n] describe the same disk.
            USBVolumeList.Clear();
            DiskComboBox.Items.Clear();
            // Only drives that WMI reports with InterfaceType USB are returned.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType = 'USB'");
            foreach (ManagementObject drive in searcher.Get())
            {
                VolumeInfo volume = new VolumeInfo();
                // Convert.ToUInt64 turns a missing Size into 0.
                volume.size = Convert.ToUInt64(drive["Size"]);
                // Walks from disk to partition to logical disk. Each letter found is added, while
                // label and fileSystem keep only the values of the last logical disk visited.
                // Example: if E: is visited before F:, letters are [E:, F:], the item is "E:,F:"
                // and the label is F:'s.
                foreach (ManagementObject diskPartition in drive.GetRelated("Win32_DiskPartition"))
                {
                    foreach (ManagementObject logicalDisk in diskPartition.GetRelated("Win32_LogicalDisk"))
                    {
                        volume.letters.Add((string)logicalDisk["DeviceID"]);
                        volume.label = (string)logicalDisk["VolumeName"];
                        volume.fileSystem = (string)logicalDisk["FileSystem"];
                    }
                }
                // Disks with no drive letter are left out, since FormatMain works only by drive
                // letter.
                if (volume.letters.Count > 0)
                {
                    USBVolumeList.Add(volume);
                    DiskComboBox.Items.Add(string.Join(",", volume.letters));
                }
            }
        }
        #endregion

        #region < Recovery Scan Worker >
        private void Recovery_Scan_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // isScanStarted stays true until RunWorkerCompleted clears it and sets isScanFinished.
            isScanStarted = true;
            base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {                       
                        // The old partitions are removed before the scan starts, so they are not
                        // shown while the new scan runs.
                        DiskListView.Items.Clear();                       
                        return null;
                    }), null);

            // The list stays disabled for the whole scan, so no stale entry can be picked while
            // DiskList and PartitionList are being rebuilt.
            base.Dispatcher.Invoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(delegate
            {
                DiskListView.IsEnabled = false;
                return null;
            }), null);
            // ScanDisk runs here on the worker thread and only fills DiskList and PartitionList;
            // the list view is filled from them on completion.
            ScanDisk();
        }

        private void Recovery_Scan_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Adds the scanned partitions before the list is enabled again.
            AddDiskToDiskListView();
            isScanStarted = false;
            isScanFinished = true;
            base.Dispatcher.Invoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(delegate
            {
                DiskListView.IsEnabled = true;
                return null;
            }), null);
            
        }

        /// <summary>
        /// Fills DiskList and PartitionList with this machine's disks and their partitions.
        /// </summary>
        private void ScanDisk()
        {
            // Both lists are emptied first, so a rescan replaces the earlier results instead of
            // adding to them.
            DiskList.Clear();
            PartitionList.Clear();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject drive in searcher.Get())
            {
                // Each disk is added to DiskList whether or not it has partitions, and
                // Convert.ToInt64 gives 0 when WMI reports no Size.
                disk_t disk = new disk_t();
                disk.device = (string)drive["DeviceID"];
                disk.model = (string)drive["Model"];
                disk.size = Convert.ToInt64(drive["Size"]);
                DiskList.Add(disk);
                foreach (ManagementObject diskPartition in drive.GetRelated("Win32_DiskPartition"))
                {
                    partition_t partition = new partition_t();
                    // Each partition refers to its disk_t, so DiskList and PartitionList share
                    // these objects.
                    partition.disk = disk;
                    // WMI counts the partitions of a disk from 0, PhotoRec from 1.
                    partition.number = Convert.ToInt32(diskPartition["Index"]) + 1;
                    partition.size = Convert.ToInt64(diskPartition["Size"]);
                    // Partitions without a drive letter keep the empty letter and fsname set here.
                    partition.fsname = "";
                    partition.letter = "";
                    foreach (ManagementObject logicalDisk in diskPartition.GetRelated("Win32_LogicalDisk"))
                    {
                        partition.letter = (string)logicalDisk["DeviceID"];
                        // fsname takes the volume label from VolumeName, not from the FileSystem
                        // property, and a missing label becomes empty. With several logical disks,
                        // the last one wins.
                        partition.fsname = (string)logicalDisk["VolumeName"] ?? "";
                    }
                    PartitionList.Add(partition);
                }
            }
        }

        /// <summary>
        /// One item a partition. The scan worker may have been started from the WMI thread, so
        /// the list is filled on the UI thread.
        /// </summary>
        private void AddDiskToDiskListView()
        {
            base.Dispatcher.Invoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(delegate
            {
                // Items follow PartitionList order, one DiskListItem per partition, so disks
                // without partitions get no item.
                foreach (partition_t partition in PartitionList)
                {
                    DiskListView.Items.Add(new DiskListItem(partition));
                }
                return null;
            }), null);
        }
        #endregion

        #region < Format Worker >
        private void FormatWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Example: ReportProgress(50) sets the bar to 50, and with a Maximum of 100 the label
            // reads "50%". The int cast drops any fraction before formatting.
            formatProgressBar.Value = e.ProgressPercentage;
            percentLabel.Content = ((int)((formatProgressBar.Value / formatProgressBar.Maximum) * 100)).ToString("F0") + "%";
        }
        
        private void FormatWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Argument must be a string array of at least two items: the combo entry, such as
            // "E:,F:", and the volume label.
            string[] cmdValue = (string[])e.Argument;
            // FormatMain's result is unboxed as a bool in RunWorkerCompleted. If DoWork throws,
            // e.Error is set there and the format counts as failed.
            e.Result = FormatMain(cmdValue[0], cmdValue[1]);
        }

        private void FormatWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is read only when e.Error is null, because reading Result after an
            // exception throws.
            bool bResult = e.Error == null && (bool)e.Result;
            Language language = new Language();

            if (bResult)
            {
                MessageBox.Show(language.For_success, language.For_title, MessageBoxButton.OK, MessageBoxImage.Asterisk);                
            }
            else
            {
                MessageBox.Show(language.For_fail, language.For_title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // FormatUISetting(true) re-enables every input and both other tabs, and then the
            // option grids and the button are hidden again.
            isFormatting = false;
            FormatUISetting(true);
            CardTypeGrid.Visibility = Visibility.Hidden;
            VolumeLabelGrid.Visibility = Visibility.Hidden;
            FormatTypeGrid.Visibility = Visibility.Hidden;
            formatButton.Visibility = Visibility.Hidden;

            // This overrides the DiskComboBox state that FormatUISetting just set: after a success
            // the combo stays disabled, and after a failure it can be used to choose again.
            if (bResult)
            {
                DiskComboBox.IsEnabled = false;
            }
            else
            {
                DiskComboBox.IsEnabled = true;
            }

        }

        /// <summary>
        /// Enables or disables the format tab's inputs and the other two tabs.
        /// </summary>
        private void FormatUISetting(bool enable)
        {
            // RecoverTabItem and CardLockTabItem follow the same flag as the inputs, so the other
            // tabs are off exactly when the format inputs are.
            DiskComboBox.IsEnabled = enable;
            CardTypeGrid.IsEnabled = enable;
            VolumeLabelGrid.IsEnabled = enable;
            FormatTypeGrid.IsEnabled = enable;
            formatButton.IsEnabled = enable;
            RecoverTabItem.IsEnabled = enable;
            CardLockTabItem.IsEnabled = enable;
        }

        /// <summary>
        /// Formats each drive letter of disk ("E:" or "E:,F:") with label. Runs on FormatWorker
        /// and returns true when every letter formatted.
        /// </summary>
        private bool FormatMain(string disk, string label)
        {
            // Example: disk "E:,F:" gives the letters "E:" and "F:", and letters[i][0] takes 'E'
            // and then 'F'.
            string[] letters = disk.Split(',');
            bool bResult = true;
            // Two card types each have their own DispatcherTimer. For any other type timer is
            // null, and no timer is started.
            DispatcherTimer timer = formatCardType == StoreJet ? StoreJetFormatTimer : formatCardType == JDG_CARD ? jdgFormatTimer : null;

            for (int i = 0; i < letters.Length; i++)
            {
                char letter = letters[i][0];
                // DiskPathCheck holds the letter now being formatted, which OnWMIEvent compares
                // with the drives still present after a removal.
                DiskPathCheck = letter.ToString();
                // ret starts at -1, so a letter skipped as write protected counts as failed.
                int ret = -1;

                // A complete format skips the write protect check: with ||, IsWriteProtected is
                // not called when isCompleteFormat is true.
                if (isCompleteFormat || !IsWriteProtected(letter))
                {
                    if (timer != null)
                    {
                        // A DispatcherTimer belongs to the UI thread, so this worker starts and
                        // stops it through the Dispatcher.
                        base.Dispatcher.Invoke(new Action(timer.Start));
                    }
                    // A complete format chooses by DiskSizeinGB: 32 or less goes to Format_FAT32,
                    // so a 32 GB card gets Format_FAT32 and a 64 GB card gets Format_ExtFAT.
                    ret = isCompleteFormat ? (DiskSizeinGB <= 32 ? CFormatatDLL.Format_FAT32(letter, label) : CFormatatDLL.Format_ExtFAT(letter, label))
                                           : FormatCard(letter, label);
                    if (timer != null)
                    {
                        base.Dispatcher.Invoke(new Action(timer.Stop));
                    }
                }

                // One failed letter makes the result false, but the remaining letters are still
                // formatted.
                bResult &= ret == 0;
                // Progress is reported once per letter with integer division: with three letters
                // this reports 33, 66 and 100.
                FormatWorker.ReportProgress((i + 1) * 100 / letters.Length);
            }
            return bResult;
        }

        /// <summary>
        /// The optimized format of the card type chosen. 0 is success.
        /// </summary>
        private int FormatCard(char letter, string label)
        {
            // formatCardType picks the library call. Any other value returns -1, which FormatMain
            // counts as failure.
            switch (formatCardType)
            {
                case SD_CARD:
                    return CFormatatDLL.Format_SD(letter, label);
                case CF_CARD:
                    return CFormatatDLL.Format_CF(letter, label);
                case MMC_CARD:
                    return CFormatatDLL.Format_MMC(letter, label);
                case StoreJet:
                    IntPtr pDisk = IntPtr.Zero;
                    // OpenDisk fills pDisk. The disk is closed only when the open returned 0, and
                    // an open error is returned as it is.
                    int ret = CFormatatDLL.OpenDisk(letter, ref pDisk);
                    if (ret == 0)
                    {
                        ret = CFormatatDLL.FAT32(pDisk, label);
                        CFormatatDLL.CloseDisk(pDisk);
                    }
                    return ret;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Opens the volume of letter and checks it with CheckIsWriteProtect.
        /// </summary>
        private bool IsWriteProtected(char letter)
        {
            // Opens the volume path, such as \\.\E:, for reading and writing with read and write
            // sharing. The handle is closed right after the check, whatever the check returns.
            IntPtr hDevice = ATAClass.CreateFile(@"\\.\" + letter + ":",
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);
            bool bProtected = CFormatatDLL.CheckIsWriteProtect(hDevice);
            ATAClass.CloseHandle(hDevice);
            return bProtected;
        }
        #endregion

        #region < File Recovery Worker >
        private void RecoveryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is the folder to recover into, kept in recoveryDirectory.
            recoveryDirectory = (string)e.Argument;

            // option setting
            byte[] option = new byte[37];
            // SetOption fills the 37-byte buffer in place before it is passed to
            // TestDisk.Recovery.
            SetOption(ref option);

            // A stop requested before the worker got here skips the recovery entirely. A stopped
            // run ends as cancelled, and the flag is always cleared afterwards, so the next run
            // starts unstopped.
            if (TestDisk.bForceStopRecovery == false)
            {
                // Runs on the worker thread with the disk and partition held in currentDisk and
                // currentPartition.
                TestDisk.Recovery(currentDisk, currentPartition, recoveryDirectory, option);
            }
            e.Cancel = TestDisk.bForceStopRecovery;
            TestDisk.bForceStopRecovery = false;
        }

        /// <summary>
        /// A recovery that ended by itself, not through Stop, shows the results page just as Stop
        /// does, and leaves the stop flag cleared for the next recovery.
        /// </summary>
        private void RecoveryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                RecoveryStop();
                TestDisk.bForceStopRecovery = false;
            }
        }
        #endregion

        #region < Auth Card Worker >
        private void CardLock_Scan_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // CheckCardReaderIn fills cardInfo through ref on the worker thread, and its return
            // value reaches RunWorkerCompleted as e.Result.
            e.Result = CardLock.CheckCardReaderIn(ref cardInfo);
        }
        #endregion
    }
}
