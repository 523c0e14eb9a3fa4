/*
 * Fills the configuration and system tabs for the active stage after their commands have been
 * sent. Which fields and requests are used depends on the stage's firmware string.
 * postConfiguration splits that string at the first 'v' or 'V' into a name and a major.minor.patch
 * version. It picks a NanoDrive, Ethernet, 1xx or 2xx layout from the name's first character and
 * its character at index 4, makes the matching controls visible and sends one query per field.
 * postSystem does the same for the motion parameters, and postpostSystem sends one VER? query per
 * flagged axis on each call. The methods share tabbing, num_of_commands, tab_name, tab_ticks,
 * MsgQue and tabTimeout, which many paths replace with a new 50 ms DispatcherTimer ticking
 * tabTimeout_Tick once their requests are queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

using System.Windows;
using System.Windows.Threading;

using SELNOVIA;
using SELNOVIA.Controller.MMC100;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using LiveCharts.Wpf;
using LiveCharts;
using LiveCharts.Geared;
using LiveCharts.Defaults;
using System.Threading;

namespace WPF_MA10
{
    public partial class mainMicos : Window
    {
        /*----------------------------------------------------------------------------*/
        /* This function is used to contain all of the information posted directly    */
        /* after the WFA commands has been sent. This controls the number of post     */
        /* commands per header, and how the configuration tab is parsed.              */
        /*----------------------------------------------------------------------------*/
        private void postConfiguration()
        {
            // Every parse and layout step runs inside this try. Any exception, such as a Substring
            // past the end of a short name, skips the rest of the layout and lands in the catch,
            // which sends a single VER request instead.
            try
            {
                // The stage read here supplies FirmwareVersion, MotorOn, MotorControlMethod and
                // the cached values copied into text boxes further down.
                mcMMC101 tstage = myController.ActiveStage;
                // The branches below only ever set controls to Visible and never hide them, so
                // this call comes before any of them.
                restartAllConfigBoxes();
                string firmware = tstage.FirmwareVersion;
                // firmware_index is reused for several positions: the 'v', the first underscore,
                // each dot, and finally the length of the patch text.
                int firmware_index = 0;
                int firmware_major = 0;
                int firmware_minor = 0;
                int firmware_patch = 0;
                string firmware_name = null;

                // A lowercase 'v' is looked for first, so it wins over an uppercase 'V' even when
                // it comes later in the string. With neither present, the index stays 0.
                if (firmware.Contains('v'))
                {
                    firmware_index = firmware.IndexOf('v');
                }
                else if (firmware.Contains('V'))
                {
                    firmware_index = firmware.IndexOf('V');
                }
                // Worked example: for "MMC-110v1.4.60" the 'v' is at index 7. The next line leaves
                // firmware as "1.4.60" (6 chars), and the line after that removes 6 + 1 = 7
                // characters from index 7, leaving the name "MMC-110". With no 'v', the first
                // character is dropped from firmware and the name becomes empty.
                firmware_name = firmware;
                firmware = firmware.Remove(0, firmware_index + 1);
                // The count is the length of the version part plus one for the 'v' itself, so
                // everything from the 'v' to the end is cut and only the prefix is kept.
                firmware_name = firmware_name.Remove(firmware_index, firmware.Length + 1);
                // Only the first underscore is removed, so "NanoDrive_Ethernet" becomes
                // "NanoDriveEthernet". Later tests that need the underscore read the raw
                // FirmwareVersion instead.
                if (firmware_name.Contains('_'))
                {
                    firmware_index = firmware_name.IndexOf('_');
                    firmware_name = firmware_name.Remove(firmware_index, 1);
                }

                /*---------------------------------------*/
                /* This code finds firmware verson       */
                /* and categorizes it into numbers and   */
                /* letters to send to the correct header */
                /*---------------------------------------*/
                firmware_index = firmware.IndexOf('.');
                // This parses major, minor and patch into firmware_major, firmware_minor and
                // firmware_patch, so "1.5.60" gives 1, 5 and 60. A part that fails TryParse, such
                // as "60a", stays 0. A version with one dot leaves minor and patch at 0 ("1.5"
                // gives 1, 0, 0), and one with no dot leaves all three at 0.
                if (firmware_index != -1)
                {
                    if (Int32.TryParse(firmware.Substring(0, firmware_index), out firmware_major))
                    {
                        firmware_major = Convert.ToInt32(firmware.Substring(0, firmware_index));
                    }
                    // Drops the major number and its dot, so "1.4.60" becomes "4.60" before the
                    // second dot is searched.
                    firmware = firmware.Remove(0, firmware_index+1);
                    firmware_index = firmware.IndexOf('.');
                    if (firmware_index != -1)
                    {
                        if (Int32.TryParse(firmware.Substring(0, firmware_index), out firmware_minor))
                        {
                            firmware_minor = Convert.ToInt32(firmware.Substring(0, firmware_index));
                        }
                        firmware = firmware.Remove(0, firmware_index + 1);
                        // The patch is everything after the second dot. For "4.60" that leaves
                        // "60", which parses to 60. A further dot or a suffix makes TryParse fail,
                        // and the patch stays 0.
                        firmware_index = firmware.Length;
                        if (firmware != null)
                        {
                            if (Int32.TryParse(firmware.Substring(0, firmware_index), out firmware_patch)) 
                            {
                                firmware_patch = Convert.ToInt32(firmware.Substring(0, firmware_index));
                            }
                        }
                    }
                }

                /*---------------------------------------*/
                /* First, it sends command to un-hide    */
                /* any occluded commands. Then it creates*/
                /* the timer for the MEA header.         */
                /*---------------------------------------*/
                tabbing = true;
                // Blocks the calling thread for 50 ms before the first command goes out.
                Thread.Sleep(50);
                // This command is sent for every firmware family before any family-specific
                // request.
                TransmitCommand("0LCK23982");
                // The first character of the cleaned name selects the NanoDrive branches. An empty
                // name, as left by a string without 'v', throws here and goes to the catch.
                if (firmware_name.Substring(0, 1) == "N")
                {
                    // This tests the raw version string, underscore included.
                    if (tstage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal))
                    {
                        // The NanoDrive Ethernet path queues only a VER request, counts one
                        // command, and arms a fresh 50 ms timer with tab_ticks reset to 0.
                        num_of_commands = 1;
                        TransmitActiveStageRequest("VER", true);
                        tab_name = "Post-Configuration_Nano_Ethernet";
                        // A new DispatcherTimer is created and its Tick handler attached each time
                        // this path runs.
                        tabTimeout = new DispatcherTimer();
                        tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                        tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                        tab_ticks = 0;
                        tabTimeout.Start();
                    }
                    else
                    {
                        /*---------------------------------------*/
                        /* This code makes sure the MEA header   */
                        /* displays correctly in respect to the  */
                        /* selected control method in the motor  */
                        /* control header.                       */
                        /*---------------------------------------*/
                        TransmitActiveStageRequest("MOT", true);
                        // The count starts at 1 for the MOT request. Any MTC send below adds one,
                        // but the fixed assignment further down replaces the whole count.
                        num_of_commands = 1;
                        // Only MotorOn values 1 and 0 are handled. Any other value skips the MTC
                        // logic and goes straight to showing the fields.
                        if (tstage.MotorOn == 1)
                        {
                            // cbMTC is zero-based and MotorControlMethod one-based, so index 0
                            // matches method 1. A method of 0, or no selection, skips the MTC
                            // send. With the motor on, the send happens when selection and stage
                            // differ; with it off, when they match. The method is not changed
                            // while the motor is on.
                            if (tstage.MotorControlMethod != 0 && cbMTC.SelectedIndex > -1)
                            {
                                if (cbMTC.SelectedIndex + 1 != tstage.MotorControlMethod)
                                {
                                    // When axis_change_flag is set, the MTC send is skipped once
                                    // and the flag is cleared, so the next call with the same
                                    // mismatch does send.
                                    if (axis_change_flag == false)
                                    {
                                        // The command carries the stage's current method, and the
                                        // cached method keeps it too; the combo box is set from it
                                        // again when the tab is parsed.
                                        TransmitActiveStageCmd("MTC", tstage.MotorControlMethod.ToString());
                                        num_of_commands = num_of_commands + 1;
                                    }
                                    else
                                    {
                                        // Clearing the flag here means only one pass is skipped
                                        // after it was set.
                                        axis_change_flag = false;
                                    }

                                }
                            }
                        }
                        else if (tstage.MotorOn == 0)
                        {
                            if (tstage.MotorControlMethod != 0 && cbMTC.SelectedIndex > -1)
                            {
                                if (cbMTC.SelectedIndex + 1 == tstage.MotorControlMethod)
                                {
                                    if (axis_change_flag == false)
                                    {
                                        TransmitActiveStageCmd("MTC", tstage.MotorControlMethod.ToString());
                                        num_of_commands = num_of_commands + 1;
                                        // This branch runs only when the selection already equals
                                        // the stage's method, so this assignment writes back the
                                        // same value.
                                        tstage.MotorControlMethod = cbMTC.SelectedIndex + 1;
                                    }
                                    else
                                    {
                                        axis_change_flag = false;
                                    }
                                }
                            }
                        }

                        // Each field group follows the same order: border and title shown, title
                        // text set, the matching request sent, then the input controls shown.
                        lbCES_16_Top.Visibility = Visibility.Visible;
                        recCES_16.Visibility = Visibility.Visible;
                        lbCES_16_Title.Content = "Motor Control Method MTC";
                        lbCES_16_Title.Visibility = Visibility.Visible;
                        TransmitActiveStageRequest("MTC", true);
                        cbMTC.Visibility = Visibility.Visible;

                        lbCES_15_Top.Visibility = Visibility.Visible;
                        recCES_15.Visibility = Visibility.Visible;
                        lbCES_15_Title.Content = "Max Following Error MFE";
                        lbCES_15_Title.Visibility = Visibility.Visible;
                        // MFE is requested without the second argument that MTC and LRB pass.
                        TransmitActiveStageRequest("MFE");
                        tbMFE_1.Visibility = Visibility.Visible;
                        tbMFE_2.Visibility = Visibility.Visible;
                        lblParMFE_1.Visibility = Visibility.Visible;
                        lblParMFE_2.Visibility = Visibility.Visible;
                        rbMFEs.Visibility = Visibility.Visible;
                        rbMFEd.Visibility = Visibility.Visible;

                        lbCES_14_Top.Visibility = Visibility.Visible;
                        recCES_14.Visibility = Visibility.Visible;
                        lbCES_14_Title.Content = "Limit Rebound LRB";
                        lbCES_14_Title.Visibility = Visibility.Visible;
                        TransmitActiveStageRequest("LRB", true);
                        tbLRB_1.Visibility = Visibility.Visible;
                        lblParLRB_1.Visibility = Visibility.Visible;
                        // The fixed 4 equals the number of requests MOT, MTC, MFE and LRB sent in
                        // this branch. It overwrites any MTC send counted above.
                        num_of_commands = 4;

                        tab_name = "Post-Configuration_NanoDrive";
                        // tabConfiguration_Clicked is called when the method is 0, or the first
                        // time this branch runs while nd_conf_flag is false. The flag is set first
                        // and nothing in this code clears it again.
                        if (tstage.MotorControlMethod == 0 || nd_conf_flag == false)
                        {
                            nd_conf_flag = true;
                            tabConfiguration_Clicked();
                        }

                        // Method 1 adds WFO, TEC, REZ and WFA. Methods 2 and above get their own
                        // field sets below.
                        if (tstage.MotorControlMethod == 1)
                        {
                            lbCES_22_Top.Visibility = Visibility.Visible;
                            recCES_22.Visibility = Visibility.Visible;
                            lbCES_22_Title.Content = "Waveform Offset WFO";
                            lbCES_22_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("WFO");
                            tbWFO_122.Visibility = Visibility.Visible;
                            lblParWFO_122.Visibility = Visibility.Visible;
                            lblParWFO_1221.Visibility = Visibility.Visible;

                            lbCES_21_Top.Visibility = Visibility.Visible;
                            recCES_21.Visibility = Visibility.Visible;
                            lbCES_21_Title.Content = "FETs Settings TEC";
                            lbCES_21_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("TEC");
                            tbTEC_121.Visibility = Visibility.Visible;
                            lblParTEC_121.Visibility = Visibility.Visible;

                            lbCES_20_Top.Visibility = Visibility.Visible;
                            recCES_20.Visibility = Visibility.Visible;
                            lbCES_20_Title.Content = "Step Resolution REZ";
                            lbCES_20_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("REZ");
                            tbREZ_20.Visibility = Visibility.Visible;
                            lblParREZ_20.Visibility = Visibility.Visible;

                            lbCES_26_Top.Visibility = Visibility.Visible;
                            recCES_26.Visibility = Visibility.Visible;
                            lbCES_26_Title.Content = "Waveform Amplitude WFA";
                            lbCES_26_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("WFA");
                            tbWFA_26.Visibility = Visibility.Visible;
                            lblParWFA_26.Visibility = Visibility.Visible;
                            // The count is taken from the queue length minus one rather than
                            // fixed, so it depends on what is still queued in MsgQue when this
                            // line runs.
                            num_of_commands = MsgQue.Count()-1;
                            tab_name = "Post-Configuration_NanoDrive";
                        }
                        else if (tstage.MotorControlMethod == 2)
                        {
                            lbCES_19_Top.Visibility = Visibility.Visible;
                            recCES_19.Visibility = Visibility.Visible;
                            lbCES_19_Title.Content = "PWM Frequency PWM";
                            lbCES_19_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("PWM");
                            lblParPWM_1.Visibility = Visibility.Visible;
                            cbPWM.Visibility = Visibility.Visible;
                            lblParPWM_1.Visibility = Visibility.Visible; ;

                            lbCES_25_Top.Visibility = Visibility.Visible;
                            recCES_25.Visibility = Visibility.Visible;
                            lbCES_25_Title.Content = "Full Steps/Rev FSR";
                            lbCES_25_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("FSR");
                            tbFSR_25.Visibility = Visibility.Visible;
                            lblParFSR_25.Visibility = Visibility.Visible;

                            lbCES_24_Top.Visibility = Visibility.Visible;
                            recCES_24.Visibility = Visibility.Visible;
                            lbCES_24_Title.Content = "Max Current MCM";
                            lbCES_24_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MCM");
                            tbMCM_24.Visibility = Visibility.Visible;
                            lblParMCM_24.Visibility = Visibility.Visible;

                            lbCES_23_Top.Visibility = Visibility.Visible;
                            recCES_23.Visibility = Visibility.Visible;
                            lbCES_23_Title.Content = "Motor Current MCS";
                            lbCES_23_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MCS");
                            tbMCS_123.Visibility = Visibility.Visible;
                            lblParMCS_123.Visibility = Visibility.Visible;
                            tbMCS_223.Visibility = Visibility.Visible;
                            lblParMCS_223.Visibility = Visibility.Visible;

                            lbCES_28_Top.Visibility = Visibility.Visible;
                            recCES_28.Visibility = Visibility.Visible;
                            lbCES_28_Title.Content = "Idle Current MCR";
                            lbCES_28_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MCR");
                            tbMCR_128.Visibility = Visibility.Visible;
                            lblParMCR_128.Visibility = Visibility.Visible;

                            lbCES_18_Top.Visibility = Visibility.Visible;
                            recCES_18.Visibility = Visibility.Visible;
                            lbCES_18_Title.Content = "Motor Voltage MTV";
                            lbCES_18_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MTV");
                            // The MTV box is filled from the stage's cached MotorVoltage at once,
                            // before the MTV reply arrives.
                            tbMTV_1.Text = tstage.MotorVoltage.ToString();
                            tbMTV_1.Visibility = Visibility.Visible;
                            lblParMTV_1.Visibility = Visibility.Visible;

                            lbCES_13_Top.Visibility = Visibility.Visible;
                            recCES_13.Visibility = Visibility.Visible;
                            lbCES_13_Title.Content = "Back EMF Const EMF";
                            lbCES_13_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("EMF");
                            tbEMF_1.Visibility = Visibility.Visible;
                            lblParEMF_1.Visibility = Visibility.Visible;
                            num_of_commands = MsgQue.Count() - 1;
                            tab_name = "Post-Configuration_NanoDrive";
                        }
                        else if (tstage.MotorControlMethod > 2)
                        {
                            lbCES_24_Top.Visibility = Visibility.Visible;
                            recCES_24.Visibility = Visibility.Visible;
                            lbCES_24_Title.Content = "Max Current MCM";
                            lbCES_24_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MCM");
                            tbMCM_24.Visibility = Visibility.Visible;
                            lblParMCM_24.Visibility = Visibility.Visible;

                            lbCES_27_Top.Visibility = Visibility.Visible;
                            recCES_27.Visibility = Visibility.Visible;
                            lbCES_27_Title.Content = "Motor Current MCS";
                            lbCES_27_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MCS");
                            tbMCS_127.Visibility = Visibility.Visible;
                            lblParMCS_127.Visibility = Visibility.Visible;
                            tbMCS_227.Visibility = Visibility.Visible;
                            lblParMCS_227.Visibility = Visibility.Visible;
                            tbMCS_327.Visibility = Visibility.Visible;
                            lblParMCS_327.Visibility = Visibility.Visible;

                            lbCES_18_Top.Visibility = Visibility.Visible;
                            recCES_18.Visibility = Visibility.Visible;
                            lbCES_18_Title.Content = "Motor Voltage MTV";
                            lbCES_18_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("MTV");
                            tbMTV_1.Text = tstage.MotorVoltage.ToString();
                            tbMTV_1.Visibility = Visibility.Visible;
                            lblParMTV_1.Visibility = Visibility.Visible;

                            lbCES_13_Top.Visibility = Visibility.Visible;
                            recCES_13.Visibility = Visibility.Visible;
                            lbCES_13_Title.Content = "Back EMF Const EMF";
                            lbCES_13_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("EMF");
                            // This branch also fills tbLSP_1 from the cached LeadScrewPitch, which
                            // the method 2 branch does not do.
                            tbLSP_1.Text = tstage.LeadScrewPitch.ToString();
                            tbEMF_1.Visibility = Visibility.Visible;
                            lblParEMF_1.Visibility = Visibility.Visible;

                            lbCES_19_Top.Visibility = Visibility.Visible;
                            recCES_19.Visibility = Visibility.Visible;
                            lbCES_19_Title.Content = "PWM Frequency PWM";
                            lbCES_19_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("PWM");
                            cbPWM.Visibility = Visibility.Visible;
                            lblParPWM_1.Visibility = Visibility.Visible;
                            lblParPWM_1.Visibility = Visibility.Visible;
                            // As in the other NanoDrive branches, the count comes from the current
                            // queue length. No timer is started in the non-Ethernet NanoDrive
                            // branches within this method.
                            num_of_commands = MsgQue.Count() - 1;

                            tab_name = "Post-Configuration_NanoDrive";
                        }
                    }
                }
                // Index 4 of the cleaned name picks the family. For "MMC-ETHERNET" it is 'E', and
                // for a NanoDrive name it is 'D', so NanoDrive names fall through all three family
                // tests. A name shorter than five characters throws here.
                if (firmware_name.Substring(4, 1) == "E")
                {
                    // The hyphen stays in firmware_name, since only underscores are removed.
                    if (firmware_name.StartsWith("MMC-ETHERNET", StringComparison.Ordinal))
                    {
                        // Like the NanoDrive Ethernet path, this queues only VER, counts one
                        // command and arms a fresh 50 ms timer.
                        TransmitActiveStageRequest("VER");
                        num_of_commands = 1;
                        tab_name = "Post-Configuration_Ethernet";
                        tabTimeout = new DispatcherTimer();
                        tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                        tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                        tab_ticks = 0;
                        tabTimeout.Start();
                    }
                }
                // Every 1xx name gets REZ and a count of 1. The 10x and 11x checks below add their
                // own fields, and the timer after them is started for all 1xx names.
                if (firmware_name.Substring(4,1) == "1")
                {
                    lbCES_2_Top.Visibility = Visibility.Visible;
                    recCES_2.Visibility = Visibility.Visible;
                    lbCES_2_Title.Content = "Step Resolution REZ";
                    lbCES_2_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("REZ");
                    tbREZ_1.Visibility = Visibility.Visible;
                    lblParREZ_1.Visibility = Visibility.Visible;
                    num_of_commands = 1;
                    tab_name = "Post-Configuration_1xx";
                    // Substring(4, 2) needs at least six characters. For "MMC-110" it yields "11",
                    // and for "MMC-100" it yields "10".
                    if (firmware_name.Substring(4, 2) == "10")
                    {
                        // The encoder and hard-stop fields are shown only for firmware newer than
                        // 1.4.55, compared part by part from the major number down. 1.4.55 and
                        // 1.3.60 hide them, while 1.4.56 and 1.5.0 show them.
                        if (firmware_major > 1 || (firmware_major == 1 && (firmware_minor > 4 || (firmware_minor == 4 && firmware_patch > 55))))
                        {
                            lbCES_8_Top.Visibility = Visibility.Visible;
                            recCES_8.Visibility = Visibility.Visible;
                            lbCES_8_Title.Content = "Encoder Detect EDC";
                            lbCES_8_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("EDC");
                            rbEDCe.Visibility = Visibility.Visible;
                            rbEDCd.Visibility = Visibility.Visible;

                            lbCES_5_Top.Visibility = Visibility.Visible;
                            recCES_5.Visibility = Visibility.Visible;
                            lbCES_5_Title.Content = "Hard Stop HSC";
                            lbCES_5_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("HSC");
                            tbHSC_1.Visibility = Visibility.Visible;
                            lblParHSC_1.Visibility = Visibility.Visible;

                            lbCES_30_Top.Visibility = Visibility.Visible;
                            recCES_30.Visibility = Visibility.Visible;
                            lbCES_30_Title.Content = "Encoder Detection Test Distance EDV";
                            lbCES_30_Title.Visibility = Visibility.Visible;
                            TransmitActiveStageRequest("EDV", true);
                            tbEDV_30.Visibility = Visibility.Visible;
                            lblParEDV_30.Visibility = Visibility.Visible;
                            // With the REZ request this makes 1 + 3 = 4 commands for a 10x stage
                            // that passes the version check. Stages at or below 1.4.55 keep the
                            // count of 1 and the 1xx tab name.
                            num_of_commands = num_of_commands + 3;
                            tab_name = "Post-Configuration_10x";
                        } 
                    }

                    if (firmware_name.Substring(4, 2) == "11")
                    {
                        // The three-channel TEC and WFO groups set explicit widths (195 and 205)
                        // on their border, rectangle and title.
                        lbCES_3_Top.Width = 195;
                        lbCES_3_Top.Visibility = Visibility.Visible;
                        recCES_3.Width = 195;
                        recCES_3.Visibility = Visibility.Visible;
                        lbCES_3_Title.Width = 195;
                        lbCES_3_Title.Content = "FETs Settings TEC";
                        lbCES_3_Title.Visibility = Visibility.Visible;
                        TransmitActiveStageRequest("TEC");
                        tbTEC_1.Visibility = Visibility.Visible;
                        tbTEC_2.Visibility = Visibility.Visible;
                        tbTEC_3.Visibility = Visibility.Visible;
                        lblParTEC_1.Visibility = Visibility.Visible;
                        lblParTEC_2.Visibility = Visibility.Visible;
                        lblParTEC_3.Visibility = Visibility.Visible;

                        lbCES_WFO_Top.Width = 205;
                        lbCES_WFO_Top.Visibility = Visibility.Visible;
                        recCES_WFO.Width = 205;
                        recCES_WFO.Visibility = Visibility.Visible;
                        lbCES_WFO_Title.Width = 205;
                        lbCES_WFO_Title.Content = "Waveform Offset WFO";
                        lbCES_WFO_Title.Visibility = Visibility.Visible;
                        TransmitActiveStageRequest("WFO");
                        tbWFO_1.Visibility = Visibility.Visible;
                        tbWFO_2.Visibility = Visibility.Visible;
                        tbWFO_3.Visibility = Visibility.Visible;
                        lblParWFO_1.Visibility = Visibility.Visible;
                        lblParWFO_2.Visibility = Visibility.Visible;
                        lblParWFO_3.Visibility = Visibility.Visible;
                        lblParWFO_pecent1.Visibility = Visibility.Visible;
                        lblParWFO_pecent2.Visibility = Visibility.Visible;
                        lblParWFO_pecent3.Visibility = Visibility.Visible;

                        lbCES_29_Top.Visibility = Visibility.Visible;
                        recCES_29.Visibility = Visibility.Visible;
                        lbCES_29_Title.Content = "Waveform Amplitude WFA";
                        lbCES_29_Title.Visibility = Visibility.Visible;
                        TransmitActiveStageRequest("WFA");
                        tbWFA_29.Visibility = Visibility.Visible;
                        lblParWFA_29.Visibility = Visibility.Visible;
                        // The WFA box is filled from the cached WaveformAmplitude before the WFA
                        // reply arrives.
                        tbWFA_29.Text = tstage.WaveformAmplitude.ToString();
                        // As for 10x, 1 + 3 = 4 commands: REZ plus TEC, WFO and WFA.
                        num_of_commands = num_of_commands + 3;
                        Console.WriteLine("dag");
                        tab_name = "Post-Configuration_11x";
                    }
                    // The timer is started after the 10x/11x additions, so it runs with the final
                    // count and the most specific tab_name set above.
                    tabTimeout = new DispatcherTimer();
                    tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                    tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                    tab_ticks = 0;
                    tabTimeout.Start();
                }

                else if (firmware_name.Substring(4, 1) == "2")
                {
                    // The 2xx family shows MCM, MCS, MCR, UST and FSR and counts a fixed five
                    // commands, one per request.
                    lbCES_2_Top.Visibility = Visibility.Visible;
                    recCES_2.Visibility = Visibility.Visible;
                    lbCES_2_Title.Content = "Max Current MCM";
                    lbCES_2_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("MCM");
                    tbMCM_1.Visibility = Visibility.Visible;
                    lblParMCM_1.Visibility = Visibility.Visible;

                    lbCES_5_Top.Visibility = Visibility.Visible;
                    recCES_5.Visibility = Visibility.Visible;
                    lbCES_5_Title.Content = "Motor Current MCS";
                    lbCES_5_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("MCS", true);
                    tbMCS_1.Visibility = Visibility.Visible;
                    lblParMCS_1.Visibility = Visibility.Visible;

                    lbCES_8_Top.Visibility = Visibility.Visible;
                    recCES_8.Visibility = Visibility.Visible;
                    lbCES_8_Title.Content = "Idle Current MCR";
                    lbCES_8_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("MCR", true);
                    tbMCR_1.Visibility = Visibility.Visible;
                    lblParMCR_1.Visibility = Visibility.Visible;

                    lbCES_3_Top.Visibility = Visibility.Visible;
                    recCES_3.Visibility = Visibility.Visible;
                    lbCES_3_Title.Content = "Micro-Steps UST";
                    lbCES_3_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("UST", true);
                    tbUST_1.Visibility = Visibility.Visible;
                    lblParUST_1.Visibility = Visibility.Visible;

                    lbCES_6_Top.Visibility = Visibility.Visible;
                    recCES_6.Visibility = Visibility.Visible;
                    lbCES_6_Title.Content = "Full Steps/Rev FSR";
                    lbCES_6_Title.Visibility = Visibility.Visible;
                    TransmitActiveStageRequest("FSR", true);
                    tbFSR_1.Visibility = Visibility.Visible;
                    lblParFSR_1.Visibility = Visibility.Visible;
                    num_of_commands = 5;
                    tab_name = "Post-Configuration_2xx";

                    tabTimeout = new DispatcherTimer();
                    tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                    tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                    tab_ticks = 0;
                    tabTimeout.Start();
                }

                else
                {

                }
                // Blocks the calling thread for a full second before returning. If that is the
                // dispatcher thread that owns tabTimeout, the timer's ticks cannot run until this
                // method has returned.
                Thread.Sleep(1000);
            }
            catch
            {
                // On any exception, the layout is abandoned: the count is set to one and only VER
                // is requested, after which tabConfiguration_Clicked runs.
                num_of_commands = 1;
                TransmitActiveStageRequest("VER");
                tabConfiguration_Clicked();
            }
        }

        
        /*----------------------------------------------------------------------------*/
        /* This function is used to contain all of the information posted directly    */
        /* after the VEL command has been sent.                                       */
        /*----------------------------------------------------------------------------*/
        private void postSystem()
        {
            // Unlike postConfiguration, this method has no try, so an exception from an index or
            // Substring call below propagates to its caller.
            mcMMC101 tstage = myController.ActiveStage;
            string firmware = tstage.FirmwareVersion;

            // The header is locked and the queue cleared before anything is sent, so the counts
            // set below cover only the requests queued in this method.
            lock_tab_header();
            MsgQue.Clear();
            tabbing = true;
            Thread.Sleep(50);
            // The display unit chosen for the selected axis decides the DisplayIsLinear setting
            // before UpdateDisplaySteps runs. Any value other than "Linear" or "Angular" leaves
            // the setting unchanged and skips the update.
            if (Axis_display_units[cbCmdAxis.SelectedIndex] == "Linear")
            {
                Properties.Settings.Default.DisplayIsLinear = true;
                UpdateDisplaySteps();
            }
            else if (Axis_display_units[cbCmdAxis.SelectedIndex] == "Angular")
            {
                Properties.Settings.Default.DisplayIsLinear = false;
                UpdateDisplaySteps();
            }

            // Here the raw FirmwareVersion is tested, 'v' and version included, not the cleaned
            // name from postConfiguration. The length check guards only this first block.
            if (firmware.Length > 1)
            {
                // A name starting "MMC-ETHERNET" has 'E' at index 4, so it is caught here and
                // skipped by the next block, whose index-4 test wants '1' or '2'.
                if (firmware.Substring(4, 1) == "E")
                {
                    if (firmware.StartsWith("MMC-ETHERNET", StringComparison.Ordinal))
                    {
                        TransmitActiveStageRequest("VER");
                        num_of_commands = 1;
                        tab_name = "Post-System";
                        tabTimeout = new DispatcherTimer();
                        tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                        tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                        tab_ticks = 0;
                        tabTimeout.Start();
                    }
                }
            }
            // NanoDrive strings have 'D' at index 4 and get in through their first character 'N'.
            // The 1xx and 2xx families get in through index 4.
            if (firmware.Substring(4, 1) == "1" || firmware.Substring(4, 1) == "2" || firmware.Substring(0, 1) == "N")
            {
                // The length check keeps the 18-character Substring in range. Only the exact
                // prefix "NanoDrive_Ethernet", underscore included, takes the VER-only path.
                if (firmware.Length > 17 && firmware.Substring(0, 18) == "NanoDrive_Ethernet")
                {
                    TransmitActiveStageRequest("VER");
                    num_of_commands = 1;
                    tab_name = "Post-System";
                    tabTimeout = new DispatcherTimer();
                    tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                    tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                    tab_ticks = 0;
                    tabTimeout.Start();
                }
                else
                {
                    // Seven parameter requests are queued in this order, and the count of 7
                    // matches them one for one.
                    TransmitActiveStageRequest("ACC");
                    TransmitActiveStageRequest("DEC");
                    TransmitActiveStageRequest("ENC");
                    TransmitActiveStageRequest("EPL");
                    TransmitActiveStageRequest("MPL");
                    TransmitActiveStageRequest("REZ");
                    TransmitActiveStageRequest("VEL");
                    num_of_commands = 7;
                    tab_name = "Post-System";
                    tabTimeout = new DispatcherTimer();
                    tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                    tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                    tab_ticks = 0;
                    tabTimeout.Start();
                }
            }
        }

        /*----------------------------------------------------------------------------*/
        /* This function is used to contain all of the information posted after all   */
        /* of the commands have been sent and all tabs are loaded.                    */
        /*----------------------------------------------------------------------------*/
        private void postpostSystem()
        {
            // The stage is read before setActiveStage changes it at the end of this method.
            mcMMC101 tstage = myController.ActiveStage;
            lock_tab_header();
            // Timers stopped here resume only in the else branch below; while axisVersionQueryPending is set
            // they stay stopped.
            stopAllTimers();
            MsgQue.Clear();
            tabbing = true;
            Thread.Sleep(50);
            if (axisVersionQueryPending == true)
            {
                Console.WriteLine("egg");
                // One flagged axis is handled per call. The first axisVersionPending entry
                // equal to 1 gets "<index>VER?", e.g. "2VER?" for axis 2; it is then reset to 0
                // and the method returns.
                int i = 0;
                // The loop runs over indices 0 through Items.Count, so axisVersionPending
                // needs Items.Count + 1 entries.
                for (; i <= cbCmdAxis.Items.Count; i++)
                {
                    // Axis indices run from 0 upward, matching the index prefix of the command.
                    // For example, with axisVersionPending[0] = 0 and axisVersionPending[2] = 1,
                    // axis 2 is the one queried.
                    if (axisVersionPending[i] == 1)
                    {
                        // The queried axis is recorded in versionQueryAxis, and its pending entry
                        // is cleared, so the next call moves on to the next flagged axis.
                        versionQueryAxis = i;
                        TransmitCommand(i + "VER?");
                        axisVersionPending[i] = 0;
                        num_of_commands = 1;
                        tab_name = "Post-Post-System";
                        // A query for axis 0 sends the command but starts no timer here. Only axes
                        // above 0 arm a new 50 ms timer.
                        if (i > 0)
                        {
                            tabTimeout = new DispatcherTimer();
                            tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                            tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                            tab_ticks = 0;
                            tabTimeout.Start();
                        }
                        // This early return also skips the setActiveStage call at the end of the
                        // method.
                        return;
                    }
                }
                // The loop ends without returning only once i has reached Items.Count + 1, so this
                // test holds whenever no entry was 1. The pending flag is then cleared and
                // parseTabData runs.
                if (i == cbCmdAxis.Items.Count + 1)
                {
                    axisVersionQueryPending = false;
                    parseTabData();
                }
            }
            else
            {
                // With no version query pending, the header is unlocked and the timers stopped
                // above are resumed.
                unlock_tab_header();
                resumeAllTimers();
            }

            // The combo box index is zero-based and stages are numbered from one, so selection 0
            // makes stage 1 active.
            myController.setActiveStage(cbCmdAxis.SelectedIndex + 1);
        }

        /// <summary>
        /// The handler body is empty, so selection changes in this list have no effect here.
        /// </summary>
        private void lvDevProperties_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The handler body is empty, so changing this selection does nothing here.
        /// </summary>
        private void cb_selected_stage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The handler body is empty, so clicking this menu item does nothing.
        /// </summary>
        private void miHelp_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The handler body is empty. The axis selection is read directly from
        /// cbCmdAxis.SelectedIndex in the methods above instead.
        /// </summary>
        private void cbCmdAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
