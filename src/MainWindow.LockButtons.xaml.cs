/*
 * Sets and clears a card password from the lock and unlock buttons, and shows the outcome in the
 * window's status images, buttons and labels. Both handlers read the password from passwordTextBox
 * and pass the shared cardInfo array by ref to CardLock, so the card call can update or replace
 * the slot records that the lock handler then inspects. The lock handler checks two entries
 * against a fixed order of rules and makes every screen change through its own Dispatcher.Invoke.
 * The unlock handler checks only the length and then sets its controls directly or hands the
 * success case to ShowUnlockedCard. Both handlers end by emptying the inputs they read, and the
 * lock handler also empties the confirmation after a failed check, so each attempt starts from
 * fresh entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Management;
using MahApps.Metro.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Management.Instrumentation;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.ExceptionServices;
using Application = System.Windows.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;
using System.Security.Cryptography;


namespace RecoveRx
{
    /// <summary>
    /// Main Windows of RecoveRx
    /// </summary>
    public partial class MainWindow
    {
        #region about_lock_button
        /// <summary>
        /// Handles the lock button. The card is locked only when both boxes hold the same text of 8
        /// to 32 characters. Otherwise the first broken rule is reported and the card is not
        /// touched. The confirmation box is emptied on every exit, so each new attempt needs the
        /// confirmation typed again.
        /// </summary>
        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            // A new Language is built on each click and captured by every delegate below, which
            // read their message text from it when they run.
            Language lang = new Language();
            // The card is touched only if all five rules hold. Length is the string's Length in
            // UTF-16 code units, and both ends are inclusive: 8 and 32 characters pass, 7 and 33
            // fail. A character outside the Basic Multilingual Plane counts as two. Only the
            // password box length is tested, which is enough because the confirmation must also be
            // equal to it.
            if (passwordTextBox.Text != "" && ConfirmPasswordTextBox.Text != "" && ConfirmPasswordTextBox.Text == passwordTextBox.Text && passwordTextBox.Text.Length >= 8 && passwordTextBox.Text.Length <= 32)
            {
                // The lock call comes before the slot checks. Because cardInfo is passed by ref,
                // the checks below read whatever the call leaves behind, which may be a different
                // array. Only a return of CARD_LockOn counts as success; any other value takes the
                // error branch.
                int ret = CardLock.SetPwdToLockDevice(ref cardInfo, passwordTextBox.Text);

                // The result is shown only when slot 0 is neither in state CARD_IN nor bound to a
                // physical drive. A null and an empty drive string both count as no drive. If slot
                // 0 is in state CARD_IN or has a drive, no branch below changes the images, buttons
                // or message, and only the boxes are cleared.
                if (cardInfo[0].state != CARD_IN && (cardInfo[0].physicalDrive == "" || cardInfo[0].physicalDrive == null))
                {
                    // Slot 1 is tested before slot 2, so when both qualify only the slot 1 branch
                    // runs. A slot qualifies by being in state CARD_IN or by a non-empty drive,
                    // and either one is enough. If neither slot qualifies, no result is shown.
                    if (cardInfo[1].state == CARD_IN || (cardInfo[1].physicalDrive != "" && cardInfo[1].physicalDrive != null))
                    {
                        // ret comes from the single lock call made before the slot checks. Both
                        // slot branches report that same outcome; there is no separate call per
                        // slot.
                        if (ret == CARD_LockOn)
                        {
                            // Invoke waits until the delegate has run. Each update therefore
                            // finishes before the next one starts, and the screen changes in the
                            // order written.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // On success the message tells the user that the password is now
                                // needed to unlock the card.
                                messageLabel.Content = lang.Lock_PW2Unlock;
                                // DispatcherOperationCallback has to return an object, and Invoke
                                // hands that value back to the caller. Every call in this method
                                // ignores it, so each delegate returns null.
                                return null;
                            }
                        , null);

                            // Each change gets its own Invoke, so the changes apply one at a time
                            // in the order written. A click handler already runs on the UI thread,
                            // so each call waits in a nested dispatcher loop, where work of higher
                            // priority than Background, such as rendering, may run first.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // On success, SDLockImage is the only one of the five status
                                // images left visible.
                                SDImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            // The success branches are the only places in this handler that make
                            // SDLockImage visible. Every failure branch hides it.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                SDLockImage.Visibility = Visibility.Visible;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // The lock handler never shows SDUnlockImage, so it is hidden on
                                // both outcomes whatever state it had before.
                                SDUnlockImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // ErrorImage is cleared on success, so an error left visible by an
                                // earlier failed lock or unlock does not stay next to the lock
                                // image.
                                ErrorImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // RDF8Image is hidden on both the success and the failure path of
                                // both slots, so it is never visible after a lock result is shown.
                                RDF8Image.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // On success the lock button is both hidden and disabled. The
                                // unlock button is made visible but stays disabled, so neither
                                // button can be clicked when this branch ends.
                                LockButton.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // The unlock button that appears here works from passwordTextBox
                                // alone, the one input this branch keeps visible.
                                // UnlockButton_Click never reads the confirmation box.
                                UnlockButton.Visibility = Visibility.Visible;
                                return null;
                            }
                        , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                          (DispatcherOperationCallback)delegate(object param0)
                          {
                              // The button is disabled as well as hidden, so the lock handler
                              // cannot run from it even if its Visibility is later set back to
                              // Visible.
                              LockButton.IsEnabled = false;
                              return null;
                          }
                      , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                         (DispatcherOperationCallback)delegate(object param0)
                         {
                             // A disabled button raises no Click, so UnlockButton_Click cannot run
                             // from this button until its IsEnabled is set to true again.
                             UnlockButton.IsEnabled = false;
                             return null;
                         }
                     , null);
                            // passwordLabel is set to Visible rather than left as it is, so it
                            // reappears even if a failed lock attempt earlier hid it.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                         (DispatcherOperationCallback)delegate(object param0)
                         {
                             // Only the first password label and box stay visible after a
                             // successful lock. The confirmation controls, the password message
                             // label and the OK image are hidden. The text in the box is cleared
                             // after the slot checks.
                             passwordLabel.Visibility = Visibility.Visible;
                             return null;
                         }
                     , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // The password box stays visible, but its text is
                                                        // emptied by the clearing calls after the slot
                                                        // checks, so it is blank when the user comes to
                                                        // unlock.
                                                        passwordTextBox.Visibility = Visibility.Visible;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // The confirmation label and box are hidden on
                                                        // success because only the lock action compares two
                                                        // entries. The unlock handler reads a single
                                                        // password.
                                                        ConfirmPasswordLabel.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // The confirmation box is hidden on both outcomes,
                                                        // so no shown lock result leaves it on screen for
                                                        // another entry.
                                                        ConfirmPasswordTextBox.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // PassWordmessageLabel is where the length warning
                                                        // is written. Hiding it keeps a warning from an
                                                        // earlier attempt off the lock screen.
                                                        PassWordmessageLabel.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // PassWordOKImage is hidden on both lock outcomes,
                                                        // and no branch in this handler ever shows it.
                                                        PassWordOKImage.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);
                        }
                        else
                        {
                            // On failure Lock_lockErr is shown, and ErrorImage is the only status
                            // image left visible.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                         (DispatcherOperationCallback)delegate(object param0)
                         {
                             // Lock_lockErr is shown for every ret other than CARD_LockOn. All
                             // failure codes from the lock call therefore give the same message,
                             // and the code itself is neither displayed nor kept.
                             messageLabel.Content = lang.Lock_lockErr;
                             return null;
                         }
                     , null);

                            // The failure branch writes the same five status images as the success
                            // branch, in the same order, and changes only which one ends up
                            // visible. Either path therefore leaves every status image in a known
                            // state.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            SDImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // Unlike the success branch, this one hides
                                                            // SDLockImage, so a failed lock never shows the
                                                            // locked picture, even if that picture was visible
                                                            // before.
                                                            SDLockImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            // SDUnlockImage stays hidden here as well, so a failed lock does not
                            // show the card as unlocked either.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            SDUnlockImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // Within this handler, ErrorImage becomes visible
                                                            // only on the failure paths. Every success path
                                                            // hides it.
                                                            ErrorImage.Visibility = Visibility.Visible;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            RDF8Image.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // After a failed lock both buttons are hidden and
                                                            // disabled and every password input is hidden, so
                                                            // this screen offers no control to try again.
                                                            LockButton.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // The unlock button is hidden here too, in contrast
                                                            // to the success path, which shows it.
                                                            UnlockButton.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // Both IsEnabled writes repeat the success path.
                                                            // Whenever a slot branch has run, neither button is
                                                            // enabled when the handler returns, whatever the
                                                            // outcome.
                                                            LockButton.IsEnabled = false;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            UnlockButton.IsEnabled = false;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // The password label and box are hidden on failure,
                                                            // while the success path makes them visible.
                                                            // Together with UnlockButton, they are the controls
                                                            // whose visibility differs between the two outcomes.
                                                            passwordLabel.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        // The password box is hidden, but its text is still
                                                                        // cleared after the slot checks, so nothing typed
                                                                        // stays behind the hidden control.
                                                                        passwordTextBox.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        ConfirmPasswordLabel.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        ConfirmPasswordTextBox.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        // PassWordmessageLabel is hidden on failure as well.
                                                                        // A length warning it held from an earlier attempt
                                                                        // stays in its Content but is not shown.
                                                                        PassWordmessageLabel.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        PassWordOKImage.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);
                        }
                    }
                    else if (cardInfo[2].state == CARD_IN || (cardInfo[2].physicalDrive != "" && cardInfo[2].physicalDrive != null))
                    {
                        // The slot 2 branch runs only when slot 1 does not qualify. Its success
                        // and failure updates are the same as those for slot 1, and the two must
                        // be kept in step when either one changes.
                        if (ret == CARD_LockOn)
                        {
                            // Same success updates as the slot 1 branch: lock image shown, lock
                            // button hidden, unlock button visible but disabled.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // The slot 2 branch shows the same Lock_PW2Unlock text as slot 1,
                                // and no message in either branch names the slot, so the two cases
                                // look the same to the user.
                                messageLabel.Content = lang.Lock_PW2Unlock;
                                return null;
                            }
                        , null);

                            // Every update in this branch matches the slot 1 success path one for
                            // one, with the same priority and in the same order.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                SDImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // The slot 2 success path shows the same SDLockImage as slot 1, so
                                // the picture does not depend on which slot held the card.
                                SDLockImage.Visibility = Visibility.Visible;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                SDUnlockImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // ErrorImage is hidden, so a slot 2 success also clears any error
                                // that an earlier failed lock or unlock left on screen.
                                ErrorImage.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                RDF8Image.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // As in slot 1, the lock button is hidden and then disabled. After
                                // a shown success, no further lock request can be sent from this
                                // screen.
                                LockButton.Visibility = Visibility.Hidden;
                                return null;
                            }
                        , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                UnlockButton.Visibility = Visibility.Visible;
                                return null;
                            }
                        , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                LockButton.IsEnabled = false;
                                return null;
                            }
                        , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                UnlockButton.IsEnabled = false;
                                return null;
                            }
                        , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                            (DispatcherOperationCallback)delegate(object param0)
                            {
                                // Slot 2 makes the same password controls visible as slot 1, so
                                // the unlock entry looks identical whichever slot held the card.
                                passwordLabel.Visibility = Visibility.Visible;
                                return null;
                            }
                        , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        passwordTextBox.Visibility = Visibility.Visible;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        ConfirmPasswordLabel.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        // The confirmation controls are hidden here as in
                                                        // slot 1. The confirmation text is still cleared
                                                        // twice after the slot checks.
                                                        ConfirmPasswordTextBox.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        PassWordmessageLabel.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                    (DispatcherOperationCallback)delegate(object param0)
                                                    {
                                                        PassWordOKImage.Visibility = Visibility.Hidden;
                                                        return null;
                                                    }
                                                , null);
                        }
                        else
                        {
                            // Same failure updates as the slot 1 branch: error image shown, and
                            // all buttons and password inputs hidden.
                            Dispatcher.Invoke(DispatcherPriority.Background,
                         (DispatcherOperationCallback)delegate(object param0)
                         {
                             // Any result other than CARD_LockOn lands here for slot 2. It is
                             // tested against the same single ret that slot 1 would have tested.
                             messageLabel.Content = lang.Lock_lockErr;
                             return null;
                         }
                     , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            SDImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // A failed slot 2 lock hides the locked picture,
                                                            // exactly as slot 1 does.
                                                            SDLockImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            SDUnlockImage.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            ErrorImage.Visibility = Visibility.Visible;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            RDF8Image.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            LockButton.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // UnlockButton is hidden for a failed slot 2 lock
                                                            // too, so a card that failed to lock offers no
                                                            // unlock control on this screen.
                                                            UnlockButton.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // Both buttons are disabled here too. After any
                                                            // shown lock result, success or failure, the window
                                                            // offers no enabled lock or unlock button.
                                                            LockButton.IsEnabled = false;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            UnlockButton.IsEnabled = false;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                        (DispatcherOperationCallback)delegate(object param0)
                                                        {
                                                            // The password inputs are hidden here as in slot 1.
                                                            // Their text is still emptied by the clearing calls
                                                            // that follow the slot checks.
                                                            passwordLabel.Visibility = Visibility.Hidden;
                                                            return null;
                                                        }
                                                    , null);
                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        passwordTextBox.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        ConfirmPasswordLabel.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        ConfirmPasswordTextBox.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        // The password message label and the OK image are
                                                                        // hidden on the slot 2 failure path, as they are for
                                                                        // slot 1.
                                                                        PassWordmessageLabel.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);

                            Dispatcher.Invoke(DispatcherPriority.Background,
                                                                    (DispatcherOperationCallback)delegate(object param0)
                                                                    {
                                                                        PassWordOKImage.Visibility = Visibility.Hidden;
                                                                        return null;
                                                                    }
                                                                , null);
                        }
                    }
                }
                // This runs after every lock attempt, including when neither slot branch ran. The
                // password therefore does not stay in the boxes once the card has been asked to
                // lock.
                Dispatcher.Invoke(DispatcherPriority.Background,
  (DispatcherOperationCallback)delegate(object param0)
  {
      // The lock call already received its own string value, so emptying Text here does not change
      // what was sent to the card.
      passwordTextBox.Text = "";
      return null;
  }
, null);
                Dispatcher.Invoke(DispatcherPriority.Background,
  (DispatcherOperationCallback)delegate(object param0)
  {
      // On this path the confirmation box is cleared here and again by the final call at the end
      // of the method. The second write of an empty string changes nothing visible.
      ConfirmPasswordTextBox.Text = "";
      return null;
  }
, null);
            }
            else if (passwordTextBox.Text == "")
            {
                // The checks run in this order, and only the first broken rule is reported. An
                // empty password wins over an empty confirmation, and a wrong length wins over a
                // mismatch. For example, "abc" with the confirmation "xyz" reports the length
                // message, not the mismatch.
                Dispatcher.Invoke(DispatcherPriority.Background,
              (DispatcherOperationCallback)delegate(object param0)
              {
                  // Lock_insertPW is chosen whenever the password box is empty, whatever the
                  // confirmation holds. For example, an empty password with the confirmation
                  // "secret12" gets this message.
                  messageLabel.Content = lang.Lock_insertPW;
                  return null;
              }
          , null);
            }
            else if (ConfirmPasswordTextBox.Text == "")
            {
                Dispatcher.Invoke(DispatcherPriority.Background,
                                        (DispatcherOperationCallback)delegate(object param0)
                                        {
                                            // This branch is reached only with a non-empty
                                            // password, so a blank confirmation is reported here
                                            // before length is tested. For example, "abc" with a
                                            // blank confirmation gets Lock_insertComPW, not the
                                            // length message.
                                            messageLabel.Content = lang.Lock_insertComPW;
                                            return null;
                                        }
                                    , null);
            }
            else if (passwordTextBox.Text.Length < 8 || passwordTextBox.Text.Length > 32)
            {
                // This message goes to PassWordmessageLabel, while the other validation messages
                // go to messageLabel, which keeps whatever it showed before. Only the password box
                // length is tested here.
                Dispatcher.Invoke(DispatcherPriority.Background,
                                        (DispatcherOperationCallback)delegate(object param0)
                                        {
                                            // Both ends are inclusive, as in the first test. A
                                            // 33-character password reaches this branch, while 32
                                            // characters with a differing confirmation fall
                                            // through to the mismatch message.
                                            PassWordmessageLabel.Content = lang.Lock_insertLength;
                                            return null;
                                        }
                                    , null);
            }
            else
            {
                // This branch is reached only when both boxes are filled and the password is 8 to
                // 32 characters long, so the one rule left broken is that the two entries differ.
                Dispatcher.Invoke(DispatcherPriority.Background,
                                 (DispatcherOperationCallback)delegate(object param0)
                                 {
                                     // The failed comparison is ordinal and case-sensitive.
                                     // "Password1" against "password1" arrives here even though
                                     // the two differ only in case, and a trailing space also
                                     // counts as a difference.
                                     messageLabel.Content = lang.Lock_insertNotMatch;
                                     return null;
                                 }
                             , null);
            }
            // This runs on every path, including validation failures. On those paths the password
            // box keeps its text, so the user retypes only the confirmation.
            Dispatcher.Invoke(DispatcherPriority.Background,
                    (DispatcherOperationCallback)delegate(object param0)
                    {
                        // On the validation failure paths this is the only clearing of the
                        // confirmation box. On the success path it is the third write of an empty
                        // string.
                        ConfirmPasswordTextBox.Text = "";
                        return null;
                    }
                , null);
        }

        /// <summary>
        /// Handles the unlock button. With a password of 8 to 32 characters the card is asked to
        /// clear its lock; an unlocked card then shows the lock screen, otherwise the error. The
        /// password box is emptied either way.
        /// </summary>
        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the lock handler, this handler sets controls directly without
            // Dispatcher.Invoke. It runs as a click handler on the UI thread, which owns those
            // controls.
            Language lang = new Language();
            // Only the length is checked. An empty box has length 0 and fails like any entry under
            // 8; then no message is shown, the card is not touched, and the box is still cleared.
            // For example, a 7-character entry just vanishes.
            if (passwordTextBox.Text.Length >= 8 && passwordTextBox.Text.Length <= 32)
            {
                // The result is compared against SwitchLock.swlUnlock cast to int, and any other
                // value, including other SwitchLock values, is treated as failure. cardInfo is
                // passed by ref as in the lock handler, but no slot is inspected here.
                if (CardLock.SetPwdToResetDevice(ref cardInfo, passwordTextBox.Text) == (int)SwitchLock.swlUnlock)
                {
                    // On success the screen update is left to ShowUnlockedCard. Apart from
                    // clearing the box below, this handler changes nothing itself on that path.
                    ShowUnlockedCard();
                }
                else
                {
                    // On failure only the message and two images change. The buttons and password
                    // controls keep their state, and the click came from an enabled unlock button,
                    // so that button stays available for another try.
                    messageLabel.Content = lang.Lock_unlockErr;
                    SDLockImage.Visibility = Visibility.Hidden;
                    // ErrorImage takes the place of the lock picture. SDImage and SDUnlockImage
                    // are left as they were.
                    ErrorImage.Visibility = Visibility.Visible;
                }
            }
            // The box is cleared on every path, including a rejected length, so a wrong or
            // too-short password has to be typed in full again.
            passwordTextBox.Text = "";
        }
        #endregion
    }
}
