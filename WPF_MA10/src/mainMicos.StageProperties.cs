/*
 * Copies the settings of the controller's active stage into the window's text boxes, combo boxes
 * and firmware-dependent parameter cards, and also drives the status-byte indicators, the
 * discovery progress bar, the two terminal boxes and the linear/angular unit labels. Choosing an
 * axis in cbCmdAxis sets myController.Offset, clears stagePropertiesLoaded, rebinds
 * lvDevProperties, reruns the handler of the open tab and reapplies that axis's stored units.
 * hndlUpdateStageProperties sets stagePropertiesLoaded back to 1 once it has filled its fields.
 * The unit choice is held in two places, the global Properties.Settings.Default.DisplayIsLinear
 * and the per-axis Axis_display_units array, and UpdateDisplaySteps reads the global flag to
 * relabel units and refresh the attribute list. Which parameter cards appear depends on the
 * firmware version text: the character at position 4, sometimes the next one as well, and the
 * parsed major.minor.patch numbers.
 */
namespace WPF_MA10 {
using System;
using System.Media;
using System.Text;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Threading;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml.Linq;
using LiveCharts;
using LiveCharts.Wpf;
using SELNOVIA.Controller;
using SELNOVIA.Controller.MMC100;

///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
    public partial class mainMicos : Window
    {

        /// <summary>
        /// Fills the configuration controls from the active stage, then shows the parameter cards
        /// that fit its firmware. The firmware text is read in two ways: it is cut after a 'v' or
        /// 'V' marker and split into three numbers, and fixed character positions of the unmodified
        /// FirmwareVersion choose the card set.
        /// </summary>
        private void hndlUpdateStageProperties()
        {
            mcMMC101 stage = myController.ActiveStage;
            string fw = stage.FirmwareVersion;
            int i = 0;
            int n = 0;

            // Firmware Version
            if (fw.Contains('v'))
            {
                i = fw.IndexOf('v');
            }
            else if (fw.Contains('V'))
            {
                i = fw.IndexOf('V');
            }
            // Drops everything up to and including the marker. For an illustrative "Xv1.4.56", i
            // is 1 and fw becomes "1.4.56".
            fw = fw.Remove(0, i + 1);
            // A second marker left in the remaining text is cut the same way, so the number
            // parsing starts after it.
            if (fw.Contains('v'))
            {
                i = fw.IndexOf('v');
                fw = fw.Remove(0, i + 1);
            }
            else if (fw.Contains('V'))
            {
                i = fw.IndexOf('V');
                fw = fw.Remove(0, i + 1);
            }

            // Variables.
            int firm1 = 0, firm2 = 0, firm3 = 0;
            // This label shows the cut text, while lblSet_Firmware1 and lblSet_Firmware2 further
            // down show the full FirmwareVersion.
            this.lblSet_Firmware.Content = fw;
            // The major number is read up to the first '.', the minor up to the next '.', and the
            // patch from all that is left. When a dot is missing, the later parts keep 0. TryParse
            // also leaves a part at 0 when its text is not a number. Example: "1.4.56" gives firm1
            // = 1, then "4.56" gives firm2 = 4, then "56" gives firm3 = 56.
            n = fw.IndexOf('.');

            // Firmware Version %d.%d.%d
            if (n != -1)
            {
                if (Int32.TryParse(fw.Substring(0, n), out firm1))
                {
                    firm1 = Convert.ToInt32(fw.Substring(0, n));
                }
                fw = fw.Remove(0, n + 1);
                n = fw.IndexOf('.');
                if (n != -1)
                {
                    if (Int32.TryParse(fw.Substring(0, n), out firm2))
                    {
                        firm2 = Convert.ToInt32(fw.Substring(0, n));
                    }
                    fw = fw.Remove(0, n + 1);
                    // The patch part takes every remaining character, so a remainder such as "56a"
                    // fails TryParse and firm3 becomes 0. The EDC check below then treats it as
                    // patch 0.
                    n = fw.Length;
                    if (fw != null)
                    {
                        if (Int32.TryParse(fw.Substring(0, n), out firm3))
                        {
                            firm3 = Convert.ToInt32(fw.Substring(0, n));
                        }
                    }
                }
            }
            this.lblSet_Firmware1.Content = stage.FirmwareVersion;
            this.lblSet_Firmware2.Content = stage.FirmwareVersion;
            // "0.000#" always shows three decimals and at most four, so 2.5 shows as "2.500" and
            // 1.23456 as "1.2346". The "0.####" format on the next line drops trailing zeros
            // instead, so 2.5 shows as "2.5" and 3 as "3".
            this.tbVMX.Text = string.Format("{0:0.000#}", stage.MaxVelocity);
            this.tbAMX.Text = string.Format("{0:0.####}", stage.MaxAcceleration);
            this.tbJAC.Text = stage.JogAcceleration.ToString();
            this.tbTLN.Text = stage.SoftLimitNegative.ToString();
            this.tbTLP.Text = stage.SoftLimitPositive.ToString();
            this.tbENC.Text = stage.EncoderResolution.ToString();
            // Maps the stage's control-loop mode to a combo index. Modes 0 and 1 both select index
            // 0, mode 2 selects 1 and mode 3 selects 2. Any other value leaves the previous
            // selection in place.
            int cm = stage.ControlLoopMode;
            if (cm == 0)
            {
                this.cbFBK.SelectedIndex = stage.ControlLoopMode;

            }
            else if (cm == 1)
            {
                this.cbFBK.SelectedIndex = 0;
            }
            else if (cm == 2)
            {
                this.cbFBK.SelectedIndex = 1;
            }
            else if (cm == 3)
            {
                this.cbFBK.SelectedIndex = 2;
            }
            this.tbDBDcnt.Text = stage.DeadbandCount.ToString();
            this.tbDBDto.Text = stage.DeadbandTimeout.ToString();
            this.tbPIDkp.Text = string.Format("{0:0.000#}", stage.PIDkp);
            this.tbPIDki.Text = string.Format("{0:0.000#}", stage.PIDki);
            this.tbPIDkd.Text = string.Format("{0:0.000#}", stage.PIDkd);
            // Runs after the common fields are filled and before the card section. The card code
            // below only ever sets Visible and never hides a card, so nothing in this method
            // clears a card left showing by an earlier axis.
            restartAllConfigBoxes();

            // The card set depends on the fifth character (index 4) of the full FirmwareVersion.
            // Substring throws ArgumentOutOfRangeException when the string has fewer than five
            // characters, and cs2 below needs six. The 'N' test is only reached when index 4 is
            // neither '1' nor '2'.
            string cs1 = stage.FirmwareVersion.Substring(4, 1);
            if (cs1 == "1")
            {
                // VMX
                this.lbCES_1_Top.Visibility = Visibility.Visible;
                this.recCES_1.Visibility = Visibility.Visible;
                this.lbCES_1_Title.Content = "Max Velocity VMX";
                this.lbCES_1_Title.Visibility = Visibility.Visible;
                this.tbVMX_1.Text = string.Format("{0:0.000#}", stage.MaxVelocity);
                this.tbVMX_1.Visibility = Visibility.Visible;
                this.lblParVMX_1.Visibility = Visibility.Visible;

                // AMX
                this.lbCES_4_Top.Visibility = Visibility.Visible;
                this.recCES_4.Visibility = Visibility.Visible;
                this.lbCES_4_Title.Content = "Max Accel AMX";
                this.lbCES_4_Title.Visibility = Visibility.Visible;
                this.tbAMX_1.Text = string.Format("{0:0.####}", stage.MaxAcceleration);
                this.tbAMX_1.Visibility = Visibility.Visible;
                this.lblParAMX_1.Visibility = Visibility.Visible;

                // REZ
                this.lbCES_2_Top.Visibility = Visibility.Visible;
                this.recCES_2.Visibility = Visibility.Visible;
                this.lbCES_2_Title.Content = "Step Resolution REZ";
                this.lbCES_2_Title.Visibility = Visibility.Visible;
                this.tbREZ_1.Text = stage.Resolution.ToString();
                this.tbREZ_1.Visibility = Visibility.Visible;
                this.lblParREZ_1.Visibility = Visibility.Visible;

                // HSC
                this.lbCES_5_Top.Visibility = Visibility.Visible;
                this.recCES_5.Visibility = Visibility.Visible;
                this.lbCES_5_Title.Content = "Hard Stop HSC";
                this.lbCES_5_Title.Visibility = Visibility.Visible;
                this.tbHSC_1.Visibility = Visibility.Visible;
                this.lblParHSC_1.Visibility = Visibility.Visible;

                // Takes the two characters at index 4 and 5 to choose between the "10" and "11"
                // additions.
                string cs2 = stage.FirmwareVersion.Substring(4, 2);
                if (cs2 == "10")
                {
                    // The EDC card is added only for "10" firmware newer than 1.4.55, compared
                    // part by part from the major number down. For example, 1.4.56 and 2.0.0 pass
                    // while 1.3.60 does not.
                    if (firm1 > 1 || (firm1 == 1 && (firm2 > 4 || (firm2 == 4 && firm3 > 55))))
                    {
                        // EDC
                        this.lbCES_8_Top.Visibility = Visibility.Visible;
                        this.recCES_8.Visibility = Visibility.Visible;
                        this.lbCES_8_Title.Content = "Encoder Detect EDC";
                        this.lbCES_8_Title.Visibility = Visibility.Visible;
                        this.rbEDCe.Visibility = Visibility.Visible;
                        this.rbEDCd.Visibility = Visibility.Visible;
                    }
                }
                // For "11" the four cards above are shown again, which changes only the VMX title
                // text and fills in the HSC value. The branch also adds TEC, WFO, CVL and EFF.
                if (cs2 == "11")
                {
                    // VMX
                    this.lbCES_1_Top.Visibility = Visibility.Visible;
                    this.recCES_1.Visibility = Visibility.Visible;
                    this.lbCES_1_Title.Content = "Max Veloicty VMX";
                    this.lbCES_1_Title.Visibility = Visibility.Visible;
                    this.tbVMX_1.Text = string.Format("{0:0.000#}", stage.MaxVelocity);
                    this.tbVMX_1.Visibility = Visibility.Visible;
                    this.lblParVMX_1.Visibility = Visibility.Visible;

                    // AMX
                    this.lbCES_4_Top.Visibility = Visibility.Visible;
                    this.recCES_4.Visibility = Visibility.Visible;
                    this.lbCES_4_Title.Content = "Max Accel AMX";
                    this.lbCES_4_Title.Visibility = Visibility.Visible;
                    this.tbAMX_1.Text = string.Format("{0:0.####}", stage.MaxAcceleration);
                    this.tbAMX_1.Visibility = Visibility.Visible;
                    this.lblParAMX_1.Visibility = Visibility.Visible;

                    // REZ
                    this.lbCES_2_Top.Visibility = Visibility.Visible;
                    this.recCES_2.Visibility = Visibility.Visible;
                    this.lbCES_2_Title.Content = "Step Resolution REZ";
                    this.lbCES_2_Title.Visibility = Visibility.Visible;
                    this.tbREZ_1.Text = stage.Resolution.ToString();
                    this.tbREZ_1.Visibility = Visibility.Visible;
                    this.lblParREZ_1.Visibility = Visibility.Visible;

                    // HSC
                    this.lbCES_5_Top.Visibility = Visibility.Visible;
                    this.recCES_5.Visibility = Visibility.Visible;
                    this.lbCES_5_Title.Content = "Hard Stop HSC";
                    this.lbCES_5_Title.Visibility = Visibility.Visible;
                    this.tbHSC_1.Text = stage.HardStopConstant.ToString();
                    this.tbHSC_1.Visibility = Visibility.Visible;
                    this.lblParHSC_1.Visibility = Visibility.Visible;

                    // TEC
                    this.lbCES_3_Top.Width = 195;
                    this.lbCES_3_Top.Visibility = Visibility.Visible;
                    this.recCES_3.Width = 195;
                    this.recCES_3.Visibility = Visibility.Visible;
                    this.lbCES_3_Title.Width = 195;
                    this.lbCES_3_Title.Content = "FETs Settings TEC";
                    this.lbCES_3_Title.Visibility = Visibility.Visible;
                    this.tbTEC_1.Visibility = Visibility.Visible;
                    this.tbTEC_2.Visibility = Visibility.Visible;
                    this.tbTEC_3.Visibility = Visibility.Visible;
                    this.lblParTEC_1.Visibility = Visibility.Visible;
                    this.lblParTEC_2.Visibility = Visibility.Visible;
                    this.lblParTEC_3.Visibility = Visibility.Visible;

                    // WFO
                    this.lbCES_6_Top.Width = 195;
                    this.lbCES_6_Top.Visibility = Visibility.Visible;
                    this.recCES_6.Width = 195;
                    this.recCES_6.Visibility = Visibility.Visible;
                    this.lbCES_6_Title.Width = 195;
                    this.lbCES_6_Title.Content = "Waveform Offset WFO";
                    this.lbCES_6_Title.Visibility = Visibility.Visible;
                    this.tbWFO_1.Visibility = Visibility.Visible;
                    this.tbWFO_2.Visibility = Visibility.Visible;
                    this.tbWFO_3.Visibility = Visibility.Visible;
                    this.lblParWFO_1.Visibility = Visibility.Visible;
                    this.lblParWFO_2.Visibility = Visibility.Visible;
                    this.lblParWFO_3.Visibility = Visibility.Visible;
                    this.lblParWFO_pecent1.Visibility = Visibility.Visible;
                    this.lblParWFO_pecent2.Visibility = Visibility.Visible;
                    this.lblParWFO_pecent3.Visibility = Visibility.Visible;

                    // CVL
                    this.lbCES_9_Top.Visibility = Visibility.Visible;
                    this.recCES_9.Visibility = Visibility.Visible;
                    this.lbCES_9_Title.Content = "Correction Vel CVL";
                    this.lbCES_9_Title.Visibility = Visibility.Visible;
                    this.tbCVL_1.Visibility = Visibility.Visible;
                    this.lblParCVL_1.Visibility = Visibility.Visible;

                    // EFF
                    this.lbCES_12_Top.Width = 195;
                    this.lbCES_12_Top.Visibility = Visibility.Visible;
                    this.recCES_12.Width = 195;
                    this.recCES_12.Visibility = Visibility.Visible;
                    this.lbCES_12_Title.Width = 195;
                    this.lbCES_12_Title.Content = "Encoder Filter EFF";
                    this.lbCES_12_Title.Visibility = Visibility.Visible;
                    this.tbEFF_1.Visibility = Visibility.Visible;
                    this.tbEFF_2.Visibility = Visibility.Visible;
                    this.lblParEFF_1.Visibility = Visibility.Visible;
                    this.lblParEFF_2.Visibility = Visibility.Visible;
                }
            }
            else if (cs1 == "2")
            {
                // VMX
                this.lbCES_1_Top.Visibility = Visibility.Visible;
                this.recCES_1.Visibility = Visibility.Visible;
                this.lbCES_1_Title.Content = "Max Veloicty VMX";
                this.lbCES_1_Title.Visibility = Visibility.Visible;
                this.tbVMX_1.Text = string.Format("{0:0.000#}", stage.MaxVelocity);
                this.tbVMX_1.Visibility = Visibility.Visible;
                this.lblParVMX_1.Visibility = Visibility.Visible;

                // AMX
                this.lbCES_4_Top.Visibility = Visibility.Visible;
                this.recCES_4.Visibility = Visibility.Visible;
                this.lbCES_4_Title.Content = "Max Accel AMX";
                this.lbCES_4_Title.Visibility = Visibility.Visible;
                this.tbAMX_1.Text = string.Format("{0:0.####}", stage.MaxAcceleration);
                this.tbAMX_1.Visibility = Visibility.Visible;
                this.lblParAMX_1.Visibility = Visibility.Visible;

                // MCM
                this.lbCES_2_Top.Visibility = Visibility.Visible;
                this.recCES_2.Visibility = Visibility.Visible;
                this.lbCES_2_Title.Content = "Max Current MCM";
                this.lbCES_2_Title.Visibility = Visibility.Visible;
                this.tbMCM_1.Visibility = Visibility.Visible;
                this.lblParMCM_1.Visibility = Visibility.Visible;

                // MCS
                this.lbCES_5_Top.Visibility = Visibility.Visible;
                this.recCES_5.Visibility = Visibility.Visible;
                this.lbCES_5_Title.Content = "Motor Current MCS";
                this.lbCES_5_Title.Visibility = Visibility.Visible;
                this.tbMCS_1.Visibility = Visibility.Visible;
                this.lblParMCS_1.Visibility = Visibility.Visible;

                // MCR
                this.lbCES_8_Top.Visibility = Visibility.Visible;
                this.recCES_8.Visibility = Visibility.Visible;
                this.lbCES_8_Title.Content = "Idle Current MCR";
                this.lbCES_8_Title.Visibility = Visibility.Visible;
                this.tbMCR_1.Visibility = Visibility.Visible;
                this.lblParMCR_1.Visibility = Visibility.Visible;

                // UST
                this.lbCES_3_Top.Visibility = Visibility.Visible;
                this.recCES_3.Visibility = Visibility.Visible;
                this.lbCES_3_Title.Content = "Micro-Steps UST";
                this.lbCES_3_Title.Visibility = Visibility.Visible;
                this.tbUST_1.Visibility = Visibility.Visible;
                this.lblParUST_1.Visibility = Visibility.Visible;

                // FSR
                this.lbCES_6_Top.Visibility = Visibility.Visible;
                this.recCES_6.Visibility = Visibility.Visible;
                this.lbCES_6_Title.Content = "Full Steps/Rev FSR";
                this.lbCES_6_Title.Visibility = Visibility.Visible;
                this.tbFSR_1.Visibility = Visibility.Visible;
                this.lblParFSR_1.Visibility = Visibility.Visible;

                // LSP
                this.lbCES_9_Top.Visibility = Visibility.Visible;
                this.recCES_9.Visibility = Visibility.Visible;
                this.lbCES_9_Title.Content = "Leadscrew Pitch LSP";
                this.lbCES_9_Title.Visibility = Visibility.Visible;
                this.tbLSP_1.Visibility = Visibility.Visible;
                this.lblParLSP_1.Visibility = Visibility.Visible;
            }
            else if (stage.FirmwareVersion.Substring(0, 1) == "N")
            {
                // REZ
                this.lbCES_2_Top.Visibility = Visibility.Visible;
                this.recCES_2.Visibility = Visibility.Visible;
                this.lbCES_2_Title.Content = "Step Resolution REZ";
                this.lbCES_2_Title.Visibility = Visibility.Visible;
                this.tbREZ_1.Visibility = Visibility.Visible;
                this.lblParREZ_1.Visibility = Visibility.Visible;

                // FSR
                this.lbCES_25_Top.Visibility = Visibility.Visible;
                this.recCES_25.Visibility = Visibility.Visible;
                this.lbCES_25_Title.Content = "Full Steps/Rev FSR";
                this.lbCES_25_Title.Visibility = Visibility.Visible;
                this.tbFSR_25.Visibility = Visibility.Visible;
                this.lblParFSR_25.Visibility = Visibility.Visible;

                // EMF
                this.lbCES_13_Top.Visibility = Visibility.Visible;
                this.recCES_13.Visibility = Visibility.Visible;
                this.lbCES_13_Title.Content = "Back EMF Const EMF";
                this.lbCES_13_Title.Visibility = Visibility.Visible;
                this.TransmitActiveStageRequest("EMF", true);
                this.tbEMF_1.Visibility = Visibility.Visible;
                this.lblParEMF_1.Visibility = Visibility.Visible;

                // LRB
                this.lbCES_14_Top.Visibility = Visibility.Visible;
                this.recCES_14.Visibility = Visibility.Visible;
                this.lbCES_14_Title.Content = "Limit rebound LRB";
                this.lbCES_14_Title.Visibility = Visibility.Visible;
                this.TransmitActiveStageRequest("LRB", true);
                this.tbLRB_1.Visibility = Visibility.Visible;
                this.lblParLRB_1.Visibility = Visibility.Visible;

                // MFE
                this.lbCES_15_Top.Visibility = Visibility.Visible;
                this.recCES_15.Visibility = Visibility.Visible;
                this.lbCES_15_Title.Content = "Max Following Error MFE";
                this.lbCES_15_Title.Visibility = Visibility.Visible;
                this.TransmitActiveStageRequest("MFE", true);
                this.tbMFE_1.Visibility = Visibility.Visible;
                this.tbMFE_2.Visibility = Visibility.Visible;
                this.lblParMFE_1.Visibility = Visibility.Visible;
                this.lblParMFE_2.Visibility = Visibility.Visible;
                this.rbMFEs.Visibility = Visibility.Visible;
                this.rbMFEd.Visibility = Visibility.Visible;

                // MTC
                this.lbCES_1_Top.Visibility = Visibility.Visible;
                this.recCES_1.Visibility = Visibility.Visible;
                this.lbCES_1_Title.Content = "Motor Control Method MTC";
                this.lbCES_1_Title.Visibility = Visibility.Visible;
                this.TransmitActiveStageRequest("MTC", true);
                this.cbMTC.Visibility = Visibility.Visible;

                // PWM
                this.lbCES_19_Top.Visibility = Visibility.Visible;
                this.recCES_19.Visibility = Visibility.Visible;
                this.lbCES_19_Title.Content = "PWM Frequency";
                this.lbCES_19_Title.Visibility = Visibility.Visible;
                this.TransmitActiveStageRequest("PWM", true);
                this.cbPWM.Visibility = Visibility.Visible;
                this.lblParPWM_1.Visibility = Visibility.Visible;
            }

            // A value of exactly 0 checks the "d" button, and any other value, negative or
            // positive, checks the "r" button. Both buttons are set each time, so they never end
            // up checked together. Motor polarity below follows the same rule.
            if (stage.EncoderPolarity == 0)
            {
                this.rbEPLd.IsChecked = true;
                this.rbEPLr.IsChecked = false;
            }
            else
            {
                this.rbEPLd.IsChecked = false;
                this.rbEPLr.IsChecked = true;
            }

            if (stage.MotorPolarity == 0)
            {
                this.rbMPLd.IsChecked = true;
                this.rbMPLr.IsChecked = false;
            }
            else
            {
                this.rbMPLd.IsChecked = false;
                this.rbMPLr.IsChecked = true;
            }

            this.tbVEL.Text = string.Format("{0:0.000#}", stage.TravelVelocity);
            this.tbACC.Text = string.Format("{0:0.000#}", stage.Acceleration);
            this.tbDEC.Text = string.Format("{0:0.000#}", stage.Deceleration);
            // Marks the fill as complete. cbCmdAxis_DropDownClosed sets this back to 0 whenever a
            // new axis is selected.
            this.stagePropertiesLoaded = 1;
        }

        /// <summary>
        /// Shows the eight bits of a status byte on imgInd07 down to imgInd00, from high bit to low
        /// bit. It subtracts each power of two from 128 down to 1 when the remaining value is at
        /// least that large. Bit 7 lights red, bits 6 to 0 light green, and clear bits show dark
        /// grey.
        /// </summary>
        private void updateByteStatus(int statusbyte)
        {
            int statRegister = statusbyte;
            Uri sri;
            // Example: 165 is at least 128, so imgInd07 turns red and 37 remains. 37 is below 64,
            // so imgInd06 is grey. 37 is at least 32, so imgInd05 is green and 5 remains. imgInd04
            // and imgInd03 are grey, imgInd02 is green with 1 left, imgInd01 is grey and imgInd00
            // is green. Only 0 to 255 map one bit per indicator. A negative value shows all grey,
            // and a value of 256 or more still leaves at least 128 after this step, so every lower
            // indicator turns green.
            if (statRegister >= 128)
            {
                statRegister -= 128;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_red.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd07.Source = new BitmapImage(sri);

            if (statRegister >= 64)
            {
                statRegister -= 64;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd06.Source = new BitmapImage(sri);

            if (statRegister >= 32)
            {
                statRegister -= 32;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd05.Source = new BitmapImage(sri);

            if (statRegister >= 16)
            {
                statRegister -= 16;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd04.Source = new BitmapImage(sri);

            if (statRegister >= 8)
            {
                statRegister -= 8;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd03.Source = new BitmapImage(sri);

            if (statRegister >= 4)
            {
                statRegister -= 4;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd02.Source = new BitmapImage(sri);

            if (statRegister >= 2)
            {
                statRegister -= 2;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd01.Source = new BitmapImage(sri);

            if (statRegister >= 1)
            {
                statRegister -= 1;
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_green.png");
            }
            else
            {
                sri = new Uri("pack://application:,,,/Images/bullet_ball_glass_dgrey.png");
            }
            imgInd00.Source = new BitmapImage(sri);
        }

        /// <summary>
        /// Passes the active stage's SystemStatusByte to updateByteStatus.
        /// </summary>
        private void hndlUpdateByteStatus()
        {
            updateByteStatus(myController.ActiveStage.SystemStatusByte);
        }

        /// <summary>
        /// Runs when the axis drop-down closes. When the stage list and the drop-down agree, it
        /// switches the whole window to the chosen axis.
        /// </summary>
        private void cbCmdAxis_DropDownClosed(object sender, EventArgs e)
        {
            if (myController.Stages.Count > 0)
            {
                // The switch is skipped when there are no stages or when the drop-down item count
                // differs from the stage count. Even then, updateCmd and setActiveStage at the end
                // of the method still run.
                if (cbCmdAxis.Items.Count == myController.Stages.Count)
                {
                    axis_change_flag = true;

                    // Offset is set before ActiveStage is read on the following lines.
                    // stagePropertiesLoaded is cleared so that the new axis's properties count as
                    // not yet loaded until hndlUpdateStageProperties sets the flag to 1 again.
                    myController.Offset = cbCmdAxis.SelectedIndex;
                    stagePropertiesLoaded = 0;
                    myController.ActiveStage.updateAttributes(Properties.Settings.Default.DisplayIsLinear);

                    lvDevProperties.DataContext = myController.ActiveStage.DeviceAttributes;
                    lblActiveStageProperties.Content = "Axis " + myController.ActiveStage.Axis.ToString() + " : Startup Parameters";
                    SettingsAxisNumber.Content = myController.ActiveStage.Axis.ToString();

                    // Resets cvState to 0 and enables tmrChangeValidation for the newly selected
                    // axis.
                    cvState = 0;
                    tmrChangeValidation.IsEnabled = true;

                    // Empties the program editor when the axis changes.
                    PGM_TextBox.Document.Blocks.Clear();


                    // Only the handler of the tab named in tab_name runs, so the open tab is
                    // rebuilt for the new axis. An unmatched name runs none of them.
                    if (tab_name == "Motion")
                    {
                        tabMotion_Clicked();
                    }

                    if (tab_name == "System")
                    {
                        tabSystem_Clicked();
                    }

                    if (tab_name == "Configuration")
                    {
                        tabConfiguration_Clicked();
                    }

                    if (tab_name == "Program Creator")
                    {
                        tabProgramCreator_Clicked();
                    }

                    // Reapplies the units stored for this axis. Those click handlers also write
                    // the global DisplayIsLinear setting, so the last axis selected decides the
                    // global flag. An entry that is neither "Linear" nor "Angular" leaves the
                    // units unchanged.
                    if (cbCmdAxis.SelectedIndex > -1)
                    {
                        if (Axis_display_units[cbCmdAxis.SelectedIndex] == "Linear")
                        {
                            rbDSLinear_Click(sender, e);
                        }
                        else if (Axis_display_units[cbCmdAxis.SelectedIndex] == "Angular")
                        {
                            rbDSAngular_Click(sender, e);
                        }
                    }
                }
            }

            if (actCmd != null)
            {
                updateCmd(actCmd);
            }

            // Passes the drop-down position plus one, so index 0 becomes 1. With nothing selected,
            // SelectedIndex is -1 and 0 is passed.
            myController.setActiveStage(cbCmdAxis.SelectedIndex + 1);
        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void updateDiscoveryStatusBar()
        {
            // The progress bar range is MaxAxisScan + 2. For example, a scan of 8 axes gives a
            // maximum of 10.
            if (myController != null)
            {
                pbDiscovery.Maximum = myController.MaxAxisScan + 2;
                    // The bar takes its starting value from DiscoveryStatus only while it is still
                    // at 0. After that it only moves by the increments and the final fill below.
                    if (pbDiscovery.Value == 0)
                    {
                        pbDiscovery.Value = myController.DiscoveryStatus;
                    }   

                switch (myController.DiscoveryState)
                {
                    // In discovery states 0 and 1 the bar creeps up by one per call while
                    // DiscoveryStatus is 0, and stops at the maximum.
                    case 0:
                    case 1:
                        lblProgress.Content = "Discover System";
                        if (myController.DiscoveryStatus == 0)
                        {
                            if (pbDiscovery.Value < pbDiscovery.Maximum)
                            {
                                pbDiscovery.Value++;
                            }
                        }
                        break;
                    default:
                        // In any later state, the bar is finalized only when DiscoveryStatus
                        // differs from MaxAxisScan. If they are equal, neither the label nor the
                        // bar changes. Without stages, the label reports no axis and the bar is
                        // left where it was.
                        if (myController.DiscoveryStatus != myController.MaxAxisScan)
                        {
                            if (myController.Stages.Count > 0)
                            {
                                lblProgress.Content = "Discover Complete!";
                                pbDiscovery.Value = pbDiscovery.Maximum;
                            }
                            else
                            {
                                lblProgress.Content = "No Axis Found!";
                            }
                        }
                        break;
                }
            }
        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void tbTermRaw_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Caps the raw terminal at 10000 characters by dropping the first 5000. It then also
            // drops everything up to and including the next newline, so the kept text starts on a
            // whole line. If no newline is found, IndexOf returns -1 and Substring(0) keeps all of
            // it.
            if (tbTermRaw.Text.Length > 10000)
            {
                // Setting Text here raises TextChanged again. That second call sees at most 5000
                // characters and does not trim further.
                tbTermRaw.Text = tbTermRaw.Text.Substring(5000);
                int i = tbTermRaw.Text.IndexOf('\n');
                tbTermRaw.Text = tbTermRaw.Text.Substring(i + 1);
            }
            // Moves the caret to the end and scrolls there, so the newest output stays in view
            // after each change.
            tbTermRaw.SelectionStart = tbTermRaw.Text.Length;
            tbTermRaw.ScrollToEnd();

        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void tbTerm_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Uses the same 10000/5000 trimming and line alignment as the raw terminal, applied to
            // tbTerm.
            if (tbTerm.Text.Length > 10000)
            {
                tbTerm.Text = tbTerm.Text.Substring(5000);
                int i = tbTerm.Text.IndexOf('\n');
                tbTerm.Text = tbTerm.Text.Substring(i + 1);
            }
            tbTerm.SelectionStart = tbTerm.Text.Length;
            tbTerm.ScrollToEnd();

        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void tbMovPos_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
                double value = Convert.ToDouble(tb.Text);
                tb.Text = string.Format("{0:0.000000}", value);
            }
            catch
            {
                System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
                tb.Text = "0.000000";
            }
        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void UpdateDisplaySteps()
        {
            // Relabels every unit label for the global display mode. Linear uses mm, mm/s, mm/s²,
            // um/cnt and steps/um, and angular uses the degree forms. The two radio buttons are
            // set to match, so each is always the opposite of the other.
            if (Properties.Settings.Default.DisplayIsLinear == true)
            {
                this.rbDSAngular.IsChecked = false;
                this.rbDSLinear.IsChecked = true;
                this.lblPosCalc.Content = "mm";
                this.lblPosEnc.Content = "mm";
                this.lblMotionTP1.Content = "mm";
                this.lblMotionTP2.Content = "mm";
                this.lblMotionInc.Content = "mm";
                this.lblMPVel.Content = "mm/s";
                this.lblMPAccel.Content = "mm/s²";
                this.lblMPDecel.Content = "mm/s²";
                this.lblParMVel.Content = "mm/s";
                this.lblParMAcl.Content = "mm/s²";
                this.lblParJAccel.Content = "mm/s²";
                this.lblParPTravLim.Content = "mm";
                this.lblParNTravLim.Content = "mm";
                this.lblParEncRes.Content = "um/cnt";
                this.lblParVMX_1.Content = "mm/s";
                this.lblParAMX_1.Content = "mm/s²";
                this.lblParREZ_1.Content = "steps/um";
            }
            else
            {
                this.rbDSLinear.IsChecked = false;
                this.rbDSAngular.IsChecked = true;
                this.lblPosCalc.Content = "Deg";
                this.lblPosEnc.Content = "Deg";
                this.lblMotionTP1.Content = "Deg";
                this.lblMotionTP2.Content = "Deg";
                this.lblMotionInc.Content = "Deg";
                this.lblMPVel.Content = "°/s";
                this.lblMPAccel.Content = "°/s²";
                this.lblMPDecel.Content = "°/s²";
                this.lblParMVel.Content = "°/s";
                this.lblParMAcl.Content = "°/s²";
                this.lblParJAccel.Content = "°/s²";
                this.lblParPTravLim.Content = "Deg";
                this.lblParNTravLim.Content = "Deg";
                this.lblParEncRes.Content = "m°/cnt";
                this.lblParVMX_1.Content = "°/s";
                this.lblParAMX_1.Content = "°/s²";
                this.lblParREZ_1.Content = "steps/m°";
            }
            // When stages exist, the attribute list is rebuilt for the selected axis so its values
            // follow the new units. Offset is set first so that ActiveStage is read for that
            // selection. Any exception is swallowed, and lvDevProperties then keeps its previous
            // DataContext.
            if (myController.Stages.Count > 0)
            {
                try
                {
                    myController.Offset = cbCmdAxis.SelectedIndex;
                    myController.ActiveStage.updateAttributes(Properties.Settings.Default.DisplayIsLinear);
                    lvDevProperties.DataContext = myController.ActiveStage.DeviceAttributes;
                }
                catch
                {

                }
            }
        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
        private void rbDSLinear_Click(object sender, EventArgs e)
        {

            // Switches to linear units both globally and for the selected axis. savestate records
            // 0 for linear at the same index as Axis_display_units.
            try
            {
                Properties.Settings.Default.DisplayIsLinear = true;
                Axis_display_units[cbCmdAxis.SelectedIndex] = "Linear";
                Properties.Settings.Default.savestate[cbCmdAxis.SelectedIndex] = 0;
                // UpdateDisplaySteps runs last so that it reads the flag that was just set.
                UpdateDisplaySteps();
            }
            catch (IndexOutOfRangeException)
            {
                // With no axis selected the display still switches to linear; savestate is not
                // written on this path.
                Properties.Settings.Default.DisplayIsLinear = true;
                Axis_display_units[cbCmdAxis.SelectedIndex] = "Linear";
                UpdateDisplaySteps();
            }
        }
///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
    }
///////////////////////////////////////////////////////////////////////////////
}
