/*
 * Refreshes the main window after the active stage changes, and returns the configuration page to
 * a blank state. hndlUpdateStage runs only when the controller has at least one stage. It
 * refreshes the active stage's attributes and binds them to the properties list. It then fills the
 * axis selector through populateAxis, rebuilds the per-axis arrays and unit names, restarts change
 * validation, and runs the setup handler of whichever tab is already selected.
 * restartAllConfigBoxes hides every header, rectangle, title, parameter box and label of the
 * configuration layout, and sets three columns back to 110 wide, without touching the contents of
 * any box.
 */
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.Win32;

using SELNOVIA;
using SELNOVIA.Controller;
using SELNOVIA.Controller.MMC100;

using System;
using System.Reflection.Emit;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using Brushes = System.Windows.Media.Brushes;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using FontFamily = System.Windows.Media.FontFamily;
using MessageBoxButton = System.Windows.MessageBoxButton;
using Cursors = System.Windows.Input.Cursors;
using Application = System.Windows.Application;
using Rectangle = System.Drawing.Rectangle;

using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// </summary>
    public partial class mainMicos : System.Windows.Window
    {
        // Update page
        private void hndlUpdateStage()
        {
            // With no stages the whole method does nothing, so labels, bindings, arrays and the
            // validation timer all keep their previous state.
            if (myController.Stages.Count > 0) //for case where there are less stages this re-adjusts the Axes.
            {
                // Cleared on every pass, before the attribute refresh and rebinding below.
                stagePropertiesLoaded = 0;

                // Use the try catch method because the text box is not ran when the null event is ran
                try
                {
                    // The saved DisplayIsLinear flag decides how the attributes are refreshed. Any
                    // exception is swallowed, and the binding below still uses whatever
                    // DeviceAttributes holds at that point.
                    myController.ActiveStage.updateAttributes(Properties.Settings.Default.DisplayIsLinear);
                }
                catch { }

                // Rebinding to the active stage's collection makes the list show that stage even
                // when the refresh above failed.
                lvDevProperties.DataContext = myController.ActiveStage.DeviceAttributes;

                // Both labels come from the same Axis value. For axis 2 they read "Axis 2 :
                // Startup Parameters" and "2".
                lblActiveStageProperties.Content = "Axis " + myController.ActiveStage.Axis.ToString() + " : Startup Parameters";

                SettingsAxisNumber.Content = myController.ActiveStage.Axis.ToString();

                // The settings are reloaded and the per-axis arrays rebuilt only when populateAxis
                // reports success.
                if (myController.populateAxis(AxisVals, 100))
                {
                    // LoadSetting runs before the arrays below are reallocated, so anything it
                    // reads from them still has the previous sizes and values.
                    LoadSetting();

                    // This assumes populateAxis left at least one item in cbCmdAxis; an empty
                    // list throws here.
                    cbCmdAxis.Text = cbCmdAxis.Items[0].ToString();

                    //setup the system arrays using the number of axes in the stack
                    Console.WriteLine("There are " + cbCmdAxis.Items.Count.ToString() + " axes in this stack.");

                    // All three arrays are sized from the combo box item count, not from
                    // myController.Stages, so they follow what populateAxis put in the list. Each
                    // successful pass replaces them with new arrays, which drops earlier values.
                    ThisIsNewAxis = new int[cbCmdAxis.Items.Count];
                    axisVersionPending = new int[cbCmdAxis.Items.Count + 1]; // One extra slot so the index can follow the axis numbering
                    axisVersionNames = new string[cbCmdAxis.Items.Count];

                    for (int x = 0; x < cbCmdAxis.Items.Count; x++)
                    {

                        //Initialize arrays
                        ThisIsNewAxis[x] = 1;
                        // With 3 axes the loop writes axisVersionPending slots 0 and 1, then 1 and
                        // 2, then 2 and 3. All 4 slots end up at 1, and only the x + 1 write
                        // reaches the extra last slot.
                        axisVersionPending[x] = 1;
                        axisVersionPending[x + 1] = 1;
                        axisVersionNames[x] = null;


                        //Assign names to Axis Display Units
                        if (Axis_display_units.ContainsKey(x)) { }
                        else
                        {
                            // An axis already in the dictionary keeps its unit, so later updates
                            // never replace it from savestate. savestate needs at least one entry
                            // per axis. A value of 0 maps to Linear and 1 to Angular; any other
                            // value adds no entry for that axis.
                            if (Properties.Settings.Default.savestate[x] == 0)
                            {
                                // Keys are the zero-based loop index, so key 0 belongs to the
                                // first item in cbCmdAxis.
                                Axis_display_units.Add(x, "Linear");
                            }
                            else if (Properties.Settings.Default.savestate[x] == 1)
                            {
                                Axis_display_units.Add(x, "Angular");
                            }
                        }
                    }
                }

                // The reset and the timer start run even when populateAxis returns false. In that
                // case validation works with the arrays and units from the last successful
                // populate.
                cvState = 0;

                //set tick interval
                tmrChangeValidation.IsEnabled = true;

                //Start the first click because the page will already be loaded
                // This throws if no tab is selected or if the selected item is not a TabItem.
                // Headers are matched by exact text, so renaming a tab header skips its setup
                // without any error. The headers are distinct, so at most one branch runs.
                string FirstTabName = ((TabItem)tcMain.SelectedItem).Header.ToString();
                // The header is logged before matching, so the log shows the tab name even when no
                // handler runs.
                Console.Write("Initial Tab Start. ");
                Console.WriteLine("This Tab is " + FirstTabName);
                // If the header matches none of these five names, no tab setup runs and only the
                // log lines appear.
                if (FirstTabName == "Commands")
                {
                    tabCommand_Clicked();
                }
                if (FirstTabName == "Motion")
                {
                    tabMotion_Clicked();
                }
                if (FirstTabName == "Program Creator")
                {
                    tabProgramCreator_Clicked();
                }
                if (FirstTabName == "System")
                {
                    tabSystem_Clicked();
                }
                if (FirstTabName == "Configuration")
                {
                    tabConfiguration_Clicked();
                }
            }
        }

        /// <summary>
        /// Puts the configuration layout into an all-hidden state. Visibility.Hidden, unlike
        /// Collapsed, keeps each element's layout space, so the rest of the grid does not shift.
        /// </summary>
        private void restartAllConfigBoxes()
        {
            //Hide top labels
            lbCES_1_Top.Visibility = Visibility.Hidden;
            lbCES_2_Top.Visibility = Visibility.Hidden;

            lbCES_3_Top.Visibility = Visibility.Hidden;
            // Groups 3, 6 and 12 are the only ones whose width is set here, and the same applies
            // to their rectangle and title. Each goes back to 110, while every other group keeps
            // its current width.
            lbCES_3_Top.Width = 110;

            lbCES_4_Top.Visibility = Visibility.Hidden;
            lbCES_5_Top.Visibility = Visibility.Hidden;

            lbCES_6_Top.Visibility = Visibility.Hidden;
            lbCES_6_Top.Width = 110;

            lbCES_7_Top.Visibility = Visibility.Hidden;
            lbCES_8_Top.Visibility = Visibility.Hidden;
            lbCES_9_Top.Visibility = Visibility.Hidden;
            lbCES_10_Top.Visibility = Visibility.Hidden;
            lbCES_11_Top.Visibility = Visibility.Hidden;

            lbCES_12_Top.Visibility = Visibility.Hidden;
            lbCES_12_Top.Width = 110;

            lbCES_29_Top.Visibility = Visibility.Hidden;
            lbCES_30_Top.Visibility = Visibility.Hidden;
            // The WFO group is hidden together with groups 29 and 30 in each of the three element
            // sets: tops, rectangles and titles.
            lbCES_WFO_Top.Visibility = Visibility.Hidden;

            //Hide Rectangles
            recCES_1.Visibility = Visibility.Hidden;
            recCES_2.Visibility = Visibility.Hidden;

            recCES_3.Visibility = Visibility.Hidden;
            // The rectangle widths for groups 3, 6 and 12 are reset to the same 110 as their top
            // labels, so each pair lines up when shown again.
            recCES_3.Width = 110;

            recCES_4.Visibility = Visibility.Hidden;
            recCES_5.Visibility = Visibility.Hidden;

            recCES_6.Visibility = Visibility.Hidden;
            recCES_6.Width = 110;

            recCES_7.Visibility = Visibility.Hidden;
            recCES_8.Visibility = Visibility.Hidden;
            recCES_9.Visibility = Visibility.Hidden;
            recCES_10.Visibility = Visibility.Hidden;
            recCES_11.Visibility = Visibility.Hidden;

            recCES_12.Visibility = Visibility.Hidden;
            recCES_12.Width = 110;

            recCES_29.Visibility = Visibility.Hidden;
            recCES_30.Visibility = Visibility.Hidden;
            recCES_WFO.Visibility = Visibility.Hidden;

            //Hide Tiles
            lbCES_1_Title.Visibility = Visibility.Hidden;
            lbCES_2_Title.Visibility = Visibility.Hidden;

            lbCES_3_Title.Visibility = Visibility.Hidden;
            // The titles of groups 3, 6 and 12 also get the 110 width, which completes the set of
            // three resets per group.
            lbCES_3_Title.Width = 110;

            lbCES_4_Title.Visibility = Visibility.Hidden;
            lbCES_5_Title.Visibility = Visibility.Hidden;

            lbCES_6_Title.Visibility = Visibility.Hidden;
            lbCES_6_Title.Width = 110;

            lbCES_7_Title.Visibility = Visibility.Hidden;
            lbCES_8_Title.Visibility = Visibility.Hidden;
            lbCES_9_Title.Visibility = Visibility.Hidden;
            lbCES_10_Title.Visibility = Visibility.Hidden;
            lbCES_11_Title.Visibility = Visibility.Hidden;

            lbCES_12_Title.Visibility = Visibility.Hidden;
            lbCES_12_Title.Width = 110;

            lbCES_29_Title.Visibility = Visibility.Hidden;
            lbCES_30_Title.Visibility = Visibility.Hidden;
            lbCES_WFO_Title.Visibility = Visibility.Hidden;

            //Hide _1
            tbVMX_1.Visibility = Visibility.Hidden;
            // Each parameter text box is hidden along with its matching label. The text in the box
            // is not cleared, so a value typed earlier is still there when it reappears.
            lblParVMX_1.Visibility = Visibility.Hidden;

            tbREZ_1.Visibility = Visibility.Hidden;
            lblParREZ_1.Visibility = Visibility.Hidden;

            tbMCM_1.Visibility = Visibility.Hidden;
            lblParMCM_1.Visibility = Visibility.Hidden;

            tbTEC_1.Visibility = Visibility.Hidden;
            lblParTEC_1.Visibility = Visibility.Hidden;

            tbTEC_2.Visibility = Visibility.Hidden;
            lblParTEC_2.Visibility = Visibility.Hidden;

            tbTEC_3.Visibility = Visibility.Hidden;
            lblParTEC_3.Visibility = Visibility.Hidden;

            tbUST_1.Visibility = Visibility.Hidden;
            lblParUST_1.Visibility = Visibility.Hidden;

            tbAMX_1.Visibility = Visibility.Hidden;
            lblParAMX_1.Visibility = Visibility.Hidden;

            tbHSC_1.Visibility = Visibility.Hidden;
            lblParHSC_1.Visibility = Visibility.Hidden;

            tbMCS_1.Visibility = Visibility.Hidden;
            lblParMCS_1.Visibility = Visibility.Hidden;

            tbWFO_1.Visibility = Visibility.Hidden;
            lblParWFO_1.Visibility = Visibility.Hidden;

            tbWFO_2.Visibility = Visibility.Hidden;
            lblParWFO_2.Visibility = Visibility.Hidden;

            tbWFO_3.Visibility = Visibility.Hidden;
            lblParWFO_3.Visibility = Visibility.Hidden;

            // The three WFO percent labels have no text box of their own, so each one is hidden on
            // its own line.
            lblParWFO_pecent1.Visibility = Visibility.Hidden;
            lblParWFO_pecent2.Visibility = Visibility.Hidden;
            lblParWFO_pecent3.Visibility = Visibility.Hidden;

            tbFSR_1.Visibility = Visibility.Hidden;
            lblParFSR_1.Visibility = Visibility.Hidden;

            // Radio buttons are only hidden. Their checked state is left as it was, so an earlier
            // choice is still selected when they are shown again.
            rbEDCd.Visibility = Visibility.Hidden;
            rbEDCe.Visibility = Visibility.Hidden;

            tbMCR_1.Visibility = Visibility.Hidden;
            lblParMCR_1.Visibility = Visibility.Hidden;

            tbCVL_1.Visibility = Visibility.Hidden;
            lblParCVL_1.Visibility = Visibility.Hidden;

            tbLSP_1.Visibility = Visibility.Hidden;
            lblParLSP_1.Visibility = Visibility.Hidden;

            tbEFF_1.Visibility = Visibility.Hidden;
            lblParEFF_1.Visibility = Visibility.Hidden;

            tbEFF_2.Visibility = Visibility.Hidden;
            lblParEFF_2.Visibility = Visibility.Hidden;

            tbWFA_29.Visibility = Visibility.Hidden;
            lblParWFA_29.Visibility = Visibility.Hidden;

            tbEDV_30.Visibility = Visibility.Hidden;
            lblParEDV_30.Visibility = Visibility.Hidden;

            //Hide 13-28
            lbCES_13_Title.Visibility = Visibility.Hidden;
            lbCES_14_Title.Visibility = Visibility.Hidden;
            lbCES_15_Title.Visibility = Visibility.Hidden;
            lbCES_16_Title.Visibility = Visibility.Hidden;
            lbCES_17_Title.Visibility = Visibility.Hidden;
            lbCES_18_Title.Visibility = Visibility.Hidden;
            lbCES_19_Title.Visibility = Visibility.Hidden;
            lbCES_20_Title.Visibility = Visibility.Hidden;
            lbCES_21_Title.Visibility = Visibility.Hidden;
            lbCES_22_Title.Visibility = Visibility.Hidden;
            lbCES_23_Title.Visibility = Visibility.Hidden;
            lbCES_24_Title.Visibility = Visibility.Hidden;
            lbCES_25_Title.Visibility = Visibility.Hidden;
            lbCES_26_Title.Visibility = Visibility.Hidden;
            lbCES_27_Title.Visibility = Visibility.Hidden;
            lbCES_28_Title.Visibility = Visibility.Hidden;
            recCES_13.Visibility = Visibility.Hidden;
            recCES_14.Visibility = Visibility.Hidden;
            recCES_15.Visibility = Visibility.Hidden;
            recCES_16.Visibility = Visibility.Hidden;
            recCES_17.Visibility = Visibility.Hidden;
            recCES_18.Visibility = Visibility.Hidden;
            recCES_19.Visibility = Visibility.Hidden;
            recCES_20.Visibility = Visibility.Hidden;
            recCES_21.Visibility = Visibility.Hidden;
            recCES_22.Visibility = Visibility.Hidden;
            recCES_23.Visibility = Visibility.Hidden;
            recCES_24.Visibility = Visibility.Hidden;
            recCES_25.Visibility = Visibility.Hidden;
            recCES_26.Visibility = Visibility.Hidden;
            recCES_27.Visibility = Visibility.Hidden;
            recCES_28.Visibility = Visibility.Hidden;
            lbCES_13_Top.Visibility = Visibility.Hidden;
            lbCES_14_Top.Visibility = Visibility.Hidden;
            lbCES_15_Top.Visibility = Visibility.Hidden;
            lbCES_16_Top.Visibility = Visibility.Hidden;
            lbCES_17_Top.Visibility = Visibility.Hidden;
            lbCES_18_Top.Visibility = Visibility.Hidden;
            lbCES_19_Top.Visibility = Visibility.Hidden;
            lbCES_20_Top.Visibility = Visibility.Hidden;
            lbCES_21_Top.Visibility = Visibility.Hidden;
            lbCES_22_Top.Visibility = Visibility.Hidden;
            lbCES_23_Top.Visibility = Visibility.Hidden;
            lbCES_24_Top.Visibility = Visibility.Hidden;
            lbCES_25_Top.Visibility = Visibility.Hidden;
            lbCES_26_Top.Visibility = Visibility.Hidden;
            lbCES_27_Top.Visibility = Visibility.Hidden;
            lbCES_28_Top.Visibility = Visibility.Hidden;

            tbEMF_1.Visibility = Visibility.Hidden;
            lblParEMF_1.Visibility = Visibility.Hidden;

            tbLRB_1.Visibility = Visibility.Hidden;
            lblParLRB_1.Visibility = Visibility.Hidden;

            tbMFE_1.Visibility = Visibility.Hidden;
            lblParMFE_1.Visibility = Visibility.Hidden;

            tbMFE_2.Visibility = Visibility.Hidden;
            lblParMFE_2.Visibility = Visibility.Hidden;

            // The MFE radio buttons are only hidden here, the same as the EDC pair above, and keep
            // their checked state.
            rbMFEs.Visibility = Visibility.Hidden;
            rbMFEd.Visibility = Visibility.Hidden;

            // The MTC and PWM combo boxes keep their selected item; only their visibility changes.
            cbMTC.Visibility = Visibility.Hidden;

            tbMTP_1.Visibility = Visibility.Hidden;
            lblParMTP_1.Visibility = Visibility.Hidden;

            tbMTV_1.Visibility = Visibility.Hidden;
            lblParMTV_1.Visibility = Visibility.Hidden;


            cbPWM.Visibility = Visibility.Hidden;
            lblParPWM_1.Visibility = Visibility.Hidden;

            // The boxes with larger suffixes, such as 20, 121 or 327, are hidden in the same
            // box-and-label pairs as the _1 set above.
            tbREZ_20.Visibility = Visibility.Hidden;
            lblParREZ_20.Visibility = Visibility.Hidden;

            tbTEC_121.Visibility = Visibility.Hidden;
            lblParTEC_121.Visibility = Visibility.Hidden;

            tbWFO_122.Visibility = Visibility.Hidden;
            lblParWFO_122.Visibility = Visibility.Hidden;

            // lblParWFO_1221 is a lone label with no text box beside it, so it is hidden by
            // itself.
            lblParWFO_1221.Visibility = Visibility.Hidden;

            tbMCS_123.Visibility = Visibility.Hidden;
            lblParMCS_123.Visibility = Visibility.Hidden;

            tbMCS_223.Visibility = Visibility.Hidden;
            lblParMCS_223.Visibility = Visibility.Hidden;

            tbMCS_127.Visibility = Visibility.Hidden;
            lblParMCS_127.Visibility = Visibility.Hidden;

            tbMCS_227.Visibility = Visibility.Hidden;
            lblParMCS_227.Visibility = Visibility.Hidden;

            tbMCS_327.Visibility = Visibility.Hidden;
            lblParMCS_327.Visibility = Visibility.Hidden;

            tbMCM_24.Visibility = Visibility.Hidden;
            lblParMCM_24.Visibility = Visibility.Hidden;

            tbFSR_25.Visibility = Visibility.Hidden;
            lblParFSR_25.Visibility = Visibility.Hidden;

            tbWFA_26.Visibility = Visibility.Hidden;
            lblParWFA_26.Visibility = Visibility.Hidden;

            // This is the last pair. Nothing in this method makes any element visible again, so
            // showing fields is left to other code.
            tbMCR_128.Visibility = Visibility.Hidden;
            lblParMCR_128.Visibility = Visibility.Hidden;
         }
    }
}
