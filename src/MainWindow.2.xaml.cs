using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using System.Management;

using MessageBox = System.Windows.MessageBox;

namespace RecoveRx
{
    public partial class MainWindow
    {
        #region < Device Detect >
        /// <summary>
        /// Handles device arrival and removal events. Only the tab shown (TabIndex 0, 1 or 2)
        /// decides which worker runs or which screen is reset, and a worker already busy is never
        /// started a second time.
        /// </summary>
        public void OnWMIEvent(object sender, EventArrivedEventArgs e)
        {
            // The event carries the affected device as its "TargetInstance" property. When that
            // property is missing, nothing below runs.
            PropertyData u_pdDriveToBeMounted = e.NewEvent.Properties["TargetInstance"];
            Language language = new Language();
            
            if (u_pdDriveToBeMounted != null)
            {
                // The card lock tab polls with dispatcherTimer, so it stops the disk label timer
                // and makes sure the poll timer is running.
                if (!CardLock_Scan_Worker.IsBusy && TabIndex == 2)
                {
                    CardLock_Scan_Worker.RunWorkerAsync();
                    if (diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Stop();
                    }
                    
                    if (!dispatcherTimer.IsEnabled)
                    {
                        dispatcherTimer.Start();
                    }
                }

                // The recovery tab needs neither timer while it rescans, so both are stopped
                // before the scan worker starts.
                if (!Recovery_Scan_Worker.IsBusy && TabIndex == 0)
                {
                    if (diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Stop();
                    }

                    if (dispatcherTimer.IsEnabled)
                    {
                        dispatcherTimer.Stop();
                    }
                    Recovery_Scan_Worker.RunWorkerAsync();
                }
              
                // This branch resets the format tab on any device event, arrival or removal, then
                // returns. Because of that return, the removal check below runs only when
                // FormatWorker is busy.
                if (!FormatWorker.IsBusy && 1 == TabIndex)
                {
                    if (dispatcherTimer.IsEnabled)
                    {
                        dispatcherTimer.Stop();
                    }
                    
                    if (!diskLabelTimer.IsEnabled)
                    {
                        diskLabelTimer.Start();
                    }
                    
                    // This handler runs on a WMI thread, so every control change is marshalled to
                    // the UI thread. Each Invoke is synchronous, so the steps run in this order.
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
                        Grid2.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        Grid3.Visibility = Visibility.Hidden;
                        return null;
                    }), null);

                    base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {
                        Grid4.Visibility = Visibility.Hidden;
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
                        // This is the default volume label put back whenever the format screen is
                        // reset.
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
                                       
                    // The USB disk list is rebuilt only after the selection controls have been
                    // cleared. DiskComboBox is enabled again only after that.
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

                    // Returning here keeps the removal branch from resetting the same screen a
                    // second time.
                    return;
                }

                // This branch is reached on the format tab only while a format is running. It
                // checks whether the drive being formatted has gone away.
                if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent" && TabIndex == 1)
                {
                    // The device is assumed removed until a drive letter matching DiskPathCheck is
                    // found. The check compares only the first character of the drive name, for
                    // example "E" from "E:\".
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

                    // When the target drive is gone mid-format, the format screen is reset to its
                    // idle state. Unlike the branch above, this also clears the estimated time
                    // label.
                    if (bForceOffDevice)
                    {
                        if (dispatcherTimer.IsEnabled)
                        {
                            dispatcherTimer.Stop();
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
                            Grid2.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            Grid3.Visibility = Visibility.Hidden;
                            return null;
                        }), null);

                        base.Dispatcher.Invoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            Grid4.Visibility = Visibility.Hidden;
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
        #endregion

        #region < Recovery Scan Worker >
        /// <summary>
        /// Runs on the worker thread. isScanStarted is set first so other code can tell a scan is
        /// under way before the disk list is touched.
        /// </summary>
        private void Recovery_Scan_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            isScanStarted = true;
            // The old entries are cleared and the list is disabled before ScanDisk runs, so the
            // user cannot pick a stale disk during the scan.
            base.Dispatcher.Invoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate
                    {                       
                        DiskListView.Items.Clear();                       
                        return null;
                    }), null);

            base.Dispatcher.Invoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(delegate
            {
                DiskListView.IsEnabled = false;
                return null;
            }), null);
            ScanDisk();
        }

        /// <summary>
        /// Runs after ScanDisk returns, with the list still disabled. It fills the list before
        /// enabling it, so the user never sees a half-filled list they can pick from.
        /// </summary>
        private void Recovery_Scan_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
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
        #endregion

        #region < Format Worker >
        /// <summary>
        /// The percent label is computed from the bar's Maximum, not taken straight from
        /// ProgressPercentage. With Maximum 200 and a value of 50, it shows "25%".
        /// </summary>
        private void FormatWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            formatProgressBar.Value = e.ProgressPercentage;
            percentLabel.Content = ((int)((formatProgressBar.Value / formatProgressBar.Maximum) * 100)).ToString("F0") + "%";
        }
        
        /// <summary>
        /// e.Argument must be a string array of at least two items. Those two items become the two
        /// arguments to FormatMain.
        /// </summary>
        private void FormatWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] cmdValue = new string[2];
            cmdValue = (string[])e.Argument;
            // FormatMain's result is unboxed as a bool in RunWorkerCompleted. If DoWork throws,
            // reading e.Result there throws as well.
            e.Result = FormatMain((string)cmdValue[0], (string)cmdValue[1]);
        }

        /// <summary>
        /// The message box is shown before the UI is unlocked. The format controls stay disabled
        /// until the user dismisses it.
        /// </summary>
        private void FormatWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool bResult = (bool)e.Result;
            Language language = new Language();

            if (bResult)
            {
                MessageBox.Show(language.For_success, language.For_title, MessageBoxButton.OK, MessageBoxImage.Asterisk);                
            }
            else
            {
                MessageBox.Show(language.For_fail, language.For_title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            isFormatting = false;
            FormatUISetting(true);
            Grid2.Visibility = Visibility.Hidden;
            Grid3.Visibility = Visibility.Hidden;
            Grid4.Visibility = Visibility.Hidden;
            formatButton.Visibility = Visibility.Hidden;

            // After a successful format the disk choice stays locked. After a failure it is
            // enabled so another attempt can be made.
            if (bResult)
            {
                DiskComboBox.IsEnabled = false;
            }
            else
            {
                DiskComboBox.IsEnabled = true;
            }

        }
        #endregion

        #region < File Recovery Worker >
        /// <summary>
        /// Stores the target folder in recoveryDirectory, then builds the 37-byte option block that
        /// SetOption fills before it is passed to TestDisk.Recovery.
        /// </summary>
        private void RecoveryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            recoveryDirectory = (string)e.Argument;

            // option setting
            byte[] option = new byte[37];
            SetOption(ref option);

            // A stop requested before the worker got here skips the recovery entirely. The flag is
            // always cleared afterwards, so the next run starts unstopped.
            if (TestDisk.bForceStopRecovery == false)
            {
                TestDisk.Recovery(currentDisk, currentPartition, recoveryDirectory, option);
            }
            TestDisk.bForceStopRecovery = false;
        }

        private void RecoveryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion

        #region < Auth Card Worker >
        /// <summary>
        /// Puts the raw int from CheckCardReaderIn into e.Result. cardInfo is filled through the
        /// ref argument and is read elsewhere.
        /// </summary>
        private void CardLock_Scan_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            int ret = CardLock.CheckCardReaderIn(ref cardInfo);
            e.Result = ret;
        }
        #endregion
    }
}
