/*
 * Drives the main window's password checks, volume-label check, card-type pictures and format
 * progress text from timer ticks and mouse events. The two TextChanged handlers copy the text
 * boxes into PW and ComPW. On each tick, passwordCheckTimer_Tick reads those fields and sets
 * LockButton, UnlockButton, the OK image and a message from Language. Whether ConfirmPasswordLabel
 * is visible picks between checking a password together with its confirmation or checking one
 * password alone. A second timer resets the volume label when it has a character outside ASCII
 * letters and digits, the same ranges CheckPassword accepts, and two format timers write to one
 * shared label through FormatTime.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;

namespace RecoveRx
{
    public partial class MainWindow
    {
        private void passwordCheckTimer_Tick(object sender, EventArgs e)
        {
            // A new Language is built on every tick and supplies each message text this handler
            // shows.
            Language Language = new Language();

            // Once passwordTextBox is shown, the message label is made visible too, so the
            // messages set below can be seen.
            if (PassWordmessageLabel.Visibility != Visibility.Visible && passwordTextBox.Visibility == Visibility.Visible)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { PassWordmessageLabel.Visibility = Visibility.Visible; })
                );
            }

            // A visible ConfirmPasswordLabel selects the two-field check; otherwise only PW is
            // checked, further down. Both PW and ComPW must be non-null, because their Length is
            // read straight away.
            if (ConfirmPasswordLabel.Visibility == Visibility.Visible)
            {
                // Success needs an exact match, a length from 8 to 32 inclusive, and only ASCII
                // letters or digits. For example, both fields holding "abc12345" (8 chars) passes,
                // while "abc1234" (7) falls to the length branch below.
                if (PW == ComPW && PW.Length <= 32 && PW.Length >= 8)
                {
                    if (CheckPassword(PW))
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = true; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Visible; }));

                        PassWordmessageLabel.Content = string.Empty;
                    }
                    else
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));
                        // The message is written only when the label does not already hold it, so
                        // ticks with nothing new skip the write.
                        if (PassWordmessageLabel.Content != Language.Lock_PWLimit)
                        {
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                        }
                    }
                }
                else if (PW.Length > 32 || PW.Length < 8)
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));
                    if (CheckPassword(PW))
                    {

                        if (PassWordmessageLabel.Content != Language.Lock_insertLength)
                        {
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertLength; })); ;
                        }
                    }
                    else
                    {
                        if (PassWordmessageLabel.Content != Language.Lock_PWLimit)
                        {
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                        }
                    }
                }
                else if (ComPW.Length > 32 || ComPW.Length < 8)
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));
                    if (CheckPassword(ComPW))
                    {
                        if (PW.Contains(ComPW))
                        {
                            if (PassWordmessageLabel.Content != Language.Lock_insertComPW)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertComPW; })); ;
                            }
                        }
                        else
                        {
                            if (PassWordmessageLabel.Content != Language.Lock_insertNotMatch)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertNotMatch; }));
                            }
                        }
                    }
                    else
                    {
                        // Unlike the sibling branches, this branch writes Lock_PWLimit without
                        // comparing the current content. Only ComPW's characters are tested at
                        // this point.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                    }
                }
                else
                {
                    // Both fields are 8 to 32 long but differ, so locking stays off whatever
                    // message is chosen.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));

                    // A disallowed character in either field takes precedence over both mismatch
                    // messages.
                    if (CheckPassword(PW) && CheckPassword(ComPW))
                    {
                        // A ComPW that is a shorter substring of PW counts as unfinished, e.g. PW
                        // "abcdefgh12" with ComPW "abcdefgh". Equal lengths with different text,
                        // e.g. "abcdefgh" against "abcdefgx", count as a mismatch.
                        if (PW.Contains(ComPW) && PW.Length > ComPW.Length)
                        {
                            if (PassWordmessageLabel.Content != Language.Lock_insertComPW)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertComPW; })); ;
                            }
                        }
                        else
                        {
                            if (PassWordmessageLabel.Content != Language.Lock_insertNotMatch)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertNotMatch; }));
                            }
                        }
                    }
                    else
                    {
                        if (PassWordmessageLabel.Content != Language.Lock_PWLimit)
                        {
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                        }
                    }
                }

            }
            else if (PW.Length > 32 || PW.Length < 8)
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));
                if (CheckPassword(PW))
                {
                    if (PassWordmessageLabel.Content != Language.Lock_insertLength)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_insertLength; })); ;
                    }
                }
                else
                {
                    if (PassWordmessageLabel.Content != Language.Lock_PWLimit)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                    }
                }
            }
            else
            {
                // PW is 8 to 32 long. In this mode Lock always stays disabled, and only Unlock
                // depends on the character check.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { LockButton.IsEnabled = false; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordOKImage.Visibility = Visibility.Hidden; }));

                if (CheckPassword(PW))
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = true; }));
                    if (PassWordmessageLabel.Content != "")
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = ""; }));
                    }
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UnlockButton.IsEnabled = false; }));
                    if (PassWordmessageLabel.Content != Language.Lock_PWLimit)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PassWordmessageLabel.Content = Language.Lock_PWLimit; }));
                    }
                }

            }
        }

        private void passwordTextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // The check runs on the timer, not on each keystroke, so a change shows up at the next
            // tick.
            PW = passwordTextBox.Text;
        }

        private void ConfirmPasswordTextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Feeds the confirmation branches of passwordCheckTimer_Tick, which compare ComPW with
            // PW.
            ComPW = ConfirmPasswordTextBox.Text;
        }

        /// <summary>
        /// Accepts a string only when every char is an ASCII digit (48 to 57), uppercase letter (65
        /// to 90) or lowercase letter (97 to 122). The bounds are exclusive, so 47 &lt; c &lt; 58
        /// means 48 through 57. A space, '_' or 'é' returns false at once. An empty string has
        /// nothing to reject and returns true, which is why the callers test length separately.
        /// Password must not be null, since ToCharArray is called on it.
        /// </summary>
        private bool CheckPassword(string Password)
        {
            char[] _char = Password.ToCharArray();
            foreach (char _c in _char)
            {
                if (_c > 47 && _c < 58)
                {
                    // This character is a number
                    continue;
                }
                else if (_c > 64 && _c < 91)
                {
                    // This character is an uppercase letter
                    continue;
                }
                else if (_c > 96 && _c < 123)
                {
                    // This character is a lowercase letter
                    continue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        private void CheckDiskLabelTimer_Tick(object sender, EventArgs e)
        {
            Language Language = new Language();

            // The same three character ranges as CheckPassword, checked index by index.
            char[] _char = volumnLabelTextBox.Text.ToCharArray();
            // Empty text is left alone. The default label is skipped because it contains a space,
            // which the loop rejects, so without the exemption it would be reset and warned about
            // on every tick. For example, "Disk_1" fails at '_' and is reset.
            if (volumnLabelTextBox.Text.Length > 0 && volumnLabelTextBox.Text != "JetDrive Go")
            {
                for (int i = 0; i < _char.Length; i++)
                {
                    if (_char[i] > 47 && _char[i] < 58)
                    {
                        // This character is a number
                        continue;
                    }
                    else if (_char[i] > 64 && _char[i] < 91)
                    {
                        // This character is an uppercase letter
                        continue;
                    }
                    else if (_char[i] > 96 && _char[i] < 123)
                    {
                        // This character is a lowercase letter
                        continue;
                    }
                    else
                    {
                        // The first bad character resets the label to the default, then shows one
                        // warning and stops. The reset text is exempt, so the ticks that come while
                        // the warning is open do not repeat it.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { volumnLabelTextBox.Text = "JetDrive Go"; }));
                        System.Windows.MessageBox.Show(Language.For_labelErr, Language.Main_warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

            }
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog keeps this handler waiting until AboutWindow closes. This window is
            // passed to its constructor.
            AboutWindow aboutWindow = new AboutWindow(this);
            aboutWindow.ShowDialog();
        }

        private void AboutButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new opaque brush is made on every enter and put on the sender, which must be a
            // Button or the cast throws.
            SolidColorBrush AboutButton_Background = new SolidColorBrush()
            {
                Color = Color.FromArgb(255, 194, 95, 108)
            };
            ((System.Windows.Controls.Button)sender).Background = AboutButton_Background;
        }

        private void AboutButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.Button)sender).Background = null;
        }

        private void SavePathImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The image and RecoveryDirectoryLabel both pass recoveryDirectory to Process.Start,
            // so a change to how the folder opens must be made in both handlers.
            Process.Start(recoveryDirectory);
        }

        private void RecoveryDirectoryLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(recoveryDirectory);
        }

        private void CardUI_SJ_Up_MouseEnter(object sender, MouseEventArgs e)
        {
            // The SJ card uses only Up and Move images here. Entering Up, Down or Grid_SJ swaps Up
            // for Move.
            CardUI_SJ_Up.Visibility = Visibility.Hidden;
            CardUI_SJ_Move.Visibility = Visibility.Visible;
        }

        private void CardUI_SJ_Move_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click hides both images, leaving neither showing until a later enter or leave.
            CardUI_SJ_Up.Visibility = Visibility.Hidden;
            CardUI_SJ_Move.Visibility = Visibility.Hidden;
        }

        private void CardUI_SJ_Move_MouseLeave(object sender, MouseEventArgs e)
        {
            CardUI_SJ_Up.Visibility = Visibility.Visible;
            // Thread.Sleep runs on the UI thread, so the window stops responding for 50 ms between
            // the two visibility changes.
            Thread.Sleep(50);
            CardUI_SJ_Move.Visibility = Visibility.Hidden;
        }

        private void CardUI_SJ_Down_MouseEnter(object sender, MouseEventArgs e)
        {
            CardUI_SJ_Up.Visibility = Visibility.Hidden;
            CardUI_SJ_Move.Visibility = Visibility.Visible;
        }

        private void CardUI_SJ_Down_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving Down hides Move without showing Up again.
            CardUI_SJ_Move.Visibility = Visibility.Hidden;
        }

        private void formatButton1_Click(object sender, RoutedEventArgs e)
        {
            // Only visibility changes. IsChecked is untouched, so a card chosen through the images
            // stays selected.
            SDRadioButton.Visibility = Visibility.Hidden;
            CFRadioButton.Visibility = Visibility.Hidden;
            SJRadioButton.Visibility = Visibility.Hidden;
        }

        private void Grid_SJ_MouseEnter(object sender, MouseEventArgs e)
        {
            CardUI_SJ_Up.Visibility = Visibility.Hidden;
            CardUI_SJ_Move.Visibility = Visibility.Visible;
        }

        private void ImageSJ_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void CardUI_SD_Up_MouseEnter(object sender, MouseEventArgs e)
        {
            // The SD and CF cards each have three images: Up when idle, Move on hover, Down when
            // selected. Entering swaps Up for Move.
            CardUI_SD_Move.Visibility = Visibility.Visible;
            CardUI_SD_Up.Visibility = Visibility.Hidden;
        }

        private void CardUI_SD_Up_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void CardUI_SD_Move_MouseLeave(object sender, MouseEventArgs e)
        {
            // The resting image is chosen from SDRadioButton. True shows Down, while false or a
            // null IsChecked shows Up.
            if (SDRadioButton.IsChecked == true)
            {
                CardUI_SD_Down.Visibility = Visibility.Visible;
                CardUI_SD_Up.Visibility = Visibility.Hidden;
                CardUI_SD_Move.Visibility = Visibility.Hidden;
            }
            else
            {
                CardUI_SD_Move.Visibility = Visibility.Hidden;
                CardUI_SD_Up.Visibility = Visibility.Visible;
            }
        }

        private void CardUI_SD_Move_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Checking SD makes the CF card's Up image visible. CF's Down image is not changed
            // here, and SD's own images change only on the next MouseLeave.
            SDRadioButton.IsChecked = true;

            CardUI_CF_Up.Visibility = Visibility.Visible;
        }

        private void CardUI_SD_Down_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering Down swaps it for Move. Down itself stays visible until a leave handler
            // hides it.
            CardUI_SD_Up.Visibility = Visibility.Hidden;
            CardUI_SD_Move.Visibility = Visibility.Visible;
        }

        private void ImageSD_MouseEnter(object sender, MouseEventArgs e)
        {
            // The picture over the card reacts like the card's Up image, so hovering either one
            // gives the same Move state.
            CardUI_SD_Up.Visibility = Visibility.Hidden;
            CardUI_SD_Move.Visibility = Visibility.Visible;
        }

        private void ImageSD_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same effect as CardUI_SD_Move_MouseDown, so a click on either one selects SD.
            SDRadioButton.IsChecked = true;

            CardUI_CF_Up.Visibility = Visibility.Visible;
        }

        private void ImageSD_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mirrors CardUI_SD_Move_MouseLeave, so leaving the picture settles the card the same
            // way.
            if (SDRadioButton.IsChecked == true)
            {
                CardUI_SD_Down.Visibility = Visibility.Visible;
                CardUI_SD_Up.Visibility = Visibility.Hidden;
                CardUI_SD_Move.Visibility = Visibility.Hidden;
            }
            else
            {
                CardUI_SD_Move.Visibility = Visibility.Hidden;
                CardUI_SD_Up.Visibility = Visibility.Visible;
            }
        }

        private void CardTypeGrid_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void CardUI_CF_Up_MouseEnter(object sender, MouseEventArgs e)
        {
            // The CF handlers mirror the SD ones with the two cards swapped.
            CardUI_CF_Move.Visibility = Visibility.Visible;
            CardUI_CF_Up.Visibility = Visibility.Hidden;
        }

        private void CardUI_CF_Move_MouseLeave(object sender, MouseEventArgs e)
        {
            // CFRadioButton decides between Down and Up, as SDRadioButton does for the SD card.
            if (CFRadioButton.IsChecked == true)
            {
                CardUI_CF_Down.Visibility = Visibility.Visible;
                CardUI_CF_Up.Visibility = Visibility.Hidden;
                CardUI_CF_Move.Visibility = Visibility.Hidden;
            }
            else
            {
                CardUI_CF_Move.Visibility = Visibility.Hidden;
                CardUI_CF_Up.Visibility = Visibility.Visible;
            }
        }

        private void CardUI_CF_Move_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selecting CF makes the SD card's Up image visible again.
            CFRadioButton.IsChecked = true;

            CardUI_SD_Up.Visibility = Visibility.Visible;
        }

        private void CardUI_CF_Down_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering Down swaps it for Move, as on the SD card.
            CardUI_CF_Up.Visibility = Visibility.Hidden;
            CardUI_CF_Move.Visibility = Visibility.Visible;
        }

        private void ImageCF_MouseEnter(object sender, MouseEventArgs e)
        {
            // The picture over the CF card gives the same Move state as its Up image.
            CardUI_CF_Up.Visibility = Visibility.Hidden;
            CardUI_CF_Move.Visibility = Visibility.Visible;
        }

        private void ImageCF_MouseLeave(object sender, MouseEventArgs e)
        {

            // Mirrors CardUI_CF_Move_MouseLeave.
            if (CFRadioButton.IsChecked == true)
            {
                CardUI_CF_Down.Visibility = Visibility.Visible;
                CardUI_CF_Up.Visibility = Visibility.Hidden;
                CardUI_CF_Move.Visibility = Visibility.Hidden;
            }
            else
            {
                CardUI_CF_Move.Visibility = Visibility.Hidden;
                CardUI_CF_Up.Visibility = Visibility.Visible;
            }
        }

        private void ImageCF_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same effect as CardUI_CF_Move_MouseDown.
            CFRadioButton.IsChecked = true;

            CardUI_SD_Up.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// Seconds as "hh:mm:ss".
        /// </summary>
        private string FormatTime(int seconds)
        {
            // For example, 3725 gives 3725/3600 = 1, 3725/60 % 60 = 2 and 3725 % 60 = 5, which
            // prints "01:02:05". Hours do not wrap, so 360000 prints "100:00:00". Negative input
            // keeps its sign, so -1 prints "00:00:-01".
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        /// <summary>
        /// Counts down while a JDG card is formatted.
        /// </summary>
        private void jdgFormatTimer_Tick(object sender, EventArgs e)
        {
            // The count is decremented before it is shown, so a count of N shows N-1 on the first
            // tick. Nothing in this handler stops the count at zero.
            jdgTimerCount--;
            format_estimateTimeLabel.Content = FormatTime(jdgTimerCount);
        }

        /// <summary>
        /// Counts up while a StoreJet disk is formatted.
        /// </summary>
        private void StoreJetFormatTimer_Tick(object sender, EventArgs e)
        {
            // The count is incremented before it is shown, so a count starting at 0 shows
            // "00:00:01" on the first tick. It shares format_estimateTimeLabel with
            // jdgFormatTimer_Tick.
            StoreJetTimerCount++;
            format_estimateTimeLabel.Content = FormatTime(StoreJetTimerCount);
        }

        private void FastFormatHelpIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // FormatWindow opens modally with this window as its argument, and the handler returns
            // once it closes.
            FormatWindow formatWindow = new FormatWindow(this);
            formatWindow.ShowDialog();
        }
    }
}
