/*
 * Handles the stage configuration controls of the main window. Each control handler turns the
 * user's choice into a three-letter parameter command for the active stage through
 * TransmitActiveStageCmd, and most handlers follow it with TransmitActiveStageRequest for the same
 * parameter so the table is refreshed. A new motor control method or PWM frequency is sent only
 * while myController.ActiveStage.MotorOn is 0. Otherwise the stored value is sent again and the
 * combobox is put back. Two mode radios lock or unlock a fixed set of parameter controls, with
 * unlocking behind a confirmation box and a password dialog. Menu handlers close the window, store
 * or import stage settings through file dialogs, and edit the terminal preferences.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Wpf;
using System.Windows.Threading;
using SELNOVIA.Controller;
using System.IO.Ports;
using Microsoft.Win32;

namespace WPF_MA10
{
    public partial class mainMicos : Window
    {
        #region Motor Control Method Event Handler

        /// <summary>
        /// Handles when the user selects a new Motor Control Method.  This function takes care of transmitting and receiving the proper
        /// logic depending on the combobox option. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbMTC_DropDownClosed(object sender, EventArgs e)
        {
            // This is cleared before anything is sent, on both the motor-off path and the motor-on
            // path.
            axis_change_flag = false; //DO NOT remove this flag

            TransmitActiveStageRequest("MOT", true); //we are doing this to stop polling during timer call outs

            // the user has switched selections
            // SelectedIndex is 0-based and the MTC values are 1-based, so index 0 sends 1. With
            // nothing selected the index is -1, which sends 0.
            int selectedItem = cbMTC.SelectedIndex + 1;
            // New values are applied only with the motor off. With the motor on, the else branch
            // leaves the stage on its stored method.
            if (myController.ActiveStage.MotorOn == 0)
            {
                // switching to stepper motor selection method - 1          
                if (cbMTC.SelectedIndex < 0)
                {
                    // With no entry selected the stage is sent 0. The stored method, the combobox
                    // and the per-method setup below are left alone, but the MTC request and the
                    // two refresh calls after this if/else still run.
                    TransmitActiveStageCmd("MTC", selectedItem.ToString(), false);
                    // 1 is Stepper - IncrEncStepAdaptiv, 2 is LinearenCo, 3 is QuadaRencOder7QCLaserScale, 4 is QuadaRencOder7QCLaserScale
                }
                else
                {
                    TransmitActiveStageCmd("MTC", selectedItem.ToString(), false);

                    // The chosen method is stored before the dispatch below. The dispatch reads it
                    // back from MotorControlMethod, not from selectedItem.
                    myController.ActiveStage.MotorControlMethod = selectedItem;
                    // The dispatch works on the stored value. 1 calls nanodrive_mtc1, 2 calls
                    // nanodrive_mtc2, and any value above 2 calls nanodrive_mtc3and4. For example,
                    // picking the third entry (index 2) stores 3 and takes the last branch.
                    if (myController.ActiveStage.MotorControlMethod == 1)
                    {
                        nanodrive_mtc1();
                    }

                    else if (myController.ActiveStage.MotorControlMethod == 2)
                    {
                        nanodrive_mtc2();
                    }
                    else if (myController.ActiveStage.MotorControlMethod > 2)
                    {
                        nanodrive_mtc3and4();
                    }
                    // This maps the stored 1-based method back to a 0-based index, for example
                    // method 3 to index 2. After the helpers above have run, the combobox shows
                    // the method held in ActiveStage.
                    cbMTC.SelectedIndex = myController.ActiveStage.MotorControlMethod - 1;

                }

                // update the table with the new values
                TransmitActiveStageRequest("MTC", true); //we are doing this to stop the polling during this timer call out
                // Both calls run after the MTC command and the MTC request have been issued,
                // whether or not an entry was selected.
                restartAllConfigBoxes();
                postConfiguration();
            }
            else
            {
                // With the motor on, the method the stage already holds is sent again instead of
                // the new choice, as cbPWM_DropDownClosed does, and the local method is not
                // updated. The combobox reverts to the stored method, so stage and view agree.
                TransmitActiveStageCmd("MTC", myController.ActiveStage.MotorControlMethod.ToString(), false);
                // If the stored method were 0, this index would be -1, which leaves the combobox
                // with no selection.
                cbMTC.SelectedIndex = myController.ActiveStage.MotorControlMethod - 1;
            }
        }

        #endregion


        private void cbPWM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Handles when the user selects a new PWM Frequency.  This function takes care of transmitting and receiving the proper
        /// logic depending on the combobox option.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPWM_DropDownClosed(object sender, EventArgs e)
        {

            // set the PWM frequency
            int id;
            // The same motor-off rule as in cbMTC_DropDownClosed applies: only then is the chosen
            // frequency sent.
            if (myController.ActiveStage.MotorOn == 0)
            {
                // The list index is 0-based and each step is PWM_FREQUENCY_STEP wide, so index n sends
                // PWM_FREQUENCY_STEP * (n + 1). With PWM_FREQUENCY_STEP = 20, index 2 sends 60.
                id = PWM_FREQUENCY_STEP * cbPWM.SelectedIndex + PWM_FREQUENCY_STEP;
                // With no entry selected the index is -1, so -STEP + STEP sends 0 whatever the
                // step size is.
                TransmitActiveStageCmd("PWM", id.ToString(), false);

            }
            else
            {
                // With the motor on, the stored frequency is sent again. The combobox is then
                // pointed back at it with the inverse of the formula above, (frequency - step) /
                // step in integer division. With a step of 20, a stored 60 gives (60 - 20) / 20 =
                // 2. In both branches a PWM request with false follows.
                TransmitActiveStageCmd("PWM", myController.ActiveStage.PWMFrequency.ToString(), false);
                // return back to the correct selection
                cbPWM.SelectedIndex = (Convert.ToInt32(myController.ActiveStage.PWMFrequency) - PWM_FREQUENCY_STEP) / PWM_FREQUENCY_STEP;
            }

            // update the table with the new values
            TransmitActiveStageRequest("PWM", false);
        }


        /// <summary>
        /// Enables the encoder direction to be set to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbEncoderDefault_Checked(object sender, RoutedEventArgs e)
        {
            // change the encoder state
            rbEPLd.IsChecked = true;
            // Both buttons of the pair are set explicitly before EPL 0 is sent. The follow-up
            // request passes false, whereas rbEPLd_Click and rbEPLr_Click send the same values and
            // pass true.
            rbEPLr.IsChecked = false;


            // 0 selects default encoder polarity, here and in rbEPLd_Click.
            // rbEncoderReverse_Checked and rbEPLr_Click send 1.
            TransmitActiveStageCmd("EPL", "0", false);

            // update the table with the new values
            TransmitActiveStageRequest("EPL", false);

        }


        /// <summary>
        /// Enables the encoder direction to be set to reverse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbEncoderReverse_Checked(object sender, RoutedEventArgs e)
        {

            // change the encoder state
            rbEPLd.IsChecked = false;
            // This mirrors rbEncoderDefault_Checked with the checked states swapped, followed by
            // the same request with false.
            rbEPLr.IsChecked = true;

            TransmitActiveStageCmd("EPL", "1", false);

            // update the table with the new values
            TransmitActiveStageRequest("EPL", false);

        }


        /// <summary>
        /// Enables the motor acceleration mode to expert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMODEe_Click(object sender, RoutedEventArgs e)
        {
            // message about the mode
            MessageBoxResult mr = System.Windows.MessageBox.Show("The product is shipped with the appropriate parameters set. Changing these could cause fatal errors. Are you sure you want to enter Expert Mode? ", "WARNING", MessageBoxButton.YesNo);

            // Answering No reverts to default mode. The radios are reset first because
            // rbMODEd_Click acts only when rbMODEd is checked. That method then shows its own
            // warning and dims the parameter controls.
            if (mr == MessageBoxResult.No)
            {
                rbMODEd.IsChecked = true;
                rbMODEe.IsChecked = false;
                rbMODEd_Click(sender, e);
            }
            else if (mr == MessageBoxResult.Yes)
            {

                // A Windows Forms dialog is built in code to take the password. The same instance
                // is kept and shown again on every retry of the loop below.
                System.Windows.Forms.Form newF = new System.Windows.Forms.Form(); //Form representing the msg box
                newF.Text = "ENTER PASSWORD";
                // The FixedDialog border, with no maximize or minimize box, keeps the 300 by 150
                // layout from being resized by the user.
                newF.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                newF.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                newF.Width = 300;
                newF.Height = 150;
                newF.MaximizeBox = false;
                newF.MinimizeBox = false;
                // AutoScaleMode.None keeps the pixel positions and sizes set here unscaled on
                // high-DPI displays.
                newF.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;


                System.Windows.Forms.TextBox tb = new System.Windows.Forms.TextBox(); //Textbox containing password
                tb.Location = new System.Drawing.Point(10, 10);
                tb.Width = 240;
                tb.Height = 30;
                // PasswordChar masks each typed character with an asterisk. tb.Text still holds
                // the real input used in the comparison below.
                tb.PasswordChar = '*';
                // This font is created here with new and is released explicitly after the loop.
                tb.Font = new System.Drawing.Font("Calibri", 15);

                System.Windows.Forms.Button OkButton = new System.Windows.Forms.Button(); //Ok button
                OkButton.Text = "OK";
                OkButton.Location = new System.Drawing.Point(80, 80);
                // Giving each button a DialogResult makes a click close the modal form, and that
                // value becomes the return value of ShowDialog.
                OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;

                System.Windows.Forms.Button CancelButton = new System.Windows.Forms.Button(); //Cancel button 
                CancelButton.Text = "Cancel";
                CancelButton.Location = new System.Drawing.Point(160, 80);
                CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;



                newF.Controls.Add(tb); //Add controls to the form
                newF.Controls.Add(OkButton);
                newF.Controls.Add(CancelButton);
                // AcceptButton and CancelButton map the Enter key to OK and the Escape key to
                // Cancel.
                newF.AcceptButton = OkButton;
                newF.CancelButton = CancelButton;

                // The loop runs until a correct entry (break on success) or a cancel (break after
                // reverting), and a wrong entry reshows the same form. A form shown with
                // ShowDialog is hidden, not disposed, when it closes. That is why it can be shown
                // again here and is disposed after the loop.
                while (true)
                {
                    // Only OK counts as an attempt. The Cancel button, Escape, or closing by the
                    // title bar all return Cancel and land in the else branch.
                    if (newF.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The whole text is compared exactly and case-sensitively with a fixed
                        // string. There is no trimming, so a leading or trailing space makes the
                        // entry fail.
                        if (tb.Text == "1234")
                        {
                            System.Windows.MessageBox.Show("Password correct!", "SUCCESS");
                            // After the success message, a fixed command string, trailing space
                            // included, is sent through TransmitCommand before any control is
                            // unlocked.
                            TransmitCommand("0LCK23982 ", false);
                            // Unlocking runs only while the expert radio is still checked. Each
                            // control is enabled by setting Focusable and IsHitTestVisible to true
                            // and Opacity to 1, the exact reverse of rbMODEd_Click. A control
                            // added to one list needs adding to the other.
                            if (rbMODEe.IsChecked == true)
                            {
                                // The expert radio is made unclickable and the default radio
                                // clickable. The only way out of expert mode is then through
                                // rbMODEd_Click.
                                rbMODEe.Focusable = false;
                                rbMODEe.IsHitTestVisible = false;
                                rbMODEd.Focusable = true;
                                rbMODEd.IsHitTestVisible = true;
                                rbMODEd.IsChecked = false;
                                rbMODEe.IsChecked = true;
                                rbEPLd.Focusable = true;
                                rbEPLd.IsHitTestVisible = true;
                                rbEPLd.Opacity = 1;
                                rbEPLr.Focusable = true;
                                rbEPLr.IsHitTestVisible = true;
                                rbEPLr.Opacity = 1;
                                rbMPLd.Focusable = true;
                                rbMPLd.IsHitTestVisible = true;
                                rbMPLd.Opacity = 1;
                                rbMPLr.Focusable = true;
                                rbMPLr.IsHitTestVisible = true;
                                rbMPLr.Opacity = 1;
                                rbLPLd.Focusable = true;
                                rbLPLd.IsHitTestVisible = true;
                                rbLPLd.Opacity = 1;
                                rbLPLr.Focusable = true;
                                rbLPLr.IsHitTestVisible = true;
                                rbLPLr.Opacity = 1;
                                rbHCGn.Focusable = true;
                                rbHCGn.IsHitTestVisible = true;
                                rbHCGn.Opacity = 1;
                                rbHCGp.Focusable = true;
                                rbHCGp.IsHitTestVisible = true;
                                rbHCGp.Opacity = 1;
                                rbLDRd.Focusable = true;
                                rbLDRd.IsHitTestVisible = true;
                                rbLDRd.Opacity = 1;
                                rbLDRr.Focusable = true;
                                rbLDRr.IsHitTestVisible = true;
                                rbLDRr.Opacity = 1;
                                cbLCG.Focusable = true;
                                cbLCG.IsHitTestVisible = true;
                                cbLCG.Opacity = 1;
                                tbENC.Focusable = true;
                                tbENC.IsHitTestVisible = true;
                                tbENC.Opacity = 1;
                                tbREZ_1.Focusable = true;
                                tbREZ_1.IsHitTestVisible = true;
                                tbREZ_1.Opacity = 1;
                                tbHSC_1.Focusable = true;
                                tbHSC_1.IsHitTestVisible = true;
                                tbHSC_1.Opacity = 1;
                                rbEDCe.Focusable = true;
                                rbEDCe.IsHitTestVisible = true;
                                rbEDCe.Opacity = 1;
                                rbEDCd.Focusable = true;
                                rbEDCd.IsHitTestVisible = true;
                                rbEDCd.Opacity = 1;
                                cbEAD.Focusable = true;
                                cbEAD.IsHitTestVisible = true;
                                cbEAD.Opacity = 1;

                                // tbVMX_1 and tbAMX_1 are unlocked only in CONFIG operating mode
                                // and only for firmware strings starting with one of the two
                                // prefixes below. In every other case they stay as rbMODEd_Click
                                // left them.
                                if (myController.OpMode == SELNOVIA.Controller.MMC100.opStates.CONFIG)    // controller is off so allow the virtual address to change its values
                                {
                                    // The null check keeps StartsWith from being called on a
                                    // missing firmware version, which would throw.
                                    if (myController.ActiveStage.FirmwareVersion != null)
                                    {
                                        // The ordinal comparison matches the prefix character by
                                        // character, independent of culture. The two prefixes
                                        // start with different letters, so at most one of these
                                        // two blocks runs.
                                        if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal))
                                        {
                                            tbVMX_1.Focusable = true;
                                            tbVMX_1.IsHitTestVisible = true;
                                            tbVMX_1.Opacity = 1;
                                            tbAMX_1.Focusable = true;
                                            tbAMX_1.IsHitTestVisible = true;
                                            tbAMX_1.Opacity = 1;
                                        }
                                        // tbFSR_25 and tbTEC_121 are enabled here and again
                                        // unconditionally further down. They end up enabled
                                        // whatever the firmware or operating mode.
                                        if (myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))    // Nanodrive
                                        {
                                            tbVMX_1.Focusable = true;
                                            tbVMX_1.IsHitTestVisible = true;
                                            tbVMX_1.Opacity = 1;
                                            tbAMX_1.Focusable = true;
                                            tbAMX_1.IsHitTestVisible = true;
                                            tbAMX_1.Opacity = 1;

                                            tbFSR_25.Focusable = true;
                                            tbFSR_25.IsHitTestVisible = true;
                                            tbFSR_25.Opacity = 1;
                                            tbTEC_121.Focusable = true;
                                            tbTEC_121.IsHitTestVisible = true;
                                            tbTEC_121.Opacity = 1;
                                        }

                                    }
                                }

                                // The controls from here on are enabled regardless of operating
                                // mode or firmware version.
                                tbTEC_1.Focusable = true;
                                tbTEC_1.IsHitTestVisible = true;
                                tbTEC_1.Opacity = 1;
                                tbTEC_2.Focusable = true;
                                tbTEC_2.IsHitTestVisible = true;
                                tbTEC_2.Opacity = 1;
                                tbTEC_3.Focusable = true;
                                tbTEC_3.IsHitTestVisible = true;
                                tbTEC_3.Opacity = 1;
                                tbWFO_1.Focusable = true;
                                tbWFO_1.IsHitTestVisible = true;
                                tbWFO_1.Opacity = 1;
                                tbWFO_2.Focusable = true;
                                tbWFO_2.IsHitTestVisible = true;
                                tbWFO_2.Opacity = 1;
                                tbWFO_3.Focusable = true;
                                tbWFO_3.IsHitTestVisible = true;
                                tbWFO_3.Opacity = 1;
                                tbCVL_1.Focusable = true;
                                tbCVL_1.IsHitTestVisible = true;
                                tbCVL_1.Opacity = 1;
                                tbEFF_1.Focusable = true;
                                tbEFF_1.IsHitTestVisible = true;
                                tbEFF_1.Opacity = 1;
                                tbEFF_2.Focusable = true;
                                tbEFF_2.IsHitTestVisible = true;
                                tbEFF_2.Opacity = 1;
                                tbWFA_29.Focusable = true;
                                tbWFA_29.IsHitTestVisible = true;
                                tbWFA_29.Opacity = 1;
                                tbEDV_30.Focusable = true;
                                tbEDV_30.IsHitTestVisible = true;
                                tbEDV_30.Opacity = 1;
                                tbMCS_1.Focusable = true;
                                tbMCS_1.IsHitTestVisible = true;
                                tbMCS_1.Opacity = 1;
                                tbMCR_1.Focusable = true;
                                tbMCR_1.IsHitTestVisible = true;
                                tbMCR_1.Opacity = 1;
                                tbUST_1.Focusable = true;
                                tbUST_1.IsHitTestVisible = true;
                                tbUST_1.Opacity = 1;
                                tbFSR_1.Focusable = true;
                                tbFSR_1.IsHitTestVisible = true;
                                tbFSR_1.Opacity = 1;
                                tbLSP_1.Focusable = true;
                                tbLSP_1.IsHitTestVisible = true;
                                tbLSP_1.Opacity = 1;

                                tbEMF_1.Focusable = true;
                                tbEMF_1.IsHitTestVisible = true;
                                tbEMF_1.Opacity = 1;
                                tbLRB_1.Focusable = true;
                                tbLRB_1.IsHitTestVisible = true;
                                tbLRB_1.Opacity = 1;
                                tbMFE_1.Focusable = true;
                                tbMFE_1.IsHitTestVisible = true;
                                tbMFE_1.Opacity = 1;
                                tbMFE_2.Focusable = true;
                                tbMFE_2.IsHitTestVisible = true;
                                tbMFE_2.Opacity = 1;
                                rbMFEs.Focusable = true;
                                rbMFEs.IsHitTestVisible = true;
                                rbMFEs.Opacity = 1;
                                rbMFEd.Focusable = true;
                                rbMFEd.IsHitTestVisible = true;
                                rbMFEd.Opacity = 1;
                                cbMTC.Focusable = true;
                                cbMTC.IsHitTestVisible = true;
                                cbMTC.Opacity = 1;
                                tbMTP_1.Focusable = true;
                                tbMTP_1.IsHitTestVisible = true;
                                tbMTP_1.Opacity = 1;
                                tbMTV_1.Focusable = true;
                                tbMTV_1.IsHitTestVisible = true;
                                tbMTV_1.Opacity = 1;
                                cbPWM.Focusable = true;
                                cbPWM.IsHitTestVisible = true;
                                cbPWM.Opacity = 1;

                                // This block holds the numbered variants of several parameter
                                // boxes, unlocked together with the rest.
                                tbFSR_25.Focusable = true;
                                tbFSR_25.IsHitTestVisible = true;
                                tbFSR_25.Opacity = 1;
                                tbTEC_121.Focusable = true;
                                tbTEC_121.IsHitTestVisible = true;
                                tbTEC_121.Opacity = 1;
                                tbREZ_20.Focusable = true;
                                tbREZ_20.IsHitTestVisible = true;
                                tbREZ_20.Opacity = 1;
                                tbWFO_122.Focusable = true;
                                tbWFO_122.IsHitTestVisible = true;
                                tbWFO_122.Opacity = 1;
                                tbWFA_26.Focusable = true;
                                tbWFA_26.IsHitTestVisible = true;
                                tbWFA_26.Opacity = 1;
                                tbMCS_123.Focusable = true;
                                tbMCS_123.IsHitTestVisible = true;
                                tbMCS_123.Opacity = 1;
                                tbMCS_127.Focusable = true;
                                tbMCS_127.IsHitTestVisible = true;
                                tbMCS_127.Opacity = 1;
                                tbMCS_223.Focusable = true;
                                tbMCS_223.IsHitTestVisible = true;
                                tbMCS_223.Opacity = 1;
                                tbMCS_227.Focusable = true;
                                tbMCS_227.IsHitTestVisible = true;
                                tbMCS_227.Opacity = 1;
                                tbMCS_327.Focusable = true;
                                tbMCS_327.IsHitTestVisible = true;
                                tbMCS_327.Opacity = 1;
                                tbMCR_128.Focusable = true;
                                tbMCR_128.IsHitTestVisible = true;
                                tbMCR_128.Opacity = 1;



                                // The save button is enabled last, together with the parameters it
                                // stores.
                                btnSaveConfigParams.Focusable = true;
                                btnSaveConfigParams.IsHitTestVisible = true;
                                btnSaveConfigParams.Opacity = 1;

                            }
                            // This leaves the loop after a correct password whether or not the
                            // unlock block ran. The form is then disposed.
                            break;
                        }
                        else
                        {
                            // On a wrong entry the box is emptied so the next attempt starts
                            // blank, and continue shows the same form again.
                            System.Windows.MessageBox.Show("Incorrect Password.", "ERROR");
                            tb.Clear();
                            continue;

                        }
                    }
                    else
                    {
                        // Cancelling reverts to default mode the same way as answering No above,
                        // then leaves the loop.
                        System.Windows.MessageBox.Show("Password entry cancelled.");
                        rbMODEd.IsChecked = true;
                        rbMODEe.IsChecked = false;
                        rbMODEd_Click(sender, e);
                        break;

                    }
                }
                // The dialog and its font are released once the loop is left.
                newF.Dispose();
                tb.Font.Dispose();
            }
        }


        /// <summary>
        /// Enables the motor acceleration mode to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMODEd_Click(object sender, RoutedEventArgs e)
        {

            // This warning appears on every call, including when rbMODEe_Click calls this method
            // after No or after a cancelled password. In those cases the user sees it after the
            // earlier box.
            MessageBox.Show("User cannot change the stage parameters", "WARNING");
            // Locking happens only when the default radio is checked. Both callers in
            // rbMODEe_Click set it checked before calling.
            if (rbMODEd.IsChecked == true)
            {
                // This is the reverse of the expert path: default becomes unclickable and expert
                // clickable. The next mode change must therefore come from rbMODEe_Click, with its
                // confirmation and password prompt.
                rbMODEd.Focusable = false;
                rbMODEd.IsHitTestVisible = false;
                rbMODEe.Focusable = true;
                rbMODEe.IsHitTestVisible = true;
                rbMODEd.IsChecked = true;
                rbMODEe.IsChecked = false;

                // Each control is locked by clearing Focusable and IsHitTestVisible, which blocks
                // keyboard focus and mouse input. Opacity 0.5 gives the dimmed look, and the
                // expert path restores 1.
                rbEPLd.Focusable = false;
                rbEPLd.IsHitTestVisible = false;
                rbEPLd.Opacity = 0.5;
                rbEPLr.Focusable = false;
                rbEPLr.IsHitTestVisible = false;
                rbEPLr.Opacity = 0.5;
                rbMPLd.Focusable = false;
                rbMPLd.IsHitTestVisible = false;
                rbMPLd.Opacity = 0.5;
                rbMPLr.Focusable = false;
                rbMPLr.IsHitTestVisible = false;
                rbMPLr.Opacity = 0.5;
                rbLPLd.Focusable = false;
                rbLPLd.IsHitTestVisible = false;
                rbLPLd.Opacity = 0.5;
                rbLPLr.Focusable = false;
                rbLPLr.IsHitTestVisible = false;
                rbLPLr.Opacity = 0.5;
                rbHCGn.Focusable = false;
                rbHCGn.IsHitTestVisible = false;
                rbHCGn.Opacity = 0.5;
                rbHCGp.Focusable = false;
                rbHCGp.IsHitTestVisible = false;
                rbHCGp.Opacity = 0.5;
                cbEAD.Focusable = false;
                cbEAD.IsHitTestVisible = false;
                cbEAD.Opacity = 0.5;
                rbLDRd.Focusable = false;
                rbLDRd.IsHitTestVisible = false;
                rbLDRd.Opacity = 0.5;
                rbLDRr.Focusable = false;
                rbLDRr.IsHitTestVisible = false;
                rbLDRr.Opacity = 0.5;
                cbLCG.Focusable = false;
                cbLCG.IsHitTestVisible = false;
                cbLCG.Opacity = 0.5;
                tbENC.Focusable = false;
                tbENC.IsHitTestVisible = false;
                tbENC.Opacity = 0.5;
                tbREZ_1.Focusable = false;
                tbREZ_1.IsHitTestVisible = false;
                tbREZ_1.Opacity = 0.5;
                tbHSC_1.Focusable = false;
                tbHSC_1.IsHitTestVisible = false;
                tbHSC_1.Opacity = 0.5;
                rbEDCe.Focusable = false;
                rbEDCe.IsHitTestVisible = false;
                rbEDCe.Opacity = 0.5;
                rbEDCd.Focusable = false;
                rbEDCd.IsHitTestVisible = false;
                rbEDCd.Opacity = 0.5;
                tbEDV_30.Focusable = false;
                tbEDV_30.IsHitTestVisible = false;
                tbEDV_30.Opacity = 0.5;

                // tbVMX_1 and tbAMX_1 are locked here unconditionally. The expert path unlocks
                // them only under its operating-mode and firmware checks.
                tbVMX_1.Focusable = false;
                tbVMX_1.IsHitTestVisible = false;
                tbVMX_1.Opacity = 0.5;
                tbAMX_1.Focusable = false;
                tbAMX_1.IsHitTestVisible = false;
                tbAMX_1.Opacity = 0.5;



                tbTEC_1.Focusable = false;
                tbTEC_1.IsHitTestVisible = false;
                tbTEC_1.Opacity = 0.5;
                tbTEC_2.Focusable = false;
                tbTEC_2.IsHitTestVisible = false;
                tbTEC_2.Opacity = 0.5;
                tbTEC_3.Focusable = false;
                tbTEC_3.IsHitTestVisible = false;
                tbTEC_3.Opacity = 0.5;
                tbWFO_1.Focusable = false;
                tbWFO_1.IsHitTestVisible = false;
                tbWFO_1.Opacity = 0.5;
                tbWFO_2.Focusable = false;
                tbWFO_2.IsHitTestVisible = false;
                tbWFO_2.Opacity = 0.5;
                tbWFO_3.Focusable = false;
                tbWFO_3.IsHitTestVisible = false;
                tbWFO_3.Opacity = 0.5;
                tbCVL_1.Focusable = false;
                tbCVL_1.IsHitTestVisible = false;
                tbCVL_1.Opacity = 0.5;
                tbEFF_1.Focusable = false;
                tbEFF_1.IsHitTestVisible = false;
                tbEFF_1.Opacity = 0.5;
                tbEFF_2.Focusable = false;
                tbEFF_2.IsHitTestVisible = false;
                tbEFF_2.Opacity = 0.5;
                tbWFA_29.Focusable = false;
                tbWFA_29.IsHitTestVisible = false;
                tbWFA_29.Opacity = 0.5;
                tbMCS_1.Focusable = false;
                tbMCS_1.IsHitTestVisible = false;
                tbMCS_1.Opacity = 0.5;
                tbMCR_1.Focusable = false;
                tbMCR_1.IsHitTestVisible = false;
                tbMCR_1.Opacity = 0.5;
                tbUST_1.Focusable = false;
                tbUST_1.IsHitTestVisible = false;
                tbUST_1.Opacity = 0.5;
                tbFSR_1.Focusable = false;
                tbFSR_1.IsHitTestVisible = false;
                tbFSR_1.Opacity = 0.5;
                tbLSP_1.Focusable = false;
                tbLSP_1.IsHitTestVisible = false;
                tbLSP_1.Opacity = 0.5;

                tbEMF_1.Focusable = false;
                tbEMF_1.IsHitTestVisible = false;
                tbEMF_1.Opacity = 0.5;
                tbLRB_1.Focusable = false;
                tbLRB_1.IsHitTestVisible = false;
                tbLRB_1.Opacity = 0.5;
                tbMFE_1.Focusable = false;
                tbMFE_1.IsHitTestVisible = false;
                tbMFE_1.Opacity = 0.5;
                tbMFE_2.Focusable = false;
                tbMFE_2.IsHitTestVisible = false;
                tbMFE_2.Opacity = 0.5;
                rbMFEs.Focusable = false;
                rbMFEs.IsHitTestVisible = false;
                rbMFEs.Opacity = 0.5;
                rbMFEd.Focusable = false;
                rbMFEd.IsHitTestVisible = false;
                rbMFEd.Opacity = 0.5;
                cbMTC.Focusable = false;
                cbMTC.IsHitTestVisible = false;
                cbMTC.Opacity = 0.5;
                tbMTP_1.Focusable = false;
                tbMTP_1.IsHitTestVisible = false;
                tbMTP_1.Opacity = 0.5;
                tbMTV_1.Focusable = false;
                tbMTV_1.IsHitTestVisible = false;
                tbMTV_1.Opacity = 0.5;
                cbPWM.Focusable = false;
                cbPWM.IsHitTestVisible = false;
                cbPWM.Opacity = 0.5;

                tbFSR_25.Focusable = false;
                tbFSR_25.IsHitTestVisible = false;
                tbFSR_25.Opacity = 0.5;
                tbTEC_121.Focusable = false;
                tbTEC_121.IsHitTestVisible = false;
                tbTEC_121.Opacity = 0.5;
                tbREZ_20.Focusable = false;
                tbREZ_20.IsHitTestVisible = false;
                tbREZ_20.Opacity = 0.5;
                tbWFO_122.Focusable = false;
                tbWFO_122.IsHitTestVisible = false;
                tbWFO_122.Opacity = 0.5;
                tbWFA_26.Focusable = false;
                tbWFA_26.IsHitTestVisible = false;
                tbWFA_26.Opacity = 0.5;
                tbMCS_123.Focusable = false;
                tbMCS_123.IsHitTestVisible = false;
                tbMCS_123.Opacity = 0.5;
                tbMCS_127.Focusable = false;
                tbMCS_127.IsHitTestVisible = false;
                tbMCS_127.Opacity = 0.5;
                tbMCS_223.Focusable = false;
                tbMCS_223.IsHitTestVisible = false;
                tbMCS_223.Opacity = 0.5;
                tbMCS_227.Focusable = false;
                tbMCS_227.IsHitTestVisible = false;
                tbMCS_227.Opacity = 0.5;
                tbMCS_327.Focusable = false;
                tbMCS_327.IsHitTestVisible = false;
                tbMCS_327.Opacity = 0.5;
                tbMCR_128.Focusable = false;
                tbMCR_128.IsHitTestVisible = false;
                tbMCR_128.Opacity = 0.5;

                // The save button is locked along with the parameters it would store.
                btnSaveConfigParams.Focusable = false;
                btnSaveConfigParams.IsHitTestVisible = false;
                btnSaveConfigParams.Opacity = 0.5;
            }

        }


        #region Radio Event Handler for the Encoder Polarity Reverse

        /// <summary>
        /// Sets This encoder polarity to Reverse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbEPLr_Click(object sender, RoutedEventArgs e)
        {

            // This acts only when the click leaves the button checked. It sends EPL 1 for reverse
            // and requests EPL with true, like the other Click handlers in this file.
            if (rbEPLr.IsChecked == true)
            {
                TransmitActiveStageCmd("EPL", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("EPL", true);
            }
        }

        #endregion

        #region Radio Event Handler for the Encoder Polarity Default


        /// <summary>
        /// Sets the Encoder polarity to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void rbEPLd_Click(object sender, RoutedEventArgs e)
        {
            // This is the counterpart of rbEPLr_Click and sends 0. rbEncoderDefault_Checked sends
            // the same value but passes false to the request.
            if (rbEPLd.IsChecked == true)
            {
                TransmitActiveStageCmd("EPL", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("EPL", true);
            }
        }
        #endregion

        #region Radio Event Handler for the Motor polarity default


        /// <summary>
        /// Sets the Motor polarity to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void rbMPLd_Click(object sender, RoutedEventArgs e)
        {
            // Motor polarity follows the same pattern: 0 for default, then an MPL request to read
            // the value back.
            if (rbMPLd.IsChecked == true)
            {
                TransmitActiveStageCmd("MPL", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("MPL", true);
            }
        }
        #endregion

        #region Radio Event Handler for the Motor polarity Reverse


        /// <summary>
        /// Sets the Motor polarity to reverse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void rbMPLr_Click(object sender, RoutedEventArgs e)
        {

            // 1 selects reverse motor polarity. Nothing is sent if the button is not checked after
            // the click.
            if (rbMPLr.IsChecked == true)
            {
                TransmitActiveStageCmd("MPL", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("MPL", true);
            }
        }
        #endregion

        #region Radio Event Handler for the Limit Polarity


        /// <summary>
        /// Sets the Limits Polarity to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbLPLd_Click(object sender, RoutedEventArgs e)
        {

            // For limit polarity, the default button sends 0 and the reverse button sends 1.
            if (rbLPLd.IsChecked == true)
            {
                TransmitActiveStageCmd("LPL", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("LPL", true);
            }
        }


        /// <summary>
        /// Sets the Limits Polarity to reverse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbLPLr_Click(object sender, RoutedEventArgs e)
        {

            // This sends LPL 1, then refreshes LPL in the same way as the default handler.
            if (rbLPLr.IsChecked == true)
            {
                TransmitActiveStageCmd("LPL", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("LPL", true);
            }
        }

        #endregion

        #region Radio Event Handler for the HOME configuration


        /// <summary>
        /// Sets the HOME configuration to normal.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbHCGn_Click(object sender, RoutedEventArgs e)
        {
            // HCG takes 0 for the normal home configuration.
            if (rbHCGn.IsChecked == true)
            {
                TransmitActiveStageCmd("HCG", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("HCG", true);
            }
        }

        /// <summary>
        /// Sets the Home Configuration to positive.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbHCGp_Click(object sender, RoutedEventArgs e)
        {
            // HCG takes 1 for the positive home configuration, followed by the same HCG request.
            if (rbHCGp.IsChecked == true)
            {
                TransmitActiveStageCmd("HCG", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("HCG", true);
            }
        }
        #endregion

        #region Radio Event Handler for the Long Distance Rapid command

        /// <summary>
        /// Sets the Long Distance Rapid to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbLDRd_Click(object sender, RoutedEventArgs e)
        {
            // LDR takes 0 for default. Like the handlers above, this sends a single value and then
            // reads the parameter back.
            if (rbLDRd.IsChecked == true)
            {
                TransmitActiveStageCmd("LDR", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("LDR", true);
            }
        }

        /// <summary>
        /// Sets the Long distance rapid to Reverse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbLDRr_Click(object sender, RoutedEventArgs e)
        {

            // LDR takes 1 for the reverse setting.
            if (rbLDRr.IsChecked == true)
            {
                TransmitActiveStageCmd("LDR", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("LDR", true);
            }
        }

        #endregion

        #region Radio Event Handler for the Encoder Direction Change

        /// <summary>
        /// Sets the Encoder Direction change to enabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbEDCe_Click(object sender, RoutedEventArgs e)
        {
            // For EDC, enabled sends 1 and disabled sends 0, the opposite order of the
            // default/reverse pairs above.
            if (rbEDCe.IsChecked == true)
            {
                TransmitActiveStageCmd("EDC", "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("EDC", true);
            }
        }


        /// <summary>
        /// Sets the Encoder Direction change to disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbEDCd_Click(object sender, RoutedEventArgs e)
        {
            // Disabled sends 0, followed by the same EDC request as the enable handler.
            if (rbEDCd.IsChecked == true)
            {
                TransmitActiveStageCmd("EDC", "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("EDC", true);

            }
        }
        #endregion





        #region Radio Event Handler for the Motor Fault event

        /// <summary>
        /// Sets the Motor Fault to stop motor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMFEs_Click(object sender, RoutedEventArgs e)
        {
            // MFE takes three values. The threshold and duration are passed as the raw text of
            // tbMFE_1 and tbMFE_2, unparsed, and the action code here is 0 for stop motor. Empty
            // boxes go out as empty strings.
            if (rbMFEs.IsChecked == true)
            {
                // threshold
                // duration
                // action
                TransmitActiveStageCmd("MFE", tbMFE_1.Text, tbMFE_2.Text, "0", false);

                // update the table with the new values
                TransmitActiveStageRequest("MFE", true);
            }
        }

        /// <summary>
        /// Sets the Motor Fault to Warn and Shutdown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMFEd_Click(object sender, RoutedEventArgs e)
        {
            // This is the same MFE command with action code 1. The threshold and duration text are
            // sent again with it, so any edits in those boxes reach the stage as well.
            if (rbMFEd.IsChecked == true)
            {
                // threshold
                // duration
                // action
                TransmitActiveStageCmd("MFE", tbMFE_1.Text, tbMFE_2.Text, "1", false);

                // update the table with the new values
                TransmitActiveStageRequest("MFE", true);
            }
        }
        #endregion

        #region Radio Event Handler for the Motor On Mode


        /// <summary>
        /// Sets the Motor On Mode to Enabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMOTe_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before MOT 1 goes out. Unlike the parameter handlers, no request
            // follows, and the pair of radios is set explicitly afterwards.
            if (rbMOTe.IsChecked == true)
            {
                // let the logfile know that this axis has been turned to motor-on by a click
                flagClickE = true;
                TransmitActiveStageCmd("MOT", "1", false);

                rbMOTd.IsChecked = false;
                rbMOTe.IsChecked = true;
            }
        }

        /// <summary>
        /// Sets the Motor On Mode to Disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbMOTd_Click(object sender, RoutedEventArgs e)
        {
            // This is the motor-off counterpart: it sets flagClickD, sends MOT 0 and sets the
            // radios. No MOT request is issued here.
            if (rbMOTd.IsChecked == true)
            {
                // let the logfile know that this axis has been turned to motor-off by a click
                flagClickD = true;
                TransmitActiveStageCmd("MOT", "0", false);

                rbMOTe.IsChecked = false;
                rbMOTd.IsChecked = true;
            }
        }
        #endregion

        #region Menu Bar Options - Exit Button Click event handler

        /// <summary>
        /// Exit Button Event Handler to close the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion


        #region Menu Bar options - Store Button Click Event handler


        /// <summary>
        /// Handles output of the axis settings to a file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miStore_Click(object sender, RoutedEventArgs e)
        {
            // create the filename with the current date
            SaveFileDialog myDlg = new SaveFileDialog();

            // The time is read once, so every part of the name comes from the same instant. The
            // parts run day-month-year-hour-minute-second with no zero padding. A time of 9:07:03
            // therefore ends in -9-7-3, not -09-07-03, and such names do not sort by time.
            DateTime date1 = DateTime.Now;
            myDlg.FileName = "Selnovia-" + date1.Day.ToString() + "-" + date1.Month.ToString() + "-" + date1.Year.ToString() + "-" + date1.Hour.ToString() + "-" + date1.Minute.ToString() + "-" + date1.Second.ToString();

            // DefaultExt is appended when the user types a name without an extension. The filter
            // string comes from application settings and is shared with miImport_Click.
            myDlg.DefaultExt = ".mic";
            myDlg.Filter = WPF_MA10.Properties.Settings.Default.SettingsFilter.ToString();


            // ShowDialog returns bool?, so comparing with true skips both a cancel (false) and no
            // result (null).
            if (myDlg.ShowDialog() == true)
            {
                // Writing the file is left to the controller, which serializes the active stage to
                // the chosen path.
                myController.SerializeActiveStageToFile(myDlg.FileName);
            }
        }
        #endregion


        #region Menu Bar options - Import Button Click Event handler

        /// <summary>
        ///Handles the import of axis settings to the controller parameters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miImport_Click(object sender, RoutedEventArgs e)
        {
            // Import mirrors miStore_Click, with the same extension and filter but a fixed
            // suggested name without the timestamp.
            OpenFileDialog myDlg = new OpenFileDialog();

            myDlg.FileName = "Selnovia";
            myDlg.DefaultExt = ".mic";
            myDlg.Filter = WPF_MA10.Properties.Settings.Default.SettingsFilter.ToString();

            if (myDlg.ShowDialog() == true)
            {
                // The controller reads the chosen file into the active stage.
                myController.DeserializeFileToActiveStage(myDlg.FileName);
            }
        }
        #endregion


        #region Menu bar options - Preferences Button Click Event Handler

        /// <summary>
        /// Controls the settings of how the text will appear in the terminal.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miPreferences_Click(object sender, RoutedEventArgs e)
        {
            // create the window
            mySettings = new wpfSettings(WPF_MA10.Properties.Settings.Default.DisplayAxisInTerminal,
                WPF_MA10.Properties.Settings.Default.DisplayPositionInTerminal, WPF_MA10.Properties.Settings.Default.DisplaySystemStatusInTerminal, WPF_MA10.Properties.Settings.Default.DisplayMotorOnInTerminal,
                WPF_MA10.Properties.Settings.Default.MaximumAxisScan);
            // Owner and CenterOwner place the dialog over this window. ShowDialog then blocks
            // until the dialog closes, so the values below are read only afterwards.
            mySettings.Owner = this;
            mySettings.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            mySettings.ShowDialog();

            // set the user data based upon the result
            if (mySettings.DialogResult.HasValue && mySettings.DialogResult.Value)
            {
                // save the data
                WPF_MA10.Properties.Settings.Default.DisplayPositionInTerminal = (bool)mySettings.cbDisplayPR.IsChecked;
                // Settings are copied back only when DialogResult is true. The (bool) casts
                // require each checkbox to be checked or unchecked, not null.
                WPF_MA10.Properties.Settings.Default.DisplaySystemStatusInTerminal = (bool)mySettings.cbDisplaySSR.IsChecked;
                WPF_MA10.Properties.Settings.Default.DisplayMotorOnInTerminal = (bool)mySettings.cbDisplayMO.IsChecked;
                WPF_MA10.Properties.Settings.Default.DisplayAxisInTerminal = (bool)mySettings.cbUnlockAxisSelect.IsChecked;
                // The list index is 0-based and the stored limit counts from 1: index 0 gives 1,
                // and index 3 gives 4.
                WPF_MA10.Properties.Settings.Default.MaximumAxisScan = mySettings.cbMaxScanLimit.SelectedIndex + 1;

                // The controller gets the new scan limit at once, in addition to the stored
                // setting.
                myController.MaxAxisScan = WPF_MA10.Properties.Settings.Default.MaximumAxisScan;
            }
        }
        #endregion
    }



}
