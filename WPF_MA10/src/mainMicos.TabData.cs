/*
 * Refreshes the tabs of a controller window from the values cached on the active stage. Each tab
 * click handler sets the shared tab_name, stops the other timers, queues read requests and starts
 * a 50 ms tabTimeout. parseTabData then branches on tab_name and copies stage values into that
 * tab's controls. Some branches finish at once. System, Post-System, Post-Post-System and
 * Configuration can hand off to postSystem, postpostSystem or postConfiguration and return without
 * finishing. tab_parse_complete is the shared ending: it stops tabTimeout, clears tabbing, unlocks
 * the headers and resumes timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Net.NetworkInformation;
using WPF_MA10.Properties;


using SELNOVIA.Controller.MMC100;

using System.Windows.Media.Animation;
using System.Windows.Diagnostics;
using LiveCharts.Defaults;
using static LiveCharts.Wpf.Charts.Base.Chart;

namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// </summary>
    public partial class mainMicos 
    {
        #region Constants
        /// <summary>
        /// VERSION_POLL_DELAY is the delay in milliseconds between firmware polls in the Motion branch.
        /// </summary>
        private const int VERSION_POLL_DELAY = 10;
        #endregion

        #region Fields
        /// <summary>
        /// Chooses which request set tabConfiguration_Clicked queues. True adds MTC and MOT and
        /// skips the extra reads for firmware starting with NanoDrive_E. False leaves both out and
        /// skips the extra reads for MMC-E. Within this file it is only read, never assigned.
        /// </summary>
        private Boolean nd_conf_flag = true;
        #endregion
        #region Tab Data Functions

        /// <summary>
        /// Fills the tab named by tab_name from cached stage values, then completes the tab or
        /// hands off to a next step. The checks are separate if statements, not else-if. A branch
        /// that changes tab_name and falls through lets any later matching check run in the same
        /// call. The shown resets go to "System", whose check lies above, or are followed by
        /// return. Being async void, an exception that escapes goes to the dispatcher, not to a
        /// caller.
        /// </summary>
        private async void parseTabData()
        {
            // stage is read once at entry. Setting myController.Offset in the Post-System branch
            // does not change which object this local refers to.
            mcMMC101 stage = myController.ActiveStage;

            if (tab_name == "Motion")
            {
                TransmitActiveStageRequest("VER", false);

                // The loop ends once FirmwareVersion reads something other than "?", or after 100
                // passes (at least a second) when no VER reply comes, so the tab still completes.
                // Each pass awaits VERSION_POLL_DELAY ms, so the dispatcher keeps running and can
                // process the VER reply queued just above.
                int polls = 0;
                while (stage.FirmwareVersion.Equals("?") && polls++ < 100)
                {
                    await Task.Delay(VERSION_POLL_DELAY);
                }

                // btINI is greyed out and made unclickable first, then re-enabled only when the
                // firmware string starts with "N". If the poll loop ran out while the value was
                // still "?", the button stays disabled.
                btINI.Focusable = false;
                btINI.IsHitTestVisible = false;
                        btINI.Opacity = .5;
                        if (stage.FirmwareVersion.Substring(0, 1) == "N")
                        {
                            btINI.Focusable = true;
                            btINI.IsHitTestVisible = true;
                            btINI.Opacity = 1;
                        }


                        // These three values use plain ToString, unlike the fixed-decimal formats
                        // used on the System and configuration fields.
                        tbVEL.Text = stage.TravelVelocity.ToString();
                        tbACC.Text = stage.Acceleration.ToString();
                        tbDEC.Text = stage.Deceleration.ToString();
                        // The motor radio buttons are always made usable and fully opaque here,
                        // whatever the firmware.
                        rbMOTe.Focusable = true;
                        rbMOTe.IsHitTestVisible = true;
                        rbMOTd.Focusable = true;
                        rbMOTd.IsHitTestVisible = true;
                        rbMOTd.Opacity = 1;
                        rbMOTe.Opacity = 1;

                        // Only MotorOn equal to 1 checks enable. Any other value, 0 included,
                        // checks disable.
                        if (stage.MotorOn == 1) { rbMOTe.IsChecked = true; rbMOTd.IsChecked = false; }
                        else { rbMOTe.IsChecked = false; rbMOTd.IsChecked = true; }
                        tab_parse_complete();
             }

            if (tab_name == "System")
            {
                try
                {

                
                // The System tab drops everything up to and including the first 'v', then does the
                // same once more. Lowercase is searched before uppercase. Example: "Ctl v2 v1.4"
                // becomes "2 v1.4", then "1.4". With no 'v' or 'V', v_index stays 0 and only the
                // first character goes: "ABC" becomes "BC".
                string firmware_temp = stage.FirmwareVersion;
                int v_index = 0;
                if (firmware_temp.Contains('v')) { v_index = firmware_temp.IndexOf('v'); }
                else if (firmware_temp.Contains('V')) { v_index = firmware_temp.IndexOf('V');  }
                firmware_temp = firmware_temp.Remove(0, v_index+1);
                // The second strip runs only if another 'v' or 'V' remains. Otherwise the text
                // from the first strip is shown as is.
                if (firmware_temp.Contains('v')) { v_index = firmware_temp.IndexOf('v'); firmware_temp = firmware_temp.Remove(0, v_index+1);  }
                else if (firmware_temp.Contains('V')) { v_index = firmware_temp.IndexOf('V');  firmware_temp = firmware_temp.Remove(0, v_index+1);  }
                lblSet_Firmware.Content = firmware_temp;
                tbVMX.Text = stage.MaxVelocity.ToString();
                tbAMX.Text = stage.MaxAcceleration.ToString();
                tbJAC.Text = stage.JogAcceleration.ToString();
                tbTLN.Text = stage.SoftLimitNegative.ToString();
                            tbTLP.Text = stage.SoftLimitPositive.ToString();
                            // ControlLoopMode 0 and 1 both select item 0, 2 selects item 1, and 3
                            // selects item 2. Any other mode leaves the combobox selection
                            // unchanged.
                            if (stage.ControlLoopMode == 0)
                            { cbFBK.SelectedIndex = stage.ControlLoopMode; }
                            else if (stage.ControlLoopMode == 1)
                            { cbFBK.SelectedIndex = 0; }
                            else if (stage.ControlLoopMode == 2)
                            { cbFBK.SelectedIndex = 1; }
                            else if (stage.ControlLoopMode == 3)
                            { cbFBK.SelectedIndex = 2; }

                            tbDBDcnt.Text = stage.DeadbandCount.ToString();
                            tbDBDto.Text = stage.DeadbandTimeout.ToString();
                            // The PID format always shows three decimals and a fourth only when
                            // nonzero. For example, 0.12 shows as "0.120" and 0.1237 as "0.1237".
                            tbPIDkp.Text = String.Format("{0:0.000#}", stage.PIDkp);
                            tbPIDki.Text = String.Format("{0:0.000#}", stage.PIDki);
                            tbPIDkd.Text = String.Format("{0:0.000#}", stage.PIDkd);

                        // ThisIsNewAxis is indexed by the selected axis. A flag of 1 passes the
                        // work to postSystem and returns without completing, and 0 completes the
                        // tab. With no selection (-1) or any other flag value, this pass ends
                        // without tab_parse_complete.
                        int axis_number = cbCmdAxis.SelectedIndex;
                        if (axis_number > -1)
                        {
                            if (ThisIsNewAxis[axis_number] == 1)
                            {
                                postSystem();
                                return;
                            }
                            else if (ThisIsNewAxis[axis_number] == 0)
                            {
                                tab_parse_complete();
                            }
                        }
                    }
                catch
                {
                   // Any exception while filling the System fields queues a single VER request
                   // instead of completing. This pass therefore leaves tabbing set and the headers
                   // locked.
                   num_of_commands = 1;
                    TransmitActiveStageRequest("VER", false);
                }
            }

            if (tab_name == "Post-System")
            {
                
                // Stage attributes are refreshed only when stages exist and the axis combobox
                // already holds one entry per stage. Otherwise only the pending check below runs.
                if (myController.Stages.Count > 0) //STAGES ARE AVAILABLE
                {
                    if (cbCmdAxis.Items.Count == myController.Stages.Count) //Comboboxes are finished init
                    {

                        // Offset is set to the selected axis index before updateAttributes runs.
                        // The attribute list is rebuilt using the DisplayIsLinear setting and
                        // bound to the properties list view.
                        myController.Offset = cbCmdAxis.SelectedIndex;
                        stage.updateAttributes(Settings.Default.DisplayIsLinear);
                        lvDevProperties.DataContext = stage.DeviceAttributes;

                        // Both labels show the axis number from the stage object captured at
                        // entry.
                        lblActiveStageProperties.Content = "Axis " + stage.Axis.ToString() + " : Startup Parameters";
                        SettingsAxisNumber.Content = stage.Axis.ToString();

                        // Clearing this axis flag makes the next System pass complete directly,
                        // not enter postSystem again.
                        ThisIsNewAxis[cbCmdAxis.SelectedIndex] = 0;
                    }
                }
                  // The device tree is rebuilt only when axisVersionPending[0] is 1. Otherwise
                  // the chain ends here and tab_name is set back to "System".
                  if (axisVersionPending[0] == 1)
                  {
                    postpostSystem();
                  }
                  else {
                    // tab_name goes back to "System" before completing. No later check in this
                    // method matches that name, so nothing else runs in this call.
                    tab_name = "System";
                    tab_parse_complete();
                  }


            }

            if (tab_name == "Post-Post-System")
            {
                try
                {
                
                    // The first character of fmVer later decides which device tree is built.
                    string fmVer = stage.FirmwareVersion;

                    // While axisVersionQueryPending is true, this calls postpostSystem again and returns
                    // without completing the tab.
                    if(axisVersionQueryPending == true)
                    {
                        postpostSystem();
                        return;
                    }

                    // Only firmware starting with "M" or "N" builds a tree. Any other first
                    // character, or any exception (swallowed by the empty catch below), ends the
                    // pass without completing the tab.
                    if (axisVersionQueryPending == false && fmVer.Substring(0, 1) == "M") //MMC
                    {
                        // The tree is rebuilt from scratch: one expanded root and one child per
                        // axis combobox entry.
                        tvDevices.Items.Clear();
                        
                        TreeViewItem tviMain = new TreeViewItem()
                        {
                            Header = "MMC Devices",
                            IsExpanded = true
                        };

                        // The loop runs over the combobox entries, so AxisVals and axisVersionNames
                        // must each hold at least cbCmdAxis.Items.Count items.
                        for (int i = 0; i < cbCmdAxis.Items.Count; ++i)
                        {
                            // Substring(1, 7) skips the first character and takes the next seven,
                            // or all that is left of a shorter name.
                            TreeViewItem axisItem = new TreeViewItem(){Header = (AxisVals[i] + ": " + axisVersionNames[i].Substring(1, Math.Min(7, axisVersionNames[i].Length - 1)))};

                            // Each axis item gets its own context menu with a single Rename entry.
                            // Every Rename entry, including the root's, shares the
                            // MenuItem_Click_1 handler.
                            ContextMenu contextMenu = new ContextMenu();

                            MenuItem renameMenuItem = new MenuItem(){Header = "Rename"};
                            renameMenuItem.Click += MenuItem_Click_1;
                            contextMenu.Items.Add(renameMenuItem);

                            axisItem.ContextMenu = contextMenu;

                            tviMain.Items.Add(axisItem);
                        }

                        // The root node gets its own separate Rename menu, wired to the same
                        // handler as the axis items.
                        ContextMenu mainContextMenu = new ContextMenu();

                        MenuItem mainRenameMenuItem = new MenuItem(){Header = "Rename"};
                        mainRenameMenuItem.Click += MenuItem_Click_1;
                        mainContextMenu.Items.Add(mainRenameMenuItem);

                        tviMain.ContextMenu = mainContextMenu;

                        tvDevices.Items.Add(tviMain);



                        // Resetting tab_name to "System" before completing lets later System
                        // passes use the System branch again.
                        tab_name = "System";
                        tab_parse_complete();
                
                    }
                    else if (axisVersionQueryPending == false && fmVer.Substring(0, 1) == "N") //NanoDrive
                    {
                        // Same layout as the "M" branch, but the axis names are cut differently
                        // below.
                        tvDevices.Items.Clear();

                        TreeViewItem tviMain = new TreeViewItem()
                        {
                            Header = "NanoDrive Devices",
                            IsExpanded = true
                        };

                        for (int i = 0; i < cbCmdAxis.Items.Count; ++i)
                        {
                            // Example: "#NanoDrive_EthX" has 15 characters, so its header text is
                            // "NanoDrive_Eth". "#ABCDEFGHIJKL" takes the other path and gives
                            // "ABCDEFGHI". The length test above 13 keeps Substring(1, 13) within
                            // range.
                            string tempname;
                            // The first character is skipped. An Ethernet name keeps 13
                            // characters, any other name 9, or all that is left of a shorter one.
                            if(axisVersionNames[i].Length > 13 && axisVersionNames[i].Substring(1, 13) == "NanoDrive_Eth")
                            {
                                tempname = axisVersionNames[i].Substring(1, 13);
                            }
                            else
                            {
                                tempname = axisVersionNames[i].Substring(1, Math.Min(9, axisVersionNames[i].Length - 1));
                            }
                            TreeViewItem axisItem = new TreeViewItem(){Header = (AxisVals[i] + ": " + tempname)};

                            ContextMenu contextMenu = new ContextMenu();

                            MenuItem renameMenuItem = new MenuItem(){Header = "Rename"};
                            renameMenuItem.Click += MenuItem_Click_1;
                            contextMenu.Items.Add(renameMenuItem);

                            axisItem.ContextMenu = contextMenu;
                            tviMain.Items.Add(axisItem);
                        }


                        ContextMenu mainContextMenu = new ContextMenu();

                        MenuItem mainRenameMenuItem = new MenuItem(){Header = "Rename"};
                        mainRenameMenuItem.Click += MenuItem_Click_1;
                        mainContextMenu.Items.Add(mainRenameMenuItem);

                        tviMain.ContextMenu = mainContextMenu;

                        tvDevices.Items.Add(tviMain);

                        tab_name = "System";
                        tab_parse_complete();
                    }
                
                    
                }
                catch
                {
                }

            }
            //         TAB COMPLETED: CONFIGURATION TAB

            if (tab_name == "Configuration")
            {



                // Both labels show the raw FirmwareVersion, unlike the trimmed text on the System
                // tab.
                lblSet_Firmware1.Content = stage.FirmwareVersion;
                lblSet_Firmware2.Content = stage.FirmwareVersion;

                // for mmc-e, vst, mst tabs, set the settings tab contemts 
                if (stage.MotorPolarity == 0) { rbMPLd.IsChecked = true; rbMPLr.IsChecked = false; } else { rbMPLd.IsChecked = false; rbMPLr.IsChecked = true; }

                // Each of these paired settings maps 0 to the first radio button of its pair and
                // any other value to the second. Both buttons are set explicitly, so no stale
                // check remains.
                if (stage.EncoderPolarity == 0) { rbEPLd.IsChecked = true; rbEPLr.IsChecked = false; } else { rbEPLd.IsChecked = false; rbEPLr.IsChecked = true; }

                if (stage.LimitPolarity == 0) { rbLPLd.IsChecked = true; rbLPLr.IsChecked = false; } else { rbLPLd.IsChecked = false; rbLPLr.IsChecked = true; }

                // EncoderChannel is used directly as the combobox index, without any mapping.
                cbEAD.SelectedIndex = stage.EncoderChannel;

                if (stage.LimitDirection == 0) { rbLDRd.IsChecked = true; rbLDRr.IsChecked = false; } else { rbLDRd.IsChecked = false; rbLDRr.IsChecked = true; }

                tbENC.Text = stage.EncoderResolution.ToString();

                // LimitConfiguration is also used directly as the combobox index.
                cbLCG.SelectedIndex = stage.LimitConfiguration;

                if (stage.HomeConfiguration == 0) { rbHCGn.IsChecked = true; rbHCGp.IsChecked = false; } else { rbHCGn.IsChecked = false; rbHCGp.IsChecked = true; }

                // The Configuration pass does not complete the tab. Completion is left to the
                // Post-Configuration branches below, each of which resets tab_name to
                // "Configuration" before calling tab_parse_complete.
                postConfiguration();
                return;
            }


            // Both Ethernet variants fill no fields. They only restore the tab name and complete.
            if (tab_name == "Post-Configuration_Ethernet")
            {
                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Post-Configuration_Nano_Ethernet")
            {
                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }





            if (tab_name == "Post-Configuration_1xx")
            {
                // "{0:0.000#}" shows three or four decimals. "{0:0.####}" shows up to four with
                // none forced: an acceleration of 2 shows as "2", 0.5 as "0.5".
                tbVMX_1.Text = String.Format("{0:0.000#}", stage.MaxVelocity);
                tbAMX_1.Text = String.Format("{0:0.####}", stage.MaxAcceleration);
                tbREZ_1.Text = stage.Resolution.ToString();
                tbHSC_1.Text = stage.HardStopConstant.ToString();

                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Post-Configuration_10x")
            {
                tbVMX_1.Text = String.Format("{0:0.000#}", stage.MaxVelocity);
                tbAMX_1.Text = String.Format("{0:0.####}", stage.MaxAcceleration);
                tbREZ_1.Text = stage.Resolution.ToString();
                tbHSC_1.Text = stage.HardStopConstant.ToString();
                tbEDV_30.Text = stage.EncCounts.ToString();
                // An EncoderDetectionConstant of 0 checks the first radio button. Any other value
                // checks the second.
                if (stage.EncoderDetectionConstant == 0) { rbEDCd.IsChecked = true; rbEDCe.IsChecked = false; } else { rbEDCd.IsChecked = false; rbEDCe.IsChecked = true; }


                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Post-Configuration_11x")
            {
                tbVMX_1.Text = String.Format("{0:0.000#}", stage.MaxVelocity);
                tbAMX_1.Text = String.Format("{0:0.####}", stage.MaxAcceleration);
                tbREZ_1.Text = stage.Resolution.ToString();
                tbHSC_1.Text = stage.HardStopConstant.ToString();
                // The 11x variant adds three TEC, three WFO and two EFF parameters to the common
                // four fields, plus correction velocity and waveform amplitude.
                tbTEC_1.Text = stage.TEC_p1.ToString();
                tbTEC_2.Text = stage.TEC_p2.ToString();
                tbTEC_3.Text = stage.TEC_p3.ToString();
                tbWFO_1.Text = stage.WFO_p1.ToString();
                tbWFO_2.Text = stage.WFO_p2.ToString();
                tbWFO_3.Text = stage.WFO_p3.ToString();
                tbCVL_1.Text = stage.CorrectionVelocity.ToString();
                tbEFF_1.Text = stage.EFF_p1.ToString();
                tbEFF_2.Text = stage.EFF_p2.ToString();
                tbWFA_29.Text = stage.WaveformAmplitude.ToString();

                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Post-Configuration_2xx")
            {
                // The 2xx variant shares only the velocity and acceleration formats with the other
                // variants. The rest are motor current and stepping values, shown with plain
                // ToString.
                tbVMX_1.Text = String.Format("{0:0.000#}", stage.MaxVelocity);
                tbAMX_1.Text = String.Format("{0:0.####}", stage.MaxAcceleration);
                tbMCM_1.Text = stage.MaxMotorCurrent.ToString();
                tbMCS_1.Text = stage.MotorCurrentSetting.ToString();
                tbMCR_1.Text = stage.MotorRestingCurrent.ToString();
                tbUST_1.Text = stage.MicroSteps.ToString();
                tbFSR_1.Text = stage.FullStepsPerRev.ToString(); 
                tbLSP_1.Text = stage.LeadScrewPitch.ToString();

                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Post-Configuration_NanoDrive")
            {
                tbFSR_25.Text = stage.FullStepsPerRev.ToString();
                tbLSP_1.Text = stage.LeadScrewPitch.ToString();
                tbEMF_1.Text = stage.BackEMFConstant.ToString();
                tbLRB_1.Text = stage.LimitRebound.ToString();
                tbMFE_1.Text = stage.MaxFollowingError1.ToString();
                tbMFE_2.Text = stage.MaxFollowingError2.ToString();
                tbMTP_1.Text = stage.MotorPitch.ToString();
                tbMTV_1.Text = stage.MotorVoltage.ToString();
                // The PWM items step by 20 starting from 20: a PWMFrequency of 20 selects item 0,
                // 40 selects 1 and 60 selects 2. Integer division sends 50 to item 1.
                cbPWM.SelectedIndex = (Convert.ToInt32(stage.PWMFrequency)-20)/20;
                // MotorControlMethod is one-based here, so method 1 selects item 0.
                cbMTC.SelectedIndex = stage.MotorControlMethod - 1;
                tbWFO_122.Text = stage.WFO_p1.ToString();
                tbTEC_121.Text = stage.TEC_p1.ToString();
                tbMCM_24.Text = stage.MaxMotorCurrent.ToString();
                // Some stage values feed two boxes. MotorCurrentSetting fills tbMCS_123 and
                // tbMCS_127, and MCS_3 fills tbMCS_223 and tbMCS_327.
                tbMCS_123.Text = stage.MotorCurrentSetting.ToString();
                tbMCS_223.Text = stage.MCS_3.ToString();
                tbMCS_127.Text = stage.MotorCurrentSetting.ToString();
                tbMCS_227.Text = stage.i2t.ToString();
                tbMCS_327.Text = stage.MCS_3.ToString();
                tbREZ_20.Text = stage.Resolution.ToString();
                tbWFA_26.Text = stage.WaveformAmplitude.ToString();
                tbLSP_1.Text = stage.LeadScrewPitch.ToString();
                tbLSP_1.Text = stage.LeadScrewPitch.ToString();
                tbMCR_128.Text = stage.MotorRestingCurrent.ToString();
                // A MaxFollowingError3 of 0 checks rbMFEs. Any other value checks rbMFEd.
                if (stage.MaxFollowingError3 == 0)
                {
                    rbMFEs.IsChecked = true;
                    rbMFEd.IsChecked = false;
                }
                else
                {
                    rbMFEs.IsChecked = false;
                    rbMFEd.IsChecked = true;
                }

                tab_name = "Configuration";
                tab_parse_complete();
                return;
            }

            if (tab_name == "Program Creator")
            {
                // This branch only completes. The refresh and the single-command wait happen in
                // tabProgramCreator_Clicked.
                tab_parse_complete();
            }

        }

        /// <summary>
        /// Ends a finished tab pass. It stops tabTimeout so no more ticks arrive, clears tabbing,
        /// unlocks the headers and resumes the timers the click handlers stopped. tabTimeout must
        /// already hold a timer, which the click handlers create.
        /// </summary>
        private void tab_parse_complete()
        {
            Console.WriteLine("Values for " + tab_name + " is completed.");
            tabTimeout.Stop();

            tabbing = false;

            unlock_tab_header();
            resumeAllTimers();
        }

        /// <summary>
        /// Removes focus and clicking from all five tab headers and disables the axis combobox, so
        /// neither the tab nor the axis can change during a tab pass. unlock_tab_header must undo
        /// exactly this same set of controls.
        /// </summary>
        private void lock_tab_header()
        {
            tiCommands.Focusable = false;
            tiCommands.IsHitTestVisible = false;
            tiMotion.Focusable = false;
            tiMotion.IsHitTestVisible = false;
            pgm_creator.Focusable = false;
            pgm_creator.IsHitTestVisible = false;
            tiSystem.Focusable = false;
            tiSystem.IsHitTestVisible = false;
            tiConfiguration.Focusable = false;
            tiConfiguration.IsHitTestVisible = false;
            cbCmdAxis.IsEnabled = false;
        }

        /// <summary>
        /// Mirror of lock_tab_header; it restores focus and clicking on the same five headers and
        /// the axis combobox.
        /// </summary>
        private void unlock_tab_header()
        {
            tiCommands.Focusable = true;
            tiCommands.IsHitTestVisible = true;
            tiMotion.Focusable = true;
            tiMotion.IsHitTestVisible = true;
            pgm_creator.Focusable = true;
            pgm_creator.IsHitTestVisible = true;
            tiSystem.Focusable = true;
            tiSystem.IsHitTestVisible = true;
            tiConfiguration.Focusable = true;
            tiConfiguration.IsHitTestVisible = true;
            cbCmdAxis.IsEnabled = true;
        }
        #endregion

        #region Tab Control Functions 

        /// <summary>
        /// Prepares the Command tab only while the serial port or the IP link is open. Unlike the
        /// other handlers, it neither locks the headers nor sets tabbing.
        /// </summary>
        private void tabCommand_Clicked()
        {
            tab_name = "Command";

            try
            {
                if(myPort.IsOpen == true || myPort.IS_IP_OPEN() == true)
                {


                    // The new timer is started and stopped at once, so it does not tick from this
                    // click. tabTimeout still ends up referring to it.
                    tabTimeout = new DispatcherTimer();
                    tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                    tabTimeout.Tick += new EventHandler(this.tabTimeout_Tick);
                    tab_ticks = 0;
                    tabTimeout.Start();
                    tabTimeout.Stop();

                    // The queue is cleared while the timers are stopped, dropping pending requests
                    // before VER is sent.
                    stopAllTimers();
                    MsgQue.Clear();
                    resumeAllTimers();

                    // Both flags are set before VER is queued, and num_of_commands records that
                    // single request.
                    commandVER = true;
                    flagCommand = true;
                    TransmitActiveStageRequest("VER", false);

                    num_of_commands = 1;

                    resumeAllTimers();


                }
            }
            catch(Exception c)
            {
                // Any exception, including one from the port checks, is only written to the
                // console.
                Console.WriteLine(c.Message);
            }
        }


        /// <summary>
        /// Acts only when the controller is ACTIVE. Otherwise only tab_name changes.
        /// </summary>
        private void tabProgramCreator_Clicked()
        {
            mcMMC101 stage = myController.ActiveStage;
            tab_name = "Program Creator";

            if (myController.OpMode == opStates.ACTIVE)
            {
                lock_tab_header();
                stopAllTimers();
                MsgQue.Clear();
                tabbing = true;
                // Thread.Sleep blocks the UI thread for 50 ms between clearing the queue and
                // sending new work.
                Thread.Sleep(50);

                num_of_commands = 1;
                refresh_action();

                // and then wait 2 more ticks for commands to finish, and then load data into fields and continue

                tabTimeout = new DispatcherTimer();
                // Every click creates a new 50 ms timer bound to tabTimeout_Tick and resets
                // tab_ticks to 0. This replaces whatever tabTimeout held before.
                tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                tabTimeout.Tick += new EventHandler(this.tabTimeout_Tick);
                tab_ticks = 0;
                tabTimeout.Start();

            }
        }
        
        /// <summary>
        /// Queues the System-tab reads for the active stage. tabTimeout is started only when the
        /// controller is ACTIVE.
        /// </summary>
        private void tabSystem_Clicked()
        {
            mcMMC101 stage = myController.ActiveStage;
            

            tab_name = "System";

            // Any exception from clearing the queue is swallowed. Timers are stopped before the
            // ACTIVE check.
            try { MsgQue.Clear(); }
            catch { }
            stopAllTimers();

            if (myController.OpMode == opStates.ACTIVE)
            {

                lock_tab_header();

                tabbing = true;
                Thread.Sleep(50);

                // The "?" check comes first, so the unread value gets the full request set. If the
                // version starts with "MMC-E", the NanoDrive_E test is never evaluated.
                if (stage.FirmwareVersion != "?" && (stage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal) || stage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal)) )
                {
                    // A known firmware starting with MMC-E or NanoDrive_E gets VER only.
                    // Everything else, "?" included, gets the nine-request set below.
                    TransmitActiveStageRequest("VER", false);

                    num_of_commands = 1;
                }
                else
                {
                    TransmitActiveStageRequest("VER", false);
                    TransmitActiveStageRequest("VMX", false);
                    TransmitActiveStageRequest("AMX", false);
                    TransmitActiveStageRequest("JAC", false);
                    TransmitActiveStageRequest("TLN", false);
                    TransmitActiveStageRequest("TLP", false);
                    TransmitActiveStageRequest("FBK", false);
                    TransmitActiveStageRequest("DBD", false);
                    TransmitActiveStageRequest("PID", false);

                    // num_of_commands equals the number of requests just queued: nine here, one on
                    // the short path.
                    num_of_commands = 9;

                }

                // Same 50 ms timer setup as the other handlers, replacing any earlier tabTimeout.
                tabTimeout = new DispatcherTimer();
                tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                tabTimeout.Tick += new EventHandler(this.tabTimeout_Tick);
                tab_ticks = 0;
                tabTimeout.Start();

            }
        }

        /// <summary>
        /// Queues the Configuration-tab reads. nd_conf_flag picks the request set, and the firmware
        /// prefix decides whether the extra reads are sent.
        /// </summary>
        private void tabConfiguration_Clicked()
        {
            mcMMC101 stage = myController.ActiveStage;

            tab_name = "Configuration";

            if (myController.OpMode == opStates.ACTIVE)
            {
                lock_tab_header();
                stopAllTimers();

                tabbing = true;
                Thread.Sleep(50);



                if (nd_conf_flag)
                {
                    TransmitActiveStageRequest("VER", false);
                    // num_of_commands starts at 1 for VER and becomes 11 when the ten extra reads
                    // (MTC through MOT) are added.
                    num_of_commands = 1;
                    // With || the prefix test is skipped when the version is still "?", so an
                    // unknown firmware gets the full request set.
                    if (stage.FirmwareVersion == "?" || !stage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal))
                    {
                        TransmitActiveStageRequest("MTC", false);
                        TransmitActiveStageRequest("MPL", false);
                        TransmitActiveStageRequest("EPL", false);
                        TransmitActiveStageRequest("LPL", false);
                        TransmitActiveStageRequest("EAD", false);
                        TransmitActiveStageRequest("LDR", false);
                        TransmitActiveStageRequest("ENC", false);
                        TransmitActiveStageRequest("LCG", false);
                        TransmitActiveStageRequest("HCG", false);
                        TransmitActiveStageRequest("MOT", false);
                        num_of_commands = 11;
                    }
                }
                else
                {
                    // Without the flag, the extra set is eight reads with no MTC or MOT, giving 9
                    // in all. It is skipped only for known firmware starting with MMC-E.
                    TransmitActiveStageRequest("VER", false);
                    num_of_commands = 1;
                    if (stage.FirmwareVersion == "?" || !stage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal))
                    {
                        TransmitActiveStageRequest("MPL", false);
                        TransmitActiveStageRequest("EPL", false);
                        TransmitActiveStageRequest("LPL", false);
                        TransmitActiveStageRequest("EAD", false);
                        TransmitActiveStageRequest("LDR", false);
                        TransmitActiveStageRequest("ENC", false);
                        TransmitActiveStageRequest("LCG", false);
                        TransmitActiveStageRequest("HCG", false);


                        num_of_commands = 9;
                    }
                }

                Console.WriteLine("MMC type is 10x");

                // The timer starts after all requests are queued. Its ticks lead to the
                // Configuration pass in parseTabData.
                tabTimeout = new DispatcherTimer();
                tabTimeout.Interval = TimeSpan.FromMilliseconds(50);
                tabTimeout.Tick += new EventHandler(this.tabTimeout_Tick);
                tab_ticks = 0;
                tabTimeout.Start();

                Console.WriteLine("MMC type is 20x");
            }
        }

        #endregion




    }

}
