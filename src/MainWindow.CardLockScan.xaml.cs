/*
 * Turns the integer result of the card-lock scan worker into one screen of the lock window. The
 * completed handler reads that result and the shared cardInfo slot array. For a single SD card it
 * asks CardLock.GetSDCardStatus for the switch state and compares the answer with the SwitchLock
 * values; the unlocked case is drawn by ShowUnlockedCard. Every control change is marshalled
 * through Dispatcher.Invoke, one property per call. In every path here the Lock and Unlock buttons
 * end up disabled, even when shown, so enabling them happens elsewhere.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using System.IO.Ports;

///
// <summary>
// The soft lock result
// </summary>
///
public enum SwitchLock {swlFail = 0, swlLock = 1, swlUnlock = 2};

namespace RecoveRx
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Runs after the card-lock scan worker finishes. It picks one screen state from the
        /// worker's result: CARD_READER_IN alone gives the card prompt, CARD_IN or more checks the
        /// reader slots, and 0 or less gives the RDF8 screen. Every branch sets the same set of
        /// images, buttons and password fields, so no state is left over from an earlier scan.
        /// </summary>
        void CardLock_Scan_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The delegates below capture this Language instance and read its prompt string only
            // when each one runs on the dispatcher.
            Language language = new Language();

            // e.Result must hold a boxed int: unboxing a null or another type throws here. If the
            // worker ended with an error, reading e.Result throws instead of returning a value.
            int readerFlags = (int)e.Result;

            // Exactly CARD_READER_IN means the card prompt: only the plain SD image is shown, and
            // no lock or password controls.
            if(readerFlags == CARD_READER_IN)
            {

              // message prompt
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()  {messageLabel.Content = language.Lock_cardIn;}));

              //Check SD card state
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Visible; }));
              // Hiding the lock, unlock and error images leaves SDImage as the only card picture,
              // whatever an earlier scan left visible.
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Hidden; }));

              // Check RDF8 state
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Hidden; }));

              // Disabled button is not lock or unlock
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Hidden; }));
              // Both buttons are hidden here, and the lines below also disable them, so neither
              // can be clicked in this state.
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Hidden; }));

              // Visibility and IsEnabled are independent in WPF, so a hidden button keeps its old
              // IsEnabled value unless it is cleared as well.
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

              // No lock action is possible without a card, so both password rows are hidden.
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Hidden; }));

              // This clears any result message or OK image left from an earlier password attempt.
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
              Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));

              // CARD_READER_IN is tested by equality before the CARD_IN range test. This branch
              // therefore wins even when CARD_READER_IN is itself at least CARD_IN, and the return
              // skips the slot checks.
              return;
            }
            else if(readerFlags >= CARD_IN)
            {
                // This counts slots that report a drive path. The count decides between the
                // single-card screens and the more-than-one-card error.
                int cardCount = 0;


                // The loop covers every entry of cardInfo, while the tests below read only indexes
                // 0 to 2.
                for (int i = 0; i < cardInfo.Length; i++ )
                {
                    // A slot counts only when physicalDrive is neither empty nor null; its state
                    // is not consulted. For example, a slot with state CARD_IN and an empty path
                    // adds nothing, and paths of empty, null and a drive name give cardCount 1.
                    if(cardInfo[i].physicalDrive != "" && cardInfo[i].physicalDrive != null) cardCount++;
                }

                // Two or more slots with a drive fall through to the else branch, which shows the
                // "one card only" error. For example, drives in slots 0 and 2 give cardCount 2.
                if (cardCount <= 1)
                {
                    // COMPACT card is only one
                    if (cardInfo[0].state == CARD_IN || cardInfo[0].physicalDrive != "" && cardInfo[0].physicalDrive != null)
                    {
                        // message prompt
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { messageLabel.Content = language.Lock_blockCF; }));

                        //Check SD card state
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));
                        // This block runs when slot 0's state is CARD_IN or its physicalDrive is
                        // non-empty and non-null. Because && binds tighter than ||, the two drive
                        // checks form a single term. Slot 0 gets the error image and no action
                        // controls.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Visible; }));

                        // Check RDF8 state
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Hidden; }));

                        // Disabled button is not lock or unlock
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Hidden; }));
                        // Only the error image and message are left for slot 0: no button and no
                        // password row.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Hidden; }));

                        // The buttons are disabled too, so the IsEnabled value from a previous
                        // screen cannot carry over.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

                        // The password rows are hidden because slot 0 offers no lock or unlock
                        // action.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Hidden; }));

                        // The result message and OK image are cleared so no earlier password
                        // feedback sits beside the error.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));
                    }
                    // This test is not an else of the slot 0 test. When slot 0 and slot 1 or 2
                    // both match, the SD screens below overwrite the error screen just drawn.
                    // Slots 1 and 2 match by the same rule: state CARD_IN or a drive path. Indexes
                    // 1 and 2 are read directly, so cardInfo needs at least three entries.
                    if ((cardInfo[1].state == CARD_IN) ||
                             (cardInfo[1].physicalDrive != "" && cardInfo[1].physicalDrive != null) ||
                             (cardInfo[2].state == CARD_IN) ||
                             (cardInfo[2].physicalDrive != "" && cardInfo[2].physicalDrive != null))
                    {
                        // card is SD card
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));

                        // cardInfo is passed by ref, so the callee may reassign this field as well
                        // as read it. The int it returns is compared with SwitchLock values cast
                        // to int.
                        int sdLockState = CardLock.GetSDCardStatus(ref cardInfo);

                        // Only swlLock (1) and swlUnlock (2) change the screen. Any other value,
                        // such as swlFail (0), fails both tests and leaves the method without a
                        // return or any control change, so the previous screen stays.
                        if (sdLockState == (int)SwitchLock.swlLock)
                        {
                            // message prompt
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { messageLabel.Content = language.Lock_PW2Unlock; }));

                            //Check SD card state
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));
                            // A locked card shows only the lock image. SDImage and the error image
                            // are hidden so no other picture overlaps it.
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Visible; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Hidden; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Hidden; }));

                            // Check RDF8 state
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Hidden; }));

                            // Display button is unlock
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Hidden; }));
                            // Only the unlock action fits a locked card, so LockButton stays
                            // hidden.
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Visible; }));

                            // UnlockButton is visible but disabled here, and nothing in this file
                            // enables it.
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

                            /****************************************************************/
                            // Display parameter for set password
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Visible; }));
                            // Unlocking needs one password entry, so only the first password row
                            // is shown. The confirm row stays hidden, unlike the lock screen in
                            // ShowUnlockedCard, which shows both rows.
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Visible; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Hidden; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Hidden; }));

                            // Any earlier password result is cleared before a new entry.
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));
                            /****************************************************************/
                            return;
                        }
                        else if (sdLockState == (int)SwitchLock.swlUnlock)
                        {
                            // ShowUnlockedCard sets the same controls as the other branches, with
                            // the unlock image, the lock button and both password rows visible.
                            ShowUnlockedCard();
                            // The return keeps control from falling out of the slot checks once
                            // the unlocked screen is drawn.
                            return;
                        }

                    }
                }
                else
                {
                    // message prompt
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { messageLabel.Content = language.Lock_oneCard; }));

                    //Check SD card state
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));
                    // More than one slot with a drive path gives the error image and the
                    // Lock_oneCard message, whatever the slots' types.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Hidden; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Hidden; }));
                    // The error image replaces every card picture so no single card appears
                    // selected.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Visible; }));

                    // Check RDF8 state
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Hidden; }));

                    // Disabled button is not lock or unlock
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Hidden; }));
                    // With several cards it is unclear which card to act on, so both buttons are
                    // hidden.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Hidden; }));

                    // Both buttons are disabled as well, in step with the other screens.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

                    // Both password rows are hidden because no action is offered.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Hidden; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Hidden; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Hidden; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Hidden; }));

                    // Earlier password feedback is cleared here as in the other branches.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));

                    // Returning ends the CARD_IN range handling after the error screen.
                    return;
                }

            }
            // RDF8 on
            else
            {
                // message prompt
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { messageLabel.Content = language.Lock_RDF8; }));

                //Check SD card state
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));
                // This branch handles any result of 0 or less, and it shows only the RDF8 image.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Hidden; }));
                // This branch is reached when readerFlags is below CARD_IN and not equal to
                // CARD_READER_IN. It shows the Lock_RDF8 prompt with every SD image hidden.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Hidden; }));
                // The error image is hidden too, so RDF8Image is the only picture left.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Hidden; }));

                // Check RDF8 state
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Visible; }));

                // Disabled button is not lock or unlock
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Hidden; }));
                // No card action applies in this state, so both buttons are hidden.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Hidden; }));

                // Both buttons are disabled as well, matching every other screen in this handler.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

                // The password rows are hidden because no lock or unlock is offered here.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Hidden; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Hidden; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Hidden; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Hidden; }));

                // This clears password feedback left from an earlier screen. The method then ends
                // with no explicit return.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));
            }
        }

        /// <summary>
        /// The screen for an unlocked card: it asks for a password to lock it.
        /// </summary>
        private void ShowUnlockedCard()
        {
            // A fresh Language supplies the Lock_PW2Lock prompt. The method reads no scan state
            // and only redraws the controls.
            Language language = new Language();
            // message prompt
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { messageLabel.Content = language.Lock_PW2Lock; }));

            //Check SD card state
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDImage.Visibility = Visibility.Hidden; }));
            // The unlock image is the only visible card picture. Lock, plain SD and error images
            // are hidden.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDLockImage.Visibility = Visibility.Hidden; }));
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { SDUnlockImage.Visibility = Visibility.Visible; }));
            // The error image is hidden so it cannot remain from a multi-card or slot 0 screen.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ErrorImage.Visibility = Visibility.Hidden; }));

            // Check RDF8 state
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { RDF8Image.Visibility = Visibility.Hidden; }));

            // Display button is lock
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.Visibility = Visibility.Visible; }));
            // LockButton is shown because the only action on an unlocked card is to lock it.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.Visibility = Visibility.Hidden; }));

            // LockButton is visible but disabled here, in the same way as UnlockButton on the
            // locked screen.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { LockButton.IsEnabled = false; }));
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { UnlockButton.IsEnabled = false; }));

            /****************************************************************/
            // Display parameter for set password
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordLabel.Visibility = Visibility.Visible; }));
            // Setting a lock password shows both the password row and the confirm row, while
            // unlocking shows one row.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { passwordTextBox.Visibility = Visibility.Visible; }));
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordLabel.Visibility = Visibility.Visible; }));
            // The confirm box makes a second entry possible before locking. Comparing the two is
            // not done here.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { ConfirmPasswordTextBox.Visibility = Visibility.Visible; }));

            // Result message and OK image start hidden so the screen opens without feedback from
            // an earlier attempt.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordmessageLabel.Visibility = Visibility.Hidden; }));
            // This is the last control set. The unlocked screen touches the same controls as every
            // other branch of the handler.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { PassWordOKImage.Visibility = Visibility.Hidden; }));
            /****************************************************************/
        }
    }
}
