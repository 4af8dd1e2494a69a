/*
 * Runs a recovery wizard and a card-format page inside the main window. NextButton_Click and
 * PreviousButton_Click move recoveryStep between 0 and 2 and swap the visible step grids. Leaving
 * the file-type step calls StartButton_Click at once, which records the files already in the save
 * folder and starts RecoveryWorker. RecoveryStop then raises TestDisk.bForceStopRecovery, cancels
 * the worker, counts the new files and shows the result grid. File-type choices live in the jagged
 * recoveryOption.all, which the two list views mirror and the checkbox handlers write back to. The
 * format page copies its choices into fields and hands the disk text and label to FormatWorker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using TestDisk;
using System.Management;
using System.Security.Principal;
using RecoveRx;
using MahApps.Metro.Controls;
using RecoveRx.Resources;


namespace RecoveRx
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region Recovery

        #region recovery UI events
        /// <summary>
        /// Each case is one step. Case 2 is reached from the result grid, because RecoveryStop
        /// leaves recoveryStep at 2, and it returns the wizard to the disk step.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            Language language = new Language();
            switch (recoveryStep)
            {
                //recoveryStep1->recoveryStep2
                case 0:
                    Step1_Grid.Visibility = Visibility.Hidden;
                    Step2_Grid.Visibility = Visibility.Visible;
                    recoveryStep = 1;

                    CheckBox_Grid.Visibility = Visibility.Visible;

                    TitleLabel.Content = language.Rec_step2Msg;
                    PreviousButton.Visibility = Visibility.Visible;

                    // When the index changes, this raises FileTyeListBox_SelectionChanged, which
                    // fills OptionListView with the first category; if it was already 0, no event
                    // fires and the earlier rows stay.
                    FileTyeListBox.SelectedIndex = 0;

                    break;
                //recoveryStep2->recoveryStep3
                case 1:
                    // An empty or missing folder ends the step here, and recoveryStep stays 1.
                    if (savePathTextBox.Text == "" || !Directory.Exists(savePathTextBox.Text))
                    {
                        System.Windows.MessageBox.Show(language.Rec_save, language.Main_warning,
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                    }
                    if (recoveryOption.CheckSelectItems())
                    {
                        // CheckSavePath refuses a folder on the partition being recovered, so
                        // recovered files are not written onto the disk being read.
                        if (CheckSavePath())
                        {
                            Step2_Grid.Visibility = Visibility.Hidden;
                            Step3_Grid.Visibility = Visibility.Visible;
                            recoveryStep = 2;

                            diskNameLabel.Content = currentDisk.model;
                            if (currentPartition.fsname != "")
                            {
                                partitionNameLabel.Content = currentPartition.fsname;
                            }
                            else
                            {
                                partitionNameLabel.Content = "No Name";
                            }
                            savingPathLabel.Content = savePathTextBox.Text;

                            TitleLabel.Content = language.Rec_step3Msg;
                            NextButton.Visibility = Visibility.Hidden;
                            StartButton.Visibility = Visibility.Visible;

                            PRing.IsActive = true;

                            // Clearing can raise DiskListView_SelectionChanged with no selection,
                            // which leaves currentPartition and currentDisk as they were.
                            DiskListView.Items.Clear();
                            Show();
                            // Recovery begins without a second click. StartButton_Click starts it
                            // only while StartButton reads Rec_start or "Start"; otherwise it
                            // stops.
                            StartButton_Click(sender, e);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(language.Rec_savePathError, language.Main_warning,
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(language.Rec_fileTypeError, language.Main_warning,
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                    }
                    break;
                case 2:
                    // Sleep blocks the UI thread for three seconds before the disks are scanned
                    // again.
                    Thread.Sleep(3000);
                    // RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException,
                    // so a scan already running is left to finish.
                    if(!Recovery_Scan_Worker.IsBusy)
                        Recovery_Scan_Worker.RunWorkerAsync();
                    Step4_Grid.Visibility = Visibility.Hidden;
                    Step1_Grid.Visibility = Visibility.Visible;
                    // Next stays disabled until DiskListView_SelectionChanged sees a disk picked
                    // again.
                    NextButton.IsEnabled = false;


                    recoveryStep = 0;

                    TitleLabel.Content = language.Rec_step1Msg;
                    NextButton.Content = "";
                    // Turns the button text back from Rec_restart, which RecoveryStop set on the
                    // result page.
                    NextButton.Content = language.Rec_next;
                    NextButton.Visibility = Visibility.Visible;
                    PreviousButton.Visibility = Visibility.Hidden;
                    // ExitButton is shown only on the result page.
                    ExitButton.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// Steps back by one; step 0 has no case because PreviousButton is hidden there. Going from
        /// step 3 to 2 also brings back NextButton and hides StartButton.
        /// </summary>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            Language language = new Language();
            switch (recoveryStep)
            {
                //recoveryStep2->recoveryStep1
                case 1:
                    Step1_Grid.Visibility = Visibility.Visible;
                    Step2_Grid.Visibility = Visibility.Hidden;

                    recoveryStep = 0;

                    TitleLabel.Content = language.Rec_step1Msg;
                    PreviousButton.Visibility = Visibility.Hidden;
                    break;

                //recoveryStep3->recoveryStep2
                case 2:
                    Step2_Grid.Visibility = Visibility.Visible;
                    Step3_Grid.Visibility = Visibility.Hidden;

                    recoveryStep = 1;
                    CheckBox_Grid.Visibility = Visibility.Visible;


                    NextButton.Visibility = Visibility.Visible;
                    StartButton.Visibility = Visibility.Hidden;

                    TitleLabel.Content = language.Rec_step2Msg;
                    break;
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Ends the process at once with the current exit code, without the usual WPF shutdown.
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// Centres both dialogs across a 760-wide area and stacks them around the middle of
        /// Step2_Grid; each radio button sits 20 left of and 5 above its dialog. Example: height
        /// 400 and a default dialog 200 wide by 50 high give left 280 and top 200-30-50=120 in
        /// default mode, or 200-100-50=50 in advanced mode. ActualWidth and ActualHeight are 0
        /// before the first layout.
        /// </summary>
        private void settingGroupRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RadioButton radioButton = (RadioButton)sender;

            if (radioButton == defaultRadioButton)
            {
                defaultDialog.Margin = new Thickness((760 - defaultDialog.ActualWidth) / 2, (Step2_Grid.ActualHeight / 2) - 30 - defaultDialog.ActualHeight, defaultDialog.Margin.Right, defaultDialog.Margin.Bottom);
                advancedDialog.Margin = new Thickness((760 - advancedDialog.ActualWidth) / 2, (Step2_Grid.ActualHeight / 2) + 30, advancedDialog.Margin.Right, advancedDialog.Margin.Bottom);
                defaultRadioButton.Margin = new Thickness(defaultDialog.Margin.Left - 20, defaultDialog.Margin.Top - defaultRadioButton.ActualHeight - 5, defaultRadioButton.Margin.Right, defaultRadioButton.Margin.Bottom);
                advancedRadioButton.Margin = new Thickness(advancedDialog.Margin.Left - 20, advancedDialog.Margin.Top - advancedRadioButton.ActualHeight - 5, advancedRadioButton.Margin.Right, advancedRadioButton.Margin.Bottom);
                CheckBox_Grid.Visibility = Visibility.Hidden;
            }
            else if (radioButton == advancedRadioButton)
            {
                defaultDialog.Margin = new Thickness((760 - defaultDialog.ActualWidth) / 2, (Step2_Grid.ActualHeight / 2) - 100 - defaultDialog.ActualHeight, defaultDialog.Margin.Right, defaultDialog.Margin.Bottom);
                advancedDialog.Margin = new Thickness((760 - advancedDialog.ActualWidth) / 2, (Step2_Grid.ActualHeight / 2) - 60, advancedDialog.Margin.Right, advancedDialog.Margin.Bottom);
                defaultRadioButton.Margin = new Thickness(defaultDialog.Margin.Left - 20, defaultDialog.Margin.Top - defaultRadioButton.ActualHeight - 5, defaultRadioButton.Margin.Right, defaultRadioButton.Margin.Bottom);
                advancedRadioButton.Margin = new Thickness(advancedDialog.Margin.Left - 20, advancedDialog.Margin.Top - advancedRadioButton.ActualHeight - 5, advancedRadioButton.Margin.Right, advancedRadioButton.Margin.Bottom);
                CheckBox_Grid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Greys the selected category, then builds one FileTypeListItem for each entry of that
        /// category in recoveryOption.all. Each item must be a ListBoxItem or the cast throws. With
        /// no selection, SelectedIndex is -1 and indexing all throws; defaultButton_Click catches
        /// that.
        /// </summary>
        private void FileTyeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            for (int i = 0; i < FileTyeListBox.Items.Count; i++)
            {
                if (i == FileTyeListBox.SelectedIndex)
                    ((ListBoxItem)(FileTyeListBox.Items[i])).Background = new SolidColorBrush(Colors.Gray);
                else
                    ((ListBoxItem)(FileTyeListBox.Items[i])).Background = new SolidColorBrush(Colors.Transparent);
            }

            OptionListView.Items.Clear();
            for (int i = 0; i < recoveryOption.all[FileTyeListBox.SelectedIndex].Length; i++)
            {
                FileTypeListItem FileTypeItem = new FileTypeListItem();
                FileTypeItem.TypeCheckBox.Content = recoveryOption.all[FileTyeListBox.SelectedIndex][i].name;
                FileTypeItem.TypeCheckBox.IsChecked = recoveryOption.all[FileTyeListBox.SelectedIndex][i].IsChecked;
                // IsChecked is set before the handlers are attached, so filling the list does not
                // write back into recoveryOption.
                FileTypeItem.TypeCheckBox.Checked += new RoutedEventHandler(TypeCheckBox_Checked);
                FileTypeItem.TypeCheckBox.Unchecked += new RoutedEventHandler(TypeCheckBox_Unchecked);

                FileTypeItem.CaptionLabel.Content = recoveryOption.all[FileTyeListBox.SelectedIndex][i].caption;
                OptionListView.Items.Add(FileTypeItem);
            }
        }

        /// <summary>
        /// Climbs from CheckBox to Grid to FileTypeListItem and selects that row. Its index then
        /// matches the entry index, because rows were added in the order of the category.
        /// TypeCheckBox_Checked does the same with true.
        /// </summary>
        private void TypeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OptionListView.SelectedItem = (FileTypeListItem)((Grid)((CheckBox)sender).Parent).Parent;

            recoveryOption.all[FileTyeListBox.SelectedIndex][OptionListView.SelectedIndex].IsChecked = false;
        }

        private void TypeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OptionListView.SelectedItem = (FileTypeListItem)((Grid)((CheckBox)sender).Parent).Parent;

            recoveryOption.all[FileTyeListBox.SelectedIndex][OptionListView.SelectedIndex].IsChecked = true;
        }


        private void defaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets the choices, then rebuilds the rows by calling the selection handler
            // directly; the handler ignores its arguments. Items[-1] throws when nothing is
            // selected, and the empty catch swallows it.
            recoveryOption.LoadDefault();
            try
            {
                FileTyeListBox_SelectionChanged(FileTyeListBox.Items[FileTyeListBox.SelectedIndex], null);
            }
            catch { }
        }

        private void selectButton_Click(object sender, RoutedEventArgs e)
        {
            Language LanguageClass = new Language();

            try
            {
                bool current;
                // Only selectAllButton and clearAllButton act; any other sender returns at once.
                if (sender == selectAllButton)
                    current = true;
                else if (sender == clearAllButton)
                    current = false;
                else
                    return;

                for (int i = 0; i < recoveryOption.all[FileTyeListBox.SelectedIndex].Length; i++)
                {
                    // The model and the row checkbox are both set. A change to IsChecked also
                    // fires TypeCheckBox_Checked or _Unchecked, which writes the same value and
                    // moves the OptionListView selection.
                    recoveryOption.all[FileTyeListBox.SelectedIndex][i].IsChecked = current;
                    ((FileTypeListItem)OptionListView.Items[i]).TypeCheckBox.IsChecked = current;
                }
            }
            catch
            {
                System.Windows.MessageBox.Show(LanguageClass.Rec_fileTypeError, LanguageClass.Main_warning,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // Only OK updates the path; the tooltip shows it in full in case the box cuts it off.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                savePathTextBox.Text = fbd.SelectedPath;
                savePathTextBox.ToolTip = savePathTextBox.Text;
            }
        }

        /// <summary>
        /// The button text acts as the state: Rec_start or "Start" begins a recovery, and any other
        /// text, such as Rec_stop, calls RecoveryStop.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            Language language = new Language();

            if (StartButton.Content.ToString() == language.Rec_start || StartButton.Content.ToString() == "Start")
            {
                TitleLabel.Content = language.Rec_step3Msg;

                StartButton.Content = language.Rec_stop;

                PreviousButton.Visibility = Visibility.Hidden;
                estimeteTimeLabel.Content = "00:00:00";
                elapsedTimeLabel.Content = "00:00:00";
                readingSectorLabel.Content = "";
                PRing.IsActive = true;

                // The format and card-lock tabs stay disabled until RecoveryStop enables them.
                FormatTabItem.IsEnabled = false;
                CardLockTabItem.IsEnabled = false;

                recoveredListBox.Items.Clear();

                CalculateRecoveryFiles("start");
                // The "start" branch only records paths, so emptying RecoveryFiles here makes the
                // "end" tally count this run alone.
                RecoveryFiles = new Dictionary<string, int>();

                // Blocks the UI thread for one second before the worker starts.
                Thread.Sleep(1000);

                // There are three cases: an idle worker starts now; a worker still ending after a
                // forced stop gets a one-shot completion handler; any other busy worker leads to a
                // warning and exit.
                if (!RecoveryWorker.IsBusy)
                {
                    RecoveryWorker.RunWorkerAsync(savePathTextBox.Text + "\\");
                }
                else if (TestDisk.bForceStopRecovery)
                {
                    // The stopped worker is still ending: this recovery starts as soon as it has.
                    string directory = savePathTextBox.Text + "\\";
                    // Declared as null first so the delegate can unsubscribe itself and run once.
                    // The directory is captured now, so later edits to the text box do not change
                    // it.
                    RunWorkerCompletedEventHandler startWhenEnded = null;
                    startWhenEnded = delegate
                    {
                        RecoveryWorker.RunWorkerCompleted -= startWhenEnded;
                        RecoveryWorker.RunWorkerAsync(directory);
                    };
                    RecoveryWorker.RunWorkerCompleted += startWhenEnded;
                }
                else
                {
                    System.Windows.MessageBox.Show(language.Main_restartRec, language.Main_warning,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Environment.Exit(Environment.ExitCode);
                }
            }
            else
                RecoveryStop();
        }

        /// <summary>
        /// One byte a file type, in the order of RecoveryOption.all: 1 when it is checked.
        /// </summary>
        private void SetOption(ref byte[] option)
        {
            // option needs at least one byte for every entry across all categories, or the index
            // runs past its end. Example: categories of 3 and 2 items fill indices 0 to 4.
            int i = 0;
            foreach (RecoveryOption.CheckBoxItem[] category in recoveryOption.all)
            {
                foreach (RecoveryOption.CheckBoxItem item in category)
                {
                    option[i++] = (byte)(item.IsChecked ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// False when the save path lies on the partition being recovered.
        /// </summary>
        private bool CheckSavePath()
        {
            // GetFullPath resolves a relative path first. Example: "e:\Out" gives root "E:\",
            // trimmed to "E:", and this matches the letter "E:" regardless of case. A UNC root
            // such as "\\srv\share" never looks like a drive letter.
            string root = Path.GetPathRoot(Path.GetFullPath(savePathTextBox.Text)).TrimEnd('\\');
            return !string.Equals(root, currentPartition.letter, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "start" notes the files already under the save path; "end" counts the files the
        /// recovery added under recoveryDirectory, by extension and by category, and lists them.
        /// </summary>
        private void CalculateRecoveryFiles(string step)
        {
            if (step == "start")
            {
                // Stores full paths from every subfolder, so the "end" pass can leave them out.
                recoveryDirectoryPreArray = Directory.GetFiles(savePathTextBox.Text + "\\", "*", SearchOption.AllDirectories).ToList();
                return;
            }

            // Except compares path strings exactly and also drops duplicates, so recoveryDirectory
            // must be spelled as the snapshot spelled the save path.
            recoveryDirectoryArray = Directory.GetFiles(recoveryDirectory, "*", SearchOption.AllDirectories).Except(recoveryDirectoryPreArray).ToList();
            // One counter per category, sized from recoveryOption.all.
            CalculateRecoveryResult = new int[recoveryOption.all.Length];
            foreach (string file in recoveryDirectoryArray)
            {
                // PhotoRec writes its report beside the files it recovers.
                if (Path.GetFileName(file) == "report.xml")
                {
                    continue;
                }
                // Strips the dot and lowers the case, so "A.JPG" and "b.jpg" both count under
                // "jpg". A file with no extension counts under "".
                string extension = Path.GetExtension(file).TrimStart('.').ToLower();
                int count;
                // A key that is missing leaves count at 0, so the first file stores 1.
                RecoveryFiles.TryGetValue(extension, out count);
                RecoveryFiles[extension] = count + 1;

                // A type that no category names is counted with the others.
                int category = Array.FindIndex(recoveryOption.all, items => items.Any(item => item.name.ToLower() == extension));
                // The first category with an item named after the extension wins. Example: with 5
                // categories, "xyz" matches none and is counted at index 4.
                CalculateRecoveryResult[category < 0 ? recoveryOption.all.Length - 1 : category]++;
            }

            recoveredListBox.Items.Clear();
            foreach (KeyValuePair<string, int> type in RecoveryFiles)
            {
                // Shows one "ext: n" line per extension, such as "jpg: 2", in dictionary order.
                recoveredListBox.Items.Add(type.Key + ": " + type.Value);
            }
        }

        private void RecoveryStop()
        {
            Language language = new Language();

            // Blocks the UI thread for three seconds before the stop is requested.
            Thread.Sleep(3000);

            PRing.IsActive = false;

            FormatTabItem.IsEnabled = true;
            CardLockTabItem.IsEnabled = true;
            // The flag is set before the worker is cancelled. StartButton_Click reads it to queue
            // a new run behind a worker that is still ending.
            TestDisk.bForceStopRecovery = true;
            TestDisk.stopRecovery();
            // CancelAsync only requests cancellation, so the worker may still be running when the
            // result page appears.
            RecoveryWorker.CancelAsync();

            if(!Recovery_Scan_Worker.IsBusy)
                Recovery_Scan_Worker.RunWorkerAsync();

            StartButton.Content = language.Rec_start;
            StartButton.Visibility = Visibility.Hidden;
            estimeteTimeLabel.Content = "00:00:00";
            readingSectorLabel.Content = "";
            PRing.IsActive = false;
            FormatTabItem.IsEnabled = true;
            CardLockTabItem.IsEnabled = true;

            TitleLabel.Content = language.Rec_result;

            NextButton.Content = language.Rec_restart;

            // The result page counts files while the worker may still be writing. recoveryStep
            // stays 2, so the next Next click takes case 2.
            CalculateRecoveryFiles("end");

            RecoveryDirectoryLabel.Content = recoveryDirectory;

            NextButton.Visibility = Visibility.Visible;
            PreviousButton.Visibility = Visibility.Hidden;
            ExitButton.Visibility = Visibility.Visible;
            Step3_Grid.Visibility = Visibility.Hidden;
            Step4_Grid.Visibility = Visibility.Visible;
        }

        private void formatButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBoxResult.No == System.Windows.MessageBox.Show(RecoveRx.Resources.language.Resources.msg_format_confirm, RecoveRx.Resources.language.Resources.Warning, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation))
            {
                return;
            }


            string[] args_format = new string[2];
            // isMultiDisk is true only when a comma appears after position 0. Example: "E:, F:"
            // puts it at 2, which counts, while ",E:" puts it at 0 and "E:" has none.
            if (DiskComboBox.Text.IndexOf(",") != 0 && DiskComboBox.Text.IndexOf(",") != -1)
            {
                isMultiDisk = true;
            }
            else
            {
                isMultiDisk = false;
            }
            // FormatWorker receives the disk text as shown in the combo box and the label as
            // typed.
            args_format[0] = DiskComboBox.Text;
            args_format[1] = volumnLabelTextBox.Text;




            if(ComRadioButton.IsChecked == true)
            {
                isCompleteFormat = true;
            }
            else
            {
                isCompleteFormat = false;
            }

            if (OptRadioButton.IsChecked == true)
            {
                isOptimizedFormat = true;
            }
            else
            {
                isOptimizedFormat = false;
            }

            // If none of these radio buttons is checked, formatCardType keeps whatever value it had
            // before.
            if(SDRadioButton.IsChecked == true)
            {
                formatCardType = SD_CARD;
            }
            else if (CFRadioButton.IsChecked == true)
            {
                formatCardType = CF_CARD;
            }
            else if (SJRadioButton.IsChecked == true)
            {
                formatCardType = StoreJet;
            }
            FormatUISetting(false);
            FormatInfoLabel.Visibility = System.Windows.Visibility.Hidden;
            // While isFormatting is true, Window_Closing_Alternate cancels any attempt to close
            // the window.
            isFormatting = true;
            FormatWorker.RunWorkerAsync(args_format);
        }

        /// <summary>
        /// Shows the size and file system of the disk picked, then the card type, label and
        /// format choices.
        /// </summary>
        private void DiskComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (DiskComboBox.SelectedIndex < 0)
            {
                return;
            }

            // USBVolumeList is indexed by the combo position, so the two must stay in the same
            // order.
            VolumeInfo volume = USBVolumeList[DiskComboBox.SelectedIndex];
            DiskSizeinGB = volume.size / 1073741824;
            // 1073741824 bytes is 2^30, one GiB. Example: 16,000,000,000 bytes shows "14.9 GB".
            diskSizeLabel.Content = (volume.size / 1073741824.0).ToString("F1") + " GB";
            FSLabel.Content = volume.fileSystem;
            sizeLabel.Visibility = Visibility.Visible;
            FSLabel.Visibility = Visibility.Visible;
            CardTypeGrid.Visibility = Visibility.Visible;
            VolumeLabelGrid.Visibility = Visibility.Visible;
            FormatTypeGrid.Visibility = Visibility.Visible;
            formatButton.Visibility = Visibility.Visible;
            FormatUISetting(true);
        }

        private void volumnLabelTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Editing and moving keys always pass, so a full label can still be shortened.
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Home || e.Key == Key.End) return;
            Console.Write(e.Key + "\n");
            byte[] originalBytes = Encoding.Default.GetBytes(volumnLabelTextBox.Text.ToCharArray());
            int originalLength = originalBytes.Length;
            int selectedLength = Encoding.Default.GetBytes(volumnLabelTextBox.SelectedText.ToCharArray()).Length;
            // Other keys are refused once the text that would remain after replacing the selection
            // reaches 11 bytes in Encoding.Default, where some characters take more than one byte.
            // Example: 11 single-byte characters with nothing selected are refused; selecting 2 of
            // them lets a key through.
            if (originalLength - selectedLength >= 11)
            {
                e.Handled = true;
            }
        }

        private void volumnLabelTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // After each key, any of these characters undoes the last edit. Text set without a key
            // press is not checked here.
            if (volumnLabelTextBox.Text.Contains("\"") || volumnLabelTextBox.Text.Contains("\\") || volumnLabelTextBox.Text.Contains("/") || 
                volumnLabelTextBox.Text.Contains("?") || volumnLabelTextBox.Text.Contains("<") || volumnLabelTextBox.Text.Contains(">") || 
                volumnLabelTextBox.Text.Contains("*") || volumnLabelTextBox.Text.Contains("|") || volumnLabelTextBox.Text.Contains(":") )
            {
                volumnLabelTextBox.Undo();
            }
        }


        private void Window_Closing_Alternate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isFormatting)
            {
                e.Cancel = true;
            }
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            // Stops the wmiEvent watcher before the process exits.
            wmiEvent.Stop();
            Environment.Exit(Environment.ExitCode);
        }

        #endregion

        #endregion

        private void DiskListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            // Only a DiskListItem sets the current disk and partition and enables Next. A null
            // selection, as after the list is cleared, changes nothing.
            DiskListItem item = DiskListView.SelectedItem as DiskListItem;
            if (item != null)
            {
                currentPartition = item.Partition;
                currentDisk = item.Partition.disk;
                NextButton.IsEnabled = true;
            }
            return;
        }

        private void volumnLabelTextBox_TextChanged(object sender, RoutedEventArgs e)
        {

        }

    }
}
