/*
 * Reads and writes stage-controller settings and programs for the main window. A settings download
 * sends one parameter query per DispatcherTimer tick, picking the query list from the firmware
 * version. writetofile then pairs each query name with the entry at the same position in
 * settings_responses and writes a sectioned config file. Upload replays such a file one line per
 * tick. Verify runs in two timed passes: btnVerify_Click sends the file's lines, then finishVerify
 * compares each data line with the reply at the same position. The program editor turns the rich
 * text box into axis-prefixed commands that are stored on the controller, stepped through one per
 * click, or run by number. Most handlers act only while myController.OpMode is opStates.ACTIVE,
 * call stopAllTimers before starting their own timer and call resumeAllTimers from that timer's
 * last tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Linq;
using SELNOVIA.Controller.MMC100;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;

namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// </summary>
    public partial class mainMicos : Window
    {
        /// <summary>
        /// The per-axis units and savestate are indexed by the axis combo position. With no axis
        /// selected the catch still switches the display to angular, without writing savestate.
        /// </summary>
        private void rbDSAngular_Click(object sender, System.EventArgs e)

        {
            //Catch if there is nothing selected to attempt to set flags
            try
            {
                Properties.Settings.Default.DisplayIsLinear = false;
                Axis_display_units[cbCmdAxis.SelectedIndex] = "Angular";
                // In the try path only, the savestate entry for this axis is set to 1, the value
                // this angular handler stores.
                Properties.Settings.Default.savestate[cbCmdAxis.SelectedIndex] = 1;
                // UpdateDisplaySteps runs only after the flag and the unit string are set, so it
                // sees the new angular mode.
                UpdateDisplaySteps();
            }
            catch (IndexOutOfRangeException)
            {
                Properties.Settings.Default.DisplayIsLinear = false;
                Axis_display_units[cbCmdAxis.SelectedIndex] = "Angular";
                UpdateDisplaySteps();
            }
        }

        /// <summary>
        /// Rebuilds the stage list from scratch. It does nothing unless at least one stage exists
        /// and one is active.
        /// </summary>
        private void refresh_settingsClick(object sender, RoutedEventArgs e)
        {
            if (myController.Stages.Count > 0  && myController.ActiveStage != null)
            {
                // The position, test-program and loop-program timers are stopped first, so none of
                // their ticks reaches a stage while the stage list is being cleared below.
                tmrRequestPosition.IsEnabled = false;

                tmrMotionTestProgram.IsEnabled = false;

                tmrMotionLoopProgram.IsEnabled = false;
                // Unknown makes every handler guarded by opStates.ACTIVE do nothing until the
                // controller is configured again.
                myController.OpMode = opStates.Unknown;
                // tmrQuerySystem is checked for null because it may not have been created yet.
                if (tmrQuerySystem != null)
                {
                    tmrQuerySystem.IsEnabled = false;
                }
                // Resets the status byte display to 0 before the stages are dropped.
                updateByteStatus(0);
                // ClearStages is given AxisVals, and only after that is the Stages collection
                // itself emptied, so both the controller's per-axis data and the list are gone.
                myController.ClearStages(AxisVals);
                myController.Stages.Clear();
                tvDevices.Items.Clear();

                // The pending version-query flag is cleared so the new query cycle started by
                // iniTmrQuerySystem does not wait on an answer to the old one.
                axisVersionQueryPending = false;
                iniTmrQuerySystem();
            }
        }

        /// <summary>
        /// Sends HOM to the active stage, but only while the controller is ACTIVE; in any other
        /// mode the click does nothing.
        /// </summary>
        private void Hom_Click(object sender, RoutedEventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                TransmitActiveStageCmd("HOM");
            }
        }

        /// <summary>
        /// Sends MLN to the active stage only in the ACTIVE mode.
        /// </summary>
        private void MLN_CLick(object sender, RoutedEventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                TransmitActiveStageCmd("MLN");
            }
        }

        /// <summary>
        /// Sends MLP to the active stage only in the ACTIVE mode.
        /// </summary>
        private void MLP_Click(object sender, RoutedEventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                TransmitActiveStageCmd("MLP");
            }
        }

        /// <summary>
        /// Runs an INI sequence. INI goes out, there is a 10 s wait, MOT is requested, there is a 2
        /// s wait, and the motion tab is refreshed. The INI button and both motor radio buttons are
        /// locked for the whole sequence.
        /// </summary>
        async private void INI_Click(object sender, RoutedEventArgs e)
        {
            var mcMMC101 = myController.ActiveStage;

            if (myController.OpMode == opStates.ACTIVE)
            {
                // Pending queued messages are discarded before INI is sent.
                MsgQue.Clear();
                TransmitActiveStageCmd("INI");
                // Each locked control loses focus and hit testing and is drawn at half opacity.
                // The same three properties are restored at the end.
                btINI.Focusable = false;
                btINI.IsHitTestVisible = false;
                btINI.Opacity = .5;

                rbMOTe.Focusable = false;
                rbMOTe.IsHitTestVisible = false;
                rbMOTe.Opacity = .5;

                rbMOTd.Focusable = false;
                rbMOTd.IsHitTestVisible = false;
                rbMOTd.Opacity = .5;
                // The await leaves the UI thread free during the 10 s wait, while the locked
                // controls keep a second INI or a motor toggle from being clicked.
                await System.Threading.Tasks.Task.Delay(10000);
                // Once the wait is over, the motor state is requested so the radio buttons can
                // show it.
                TransmitActiveStageRequest("MOT");

                await System.Threading.Tasks.Task.Delay(2000);
                // tabMotion_Clicked is called directly, as if the motion tab had been clicked, 2 s
                // after the MOT request.
                tabMotion_Clicked();

                rbMOTe.Focusable = true;
                rbMOTe.IsHitTestVisible = true;
                rbMOTe.Opacity = 1;

                rbMOTd.Focusable = true;
                rbMOTd.IsHitTestVisible = true;
                rbMOTd.Opacity = 1;

                btINI.Focusable = true;
                btINI.IsHitTestVisible = true;
                btINI.Opacity = 1;
            }
            // iniBool is cleared whether or not the controller was ACTIVE.
            iniBool = false;

        }

        /// <summary>
        /// These are pass-through properties over the underscore-named backing fields, with no
        /// checks.
        /// </summary>
        public string selectedSettingsFile { get { return _selectedSettingsFile; } set { _selectedSettingsFile = value; } }
        public bool settingsUploading { get { return _settingsUploading; } set { _settingsUploading = value; } }
        public bool settingsVerifying { get { return _settingsVerifying; } set { _settingsVerifying = value; } }
        public bool custom_settings_file_selected { get { return _custom_settings_file_selected; } set { _custom_settings_file_selected = value; } }
        public string custom_settings_file { get { return _custom_settings_file; } set { _custom_settings_file = value; } }
        /// <summary>
        /// Replies are read from settings_responses by position: writetofile pairs entry i with
        /// query i, and finishVerify pairs entry n with data line n.
        /// </summary>
        public List<string> settings_responses { get { return _settings_responses; } set { _settings_responses = value; } }
        public string command_message { get { return _command_message; } set { _command_message = value; } }
        /// <summary>
        /// btnVerify_Click fills msg_responses with the command names read from the file. Both
        /// verify passes check it for a literal "ERROR!" entry.
        /// </summary>
        public List<string> msg_responses { get { return _msg_responses; } set { _msg_responses = value; } }

        /// <summary>
        /// sendPgmtoController_Click builds programCMDS as the full command sequence for one
        /// program store and empties it again afterwards.
        /// </summary>
        public List<string> programCMDS { get { return _programCMDS; } set { _programCMDS = value; } }
        /// <summary>
        /// currentPrograms is indexed one below the program list, because list entry 0 is the
        /// new-program slot.
        /// </summary>
        public List<string> currentPrograms { get { return _currentPrograms; } set { _currentPrograms = value; } }
        /// <summary>
        /// This is a read-only view; there is no setter.
        /// </summary>
        public int MAX_PROGRAMS { get { return _MAX_PROGRAMS; } }

        public string[] MMC_100_allowedCommands { get { return _MMC_100_allowedCommands; } }
        public string[] MMC_200_allowedCommands { get { return _MMC_200_allowedCommands; } }
        public string[] NanoDrive_allowedCommands { get { return _NanoDrive_allowedCommands; } }

        static DateTime EndTime { get; set; }



        /// <summary>
        /// Downloads every setting of the active stage. The section lists are emptied here and
        /// nowhere else in this code, so writetofile always appends to fresh lists.
        /// </summary>
        private void download_settings_Click(object sender, RoutedEventArgs e)
        {
            settings_responses = new List<string>();
            motor_settings = new List<string>();
            encoder_settings = new List<string>();
            limit_settings = new List<string>();
            controller_settings = new List<string>();
            // The index i is captured and shared by all three tick handlers. Only one of the three
            // timers is ever started, so only one handler advances it.
            int i = 0;

            // Each tick sends one query from the piezo list, 100 ms apart. The tick that sends the
            // last query stops the timer, restores polling and writes the file.
            DispatcherTimer piezoTimer = new DispatcherTimer();

            piezoTimer.Interval = TimeSpan.FromMilliseconds(100);
            piezoTimer.Tick += (sender2, e2) =>
            {
                settingsProgress.Minimum = 0;
                // Unlike the other two handlers, the piezo handler resets Minimum and Maximum on
                // every tick, to the length of the piezo list.
                settingsProgress.Maximum = piezo.Length;
                // The percentage is taken before the increment and formatted with no decimals. For
                // example, Value 12 with Maximum 48 shows "25%".
                progBarMsg.Content = String.Format("{0:0}",settingsProgress.Value/settingsProgress.Maximum*100) + "%";
                settingsProgress.Value++;
                TransmitActiveStageRequest(piezo[i]);
                // For a list of 40 queries, the ticks send entries 0 to 39, and the tick that
                // sends entry 39 finishes the download.
                if (i == piezo.Length - 1)
                {
                    piezoTimer.Stop();
                    resumeAllTimers();
                    // writetofile gets the same query array, so it can label each reply with the
                    // name that was sent at its position.
                    writetofile(piezo);
                    i = 0;
                }
                i++;

            };


            // The stepper handler has the same steps as the piezo one, over the stepper list, but
            // relies on the Maximum set when the timer starts.
            DispatcherTimer stepperTimer = new DispatcherTimer();

            stepperTimer.Interval = TimeSpan.FromMilliseconds(100);
            stepperTimer.Tick += (sender2, e2) =>
            {
                progBarMsg.Content = String.Format("{0:0}", settingsProgress.Value / settingsProgress.Maximum * 100) + "%";
                settingsProgress.Value++;
                TransmitActiveStageRequest(stepper[i]);
                if (i == stepper.Length - 1)
                {
                    stepperTimer.Stop();
                    resumeAllTimers();
                    writetofile(stepper);
                    i = 0;
                }
                i++;
            };


            // The ND handler has the same steps, over the ND list.
            DispatcherTimer ndTimer = new DispatcherTimer();

            ndTimer.Interval = TimeSpan.FromMilliseconds(100);
            ndTimer.Tick += (sender2, e2) =>
            {
                progBarMsg.Content = String.Format("{0:0}", settingsProgress.Value / settingsProgress.Maximum * 100) + "%";
                settingsProgress.Value++;
                TransmitActiveStageRequest(ND[i]);
                if (i == ND.Length - 1)
                {
                    ndTimer.Stop();
                    resumeAllTimers();
                    writetofile(ND);
                    i = 0;
                }
                i++;
            };







            // The firmware version chooses the list. A fifth character of "1" picks piezo and "2"
            // picks stepper; otherwise a first character of "N" picks ND. The version needs at
            // least five characters, or Substring throws. If none of the three matches, no timer
            // starts.
            if (myController.OpMode == opStates.ACTIVE)
            {
               

                    if (myController.ActiveStage.FirmwareVersion.Substring(4, 1) == "1")
                    {
                        settingsProgress.Value = 0;
                        // Maximum is set to the list length, so the bar reaches 100% on the final
                        // query.
                        settingsProgress.Maximum = piezo.Length;
                        piezoTimer.Start();
                    }
                    else if (myController.ActiveStage.FirmwareVersion.Substring(4, 1) == "2")
                    {
                        settingsProgress.Value = 0;
                        settingsProgress.Maximum = stepper.Length;
                        stepperTimer.Start();
                    }
                    else if (myController.ActiveStage.FirmwareVersion.Substring(0, 1) == "N")
                    {
                        settingsProgress.Value = 0;
                        settingsProgress.Maximum = ND.Length;
                        ndTimer.Start();
                    }







                // A DispatcherTimer tick cannot run until this handler returns, so the lines below
                // always run before the first query: polling stops, the queue is emptied, the
                // fixed 0LCK23982 command is sent and settingsUploading is set.
                progBarMsg.Content = "Started Download";
                stopAllTimers();
                MsgQue.Clear();
                TransmitCommand("0LCK23982");

                // settingsUploading stays true until writetofile clears it on either branch.
                settingsUploading = true;

            }  
        }

        /// <summary>
        /// Asks where to save, then sorts the query/reply pairs into four sections and writes them
        /// under a header. The query names, in order, mark where each section ends.
        /// </summary>
        private void writetofile( string[] settings_messages )
        {
            string fileName = null;
            bool flag = false;
            var mcMMC101 = myController.ActiveStage;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The default name combines the axis and the firmware version, for example "Config for
            // Axis1-<version>.mxc", in the "My Controller Settings" folder under the application
            // directory.
            saveFileDialog.FileName = "Config for Axis" + myController.ActiveStage.Axis + "-" + mcMMC101.FirmwareVersion + ".mxc";
            saveFileDialog.Filter = "Text files (*.txt)| *.txt|Config Files (*.mxc)|*.mxc|All files (*.*)|*.*";
            saveFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory +"My Controller Settings" + @"\";
            saveFileDialog.DefaultExt = "mxc";
            saveFileDialog.AddExtension = true;

            // Any result other than OK, such as Cancel, leaves flag false and takes the
            // no-download branch.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                flag = true;
            }
           
            fileName = saveFileDialog.FileName;

            Console.WriteLine("writetoFile: " + settings_responses.Count);
            if (flag)
            {
                int counter = 0;

                // Motor settings run from index 0 through the index of "MPL". If "MPL" is missing,
                // IndexOf returns -1 and this loop adds nothing.
                for (int i = 0; i <= (Array.IndexOf(settings_messages, "MPL")); i++)
                {
                 

                    // The VMX line gets the "*Read Only* " prefix. Upload and finishVerify skip
                    // such lines, and btnVerify_Click strips the prefix.
                    if (settings_messages[i] == "VMX")
                    {
                        motor_settings.Add("*Read Only* " + myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                    }
                    else
                    {
                        // Each line is the axis, then the query name, then the reply without its
                        // first character. For axis 1, query "VEL" and a reply of "#2.5", the line
                        // would be "1VEL2.5".
                        motor_settings.Add(myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                    }
                    // counter remembers the last index used, so the next section starts right
                    // after it. For example, if "MPL" sits at index 9, encoder settings begin at
                    // index 10.
                    counter = i;
                }

                // The span after "MPL" through "EDV" and the span after that through "HCG" both go
                // into encoder_settings.
                for (int i = counter + 1; i <= (Array.IndexOf(settings_messages, "EDV")); i++)
                {
                    encoder_settings.Add(myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                    counter = i;
                }

                for (int i = counter + 1; i <= (Array.IndexOf(settings_messages, "HCG")); i++)
                {
                    encoder_settings.Add(myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                    counter = i;
                }

                // Limit settings run up to "TLP". Every loop before the last one needs a reply at
                // each index it visits.
                for (int i = counter + 1; i <= (Array.IndexOf(settings_messages, "TLP")); i++)
                {
                    limit_settings.Add(myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                    counter = i;
                }

                // Everything after the last marker counts as controller settings. Only this loop
                // stops early when settings_responses runs out.
                for (int i = counter + 1; i < (settings_messages.Length); i++)
                {
                    if (i >= settings_responses.Count)
                        break;
                    controller_settings.Add(myController.ActiveStage.Axis + settings_messages[i] + settings_responses[i].Substring(1));
                }

                using (StreamWriter file = new StreamWriter(fileName))
                {
                    DateTime theDateNow = DateTime.Now;
                    file.Write("*******************************" + Environment.NewLine);
                    file.Write("*  VENDOR Config File         *" + Environment.NewLine);
                    file.Write("*        Visit us at          *" + Environment.NewLine);
                    file.Write("*    www.vendor.example       *" + Environment.NewLine);
                    file.Write("*******************************" + Environment.NewLine);
                    // The date is written in the en-US format so the header does not depend on the
                    // machine's culture.
                    file.Write("*** " + theDateNow.ToString(new CultureInfo("en-US")) + Environment.NewLine);
                    file.Write("*" + Environment.NewLine + Environment.NewLine);
                    // "***VER:" is seven characters long, so the Substring(7, 1) checks in upload
                    // and verify read the first character of the firmware version. This line and
                    // every heading start with '*', so they are never sent as commands.
                    file.Write("***AXIS " + mcMMC101.Axis + "***" + Environment.NewLine + "***VER:" + mcMMC101.FirmwareVersion + "***" +  Environment.NewLine + Environment.NewLine);
                    file.Write("****Motor Settings****" + Environment.NewLine);
                    int i2 = 0;
                    while (i2 < motor_settings.Count)
                    {
                        file.Write(motor_settings[i2] + Environment.NewLine);
                        i2++;
                    }
                    i2 = 0;
                    file.Write(Environment.NewLine + "****Encoder Settings****" + Environment.NewLine);
                    while (i2 < encoder_settings.Count)
                    {
                        file.Write(encoder_settings[i2] + Environment.NewLine);
                        i2++;
                    }
                    i2 = 0;
                    file.Write(Environment.NewLine + "****Limit Settings****" + Environment.NewLine);
                    while (i2 < limit_settings.Count)
                    {
                        file.Write(limit_settings[i2] + Environment.NewLine);
                        i2++;
                    }
                    i2 = 0;
                    file.Write(Environment.NewLine + "****Controller Settings****" + Environment.NewLine);
                    while (i2 < controller_settings.Count)
                    {
                        file.Write(controller_settings[i2] + Environment.NewLine);
                        i2++;
                    }
                    i2 = 0;
                    file.Close();
                    progBarMsg.Content = "Download Complete";
                    // Replies are discarded and the flag cleared so the next download or verify
                    // starts empty.
                    settings_responses = new List<string>();
                    settingsUploading = false;
                }
            }
            else
            {
                progBarMsg.Content = "No download, file not selected";
                settings_responses = new List<string>();
                // On the no-file path the bar is also reset to 0; the successful path leaves it
                // full.
                settingsProgress.Value = 0;
                settingsUploading = false;
            }
        }

        /// <summary>
        /// Uploads the selected config file one line per 20 ms tick. standard_settings_load_file
        /// set the bar's Maximum to the file's line count, and each tick adds one.
        /// </summary>
        private void upload_settings_Click(object sender, RoutedEventArgs e)
        {
            bool upload_failed = false;
            string currentVersion = "";
            string tempAxisNumber = "";
            string cmd = "";
            int i = 0;

            if (custom_settings_file_selected && myController.OpMode == opStates.ACTIVE)
            {
               

                settingsProgress.Value = 0;
                stopAllTimers();
                // The file is read once, here; the tick handler works from this array.
                string[] lines = System.IO.File.ReadAllLines(custom_settings_file);
                DispatcherTimer uploadTimer = new DispatcherTimer();

                uploadTimer.Interval = TimeSpan.FromMilliseconds(20);
                uploadTimer.Tick += (sender2, e2) =>
                {
                  
                   

                    // The tick after the last line finishes the upload. Unless upload_failed is
                    // set, it sends 0LCK23982, then WPC and WPI followed by currentVersion, and
                    // finally SAV through saveSettings.
                    if (i == lines.Length)
                    {
                        if (upload_failed)
                        {
                            progBarMsg.Content = "Config upload unsuccessful";
                        }
                        else
                        {
                            progBarMsg.Content = "Sending Controller Settings";
                            TransmitCommand("0LCK23982");
                            cmd = "WPC" + currentVersion;
                            TransmitCommand(cmd);
                            cmd = "WPI" + currentVersion;
                            TransmitCommand(cmd);
                            progBarMsg.Content = "File Uploaded and Saved as Startup Settings!";
                            saveSettings();
                        }
                        settingsProgress.Value = settingsProgress.Maximum;
                        uploadTimer.Stop();
                        resumeAllTimers();
                        // The axis selector is enabled again only here, so the active stage cannot
                        // change in the middle of an upload.
                        cbCmdAxis.IsEnabled = true;
                    }
                    else
                    {


                        // Read-only lines written by writetofile are stepped over inside the same
                        // tick, without being sent or counted in the bar.
                        while (lines[i].Contains("*Read Only*"))
                        {
                            i++;
                        }

                        // The VER header line from writetofile triggers the 0LCK23982 command when
                        // the version starts with "N" or "M". The header line itself starts with
                        // '*' and is not sent.
                        if (lines[i].Contains("VER"))
                        {
                            if (lines[i].Substring(7, 1) == "N")
                            {
                                TransmitCommand("0LCK23982");
                            }
                            else if (lines[i].Substring(7, 1) == "M")
                            {
                                TransmitCommand("0LCK23982");
                            }

                        }

                        if (lines[i] != "")
                        {
                            // Comment lines starting with '*' are skipped, as are lines starting
                            // with a line feed or a carriage return. Blank lines were already
                            // skipped above.
                            if (lines[i][0] != "*"[0] && lines[i][0] != 10 && lines[i][0] != 13)
                            {
                                // Only the prefix length matters below. A line starting with
                                // digits loses all of them, so "1VEL5" sends "VEL5" and "12VEL5"
                                // sends "VEL5". A line starting with a letter loses as many
                                // characters as the active axis has.
                                if (Char.IsLetter(lines[i][0]))
                                {
                                    tempAxisNumber = "" + myController.ActiveStage.Axis;
                                }
                                else
                                {
                                    tempAxisNumber = Char.IsDigit(lines[i][0]) ? new string(lines[i].TakeWhile(Char.IsDigit).ToArray()) : lines[i][0] + "";
                                }

                                cmd = lines[i].Substring(tempAxisNumber.Length);
                                // Colons and semicolons are removed, not replaced. For example,
                                // "1VEL5;" is sent as "VEL5".
                                if (cmd.Contains(":") || cmd.Contains(";"))
                                {
                                    cmd = cmd.Replace(":", "");
                                    cmd = cmd.Replace(";", "");
                                  
                                }

                                // The status shows the first three characters, so any data line
                                // needs at least three characters after its prefix.
                                progBarMsg.Content = "Uploading " + cmd.Substring(0, 3);
                                TransmitCommand(cmd);
                            }
                        }

                        settingsProgress.Value++;
                        i++;
                    }
                };
                // The send queue is restarted empty before the first tick, so nothing left over
                // goes out among the file's lines.
                tmrSendQueue.Stop();
                MsgQue.Clear();
                tmrSendQueue.Start();
                uploadTimer.Start();
                // The axis selector is disabled while the handler returns; the upload's last tick
                // enables it again.
                cbCmdAxis.IsEnabled = false;
                
            }
        }

        /// <summary>
        /// Stores the uploaded values as the start-up settings of the active stage, with the same SAV
        /// command btnSaveParams_Click sends.
        /// </summary>
        private void saveSettings()
        {
            TransmitActiveStageCmd("SAV");
        }

        /// <summary>
        /// First verify pass. It collects the file's command names into msg_responses, then sends
        /// each data line on a 190 ms timer. Its final tick calls finishVerify, which does the
        /// comparing.
        /// </summary>
        private void btnVerify_Click(object sender, RoutedEventArgs e)

        {
            settingsUploading = false;
            msg_responses = new List<string>();
            settings_responses = new List<string>();
            // Both flags stay set until finishVerify's last tick clears them.
            settingsVerifying = true;
            settingsUploading = true;

            string tempAxisNumber = "";
            string[] lines;
            string cmd = "";
            int i = 0;
            int j = 0;

            if (custom_settings_file_selected && myController.OpMode == opStates.ACTIVE)
            {
                

                stopAllTimers();
                lines = System.IO.File.ReadAllLines(custom_settings_file);
                // lines2 is a second copy that this loop rewrites in place, while lines stays
                // unchanged for the timer.
                string[] lines2 = (System.IO.File.ReadAllLines(custom_settings_file));
                tmrSendQueue.Stop();

                MsgQue.Clear();
                tmrSendQueue.Start();
                cbCmdAxis.IsEnabled = false;

                while (j < lines2.Length)
                {

                    if (lines2[j].Contains("*Read Only*"))
                    {
                        // Here read-only lines are kept with their prefix removed, so their
                        // command names do enter msg_responses.
                        lines2[j] = lines2[j].Replace("*Read Only* ", "");
                    }

                    // As in upload, a VER header line sends 0LCK23982 for "N" or "M" versions,
                    // here while the file is being parsed.
                    if (lines2[j].Contains("VER"))
                    {
                        if (lines2[j].Substring(7, 1) == "N")
                        {
                            TransmitCommand("0LCK23982");
                        }
                        else if (lines2[j].Substring(7, 1) == "M")
                        {
                            TransmitCommand("0LCK23982");
                        }

                    }

                    if (lines2[j] != "")
                    {
                        if (lines2[j][0] != "*"[0])
                        {

                            // One or two leading digits are dropped, with index 1 checked first.
                            // "12VEL5" becomes "VEL5" and "1VEL5" becomes "VEL5"; a line starting
                            // with a letter is left as it is.
                            if (Char.IsNumber(lines2[j][1]))
                            {
                                lines2[j] = lines2[j].Substring(2);
                            }
                            else if (Char.IsNumber(lines2[j][0]))
                            {
                                lines2[j] = lines2[j].Substring(1);
                            }
                            else
                            {

                            }

                            // In this copy, colons and semicolons become commas rather than being
                            // removed.
                            if (lines2[j].Contains(":"))
                            {
                                lines2[j] = lines2[j].Replace(":", ",");

                            }
                            if (lines2[j].Contains(";"))
                            {
                                lines2[j] = lines2[j].Replace(";", ",");

                            }

                            // A PGL line keeps four characters so the program number stays in the
                            // name. For example, "PGL1,0" gives "PGL1", and "VEL5" gives "VEL".
                            if (lines2[j].Substring(0, 3).ToLower().Equals("pgl"))
                            {
                                cmd = lines2[j].Substring(0, 4);
                            }
                            else
                            {
                                cmd = lines2[j].Substring(0, 3);
                            }
                            lines2[j] = lines2[j].Substring(3);

                            if (cmd != "" && cmd != null)
                                msg_responses.Add(cmd);
                        }
                    }
                    j++;
                }

                settingsUploading = true;

                // One data line is sent per 190 ms tick. The bar runs from 0 to a fixed maximum of
                // 70, whatever the file's length.
                DispatcherTimer verifyTimer = new DispatcherTimer();

                verifyTimer.Interval = TimeSpan.FromMilliseconds(190);
                verifyTimer.Tick += (sender2, e2) =>
                {
                    // The tick after the last line reports the result, restores polling, logs to
                    // the console every position whose reply is not "done", and hands over to
                    // finishVerify.
                    if (i >= lines.Length)
                    {
                        // A literal "ERROR!" entry in msg_responses ends this pass with the
                        // aborted message; finishVerify still runs afterwards.
                        if (msg_responses.Contains("ERROR!"))
                        {
                            progBarMsg.Content = "Settings verification aborted due to errors";
                        }
                        else
                        {
                            progBarMsg.Content = "Verifying Settings...";
                        }


                        verifyTimer.Stop();
                        resumeAllTimers();
                        for (int p = 0; p < msg_responses.Count && p < settings_responses.Count; p++)
                        {
                            if (settings_responses[p] != "done")
                            {
                                Console.WriteLine("RESPONSES: " + p);
                                Console.WriteLine(msg_responses[p]);

                            }

                        }

                        finishVerify();
                    }
                    else
                    {
                        if (i < lines.Length)
                        {
                            if (lines[i] != "")
                            {

                                // In this pass, any line containing '*' anywhere, read-only lines
                                // included, is skipped and not sent.
                                if (!lines[i].Contains("*"))
                                {
                                    if (Char.IsLetter(lines[i][0]))
                                    {
                                        tempAxisNumber = "" + myController.ActiveStage.Axis;
                                    }
                                    else
                                    {
                                        tempAxisNumber = Char.IsDigit(lines[i][0]) ? new string(lines[i].TakeWhile(Char.IsDigit).ToArray()) : lines[i][0] + "";
                                    }

                                    cmd = lines[i].Substring(tempAxisNumber.Length);
                                    // Stray carriage returns or line feeds are trimmed from the
                                    // end so they are not sent with the command.
                                    cmd = cmd.TrimEnd('\r', '\n');

                                    // Colons and semicolons are removed the same way as in upload,
                                    // so the controller gets the same text the upload sent.
                                    if (cmd.Contains(":") || cmd.Contains(";"))
                                    {
                                        cmd = cmd.Replace(":", "");
                                        cmd = cmd.Replace(";", "");
                                       
                                    }

                                    progBarMsg.Content = "Checking " + cmd.Substring(0, 3);

                                    TransmitCommand(cmd);


                                }
                            }

                            settingsProgress.Value++;
                            i++;
                        }


                    }
                };
                verifyTimer.Start();
                // Value, Minimum and Maximum are set after Start but before the first tick can
                // run.
                settingsProgress.Value = 0;
                settingsProgress.Minimum = 0;
                settingsProgress.Maximum = 70;
            }
            // This runs before the first verifyTimer tick, so settings_responses is empty when the
            // first line goes out.
            settings_responses = new List<string>();
        }

        /// <summary>
        /// This is the second pass of verification. It re-reads the file, one line per 50 ms tick,
        /// and compares each data line with the entry of settings_responses for that data line.
        /// The last tick reports the counts and restores the timers and the axis selector.
        /// </summary>
        private void finishVerify()
        {

            settingsUploading = true;
            // cmd_count counts every data line handled so far and picks the reply to compare with.
            // It goes up even for a line that becomes empty once its prefix is removed.
            int cmd_count = 0;
            // num_wrong_val grows only when the command and the reply match ignoring case but not
            // exactly, such as "VEL5" against "vel5".
            int num_wrong_val = 0;
            // num_wrong_com grows when the texts differ even ignoring case. Since cmd includes the
            // value, "VEL5" against a reply starting "VEL6" counts here.
            int num_wrong_com = 0;
            
            // num_right counts exact, case-sensitive matches.
            int num_right = 0;
            bool match = true;



            string tempAxisNumber = "";
            string cmd = "";
            int i = 0;

            if (custom_settings_file_selected && myController.OpMode == opStates.ACTIVE)
            {
              
                stopAllTimers();
                string[] lines = System.IO.File.ReadAllLines(custom_settings_file);
                DispatcherTimer compareTimer = new DispatcherTimer();

                compareTimer.Interval = TimeSpan.FromMilliseconds(50);
                compareTimer.Tick += (sender2, e2) =>
                {
                    if (i == lines.Length)
                    {
                     
                        // The report depends on the counts. With any wrong command it shows both
                        // counts; with only wrong values it shows those. An "ERROR!" entry alone
                        // gives the no-incorrect-parameters message; otherwise it shows the number
                        // correct.
                        if (msg_responses.Contains("ERROR!") || num_wrong_val > 0 || num_wrong_com > 0)
                        {
                           
                            if (num_wrong_com > 0)
                            {
                                progBarMsg.Content = num_wrong_val.ToString() + " INCORRECT VALUE(S) \n" + num_wrong_com.ToString() + " INCORRECT COMMAND(S) ";
                            }
                            else if (num_wrong_val > 0)
                            {
                                
                                progBarMsg.Content =  num_wrong_val.ToString() + " INCORRECT VALUE(S)";
                            }
                            else
                            {
                                progBarMsg.Content = "No incorrect parameters. ERROR!";
                            }
                        }
                        else
                        {
                            
                            progBarMsg.Content = num_right.ToString() + " CORRECT PARAMETER(S) \n File Verified Successfully!";
                        }
                       
                        settingsProgress.Value = settingsProgress.Maximum;
                        compareTimer.Stop();
                        resumeAllTimers();
                        cbCmdAxis.IsEnabled = true;
                        // Only this final tick clears both transfer flags and msg_responses and
                        // re-enables the axis selector.
                        settingsUploading = false;
                        settingsVerifying = false;

                         msg_responses = new List<string>();
                    }
                    else
                    {


                        // Read-only lines are stepped over here without using up a reply, so
                        // cmd_count advances only on lines the first pass sent.
                        while (lines[i].Contains("*Read Only*"))
                        {
                            i++;
                        }


                        // The VER header again sends 0LCK23982 for "N" or "M" versions.
                        if (lines[i].Contains("VER"))
                        {
                            if (lines[i].Substring(7, 1) == "N")
                            {
                                TransmitCommand("0LCK23982");
                            }
                            else if (lines[i].Substring(7, 1) == "M")
                            {
                                TransmitCommand("0LCK23982");
                            }

                        }

                        if (lines[i] != "")
                        {
                            if (lines[i][0] != "*"[0] && lines[i][0] != 10 && lines[i][0] != 13)
                            {
                                // The prefix is removed with the same rule as in upload, so cmd
                                // matches the text that was sent.
                                if (Char.IsLetter(lines[i][0]))
                                {
                                    tempAxisNumber = "" + myController.ActiveStage.Axis;
                                }
                                else
                                {
                                    tempAxisNumber = Char.IsDigit(lines[i][0]) ? new string(lines[i].TakeWhile(Char.IsDigit).ToArray()) : lines[i][0] + "";
                                }

                                cmd = lines[i].Substring(tempAxisNumber.Length);
                                // PGL ON and OFF return 'on' and 'off' for responses, but txt file contains 1 and 0.
                                if (String.Compare(cmd, "PGL1")==0)
                                {
                                    cmd = "PGLon";
                                }
                                else if (String.Compare(cmd, "PGL0") == 0)
                                {
                                    cmd = "PGLoff";
                                }
                                else if (cmd.Contains(":") || cmd.Contains(";"))
                                {
                                    cmd = cmd.Replace(":", "");
                                    cmd = cmd.Replace(";", "");
                                    
                                }
                                if (cmd != "")
                                {
                                    // The file command is compared with the reply's first
                                    // cmd.Length characters. Replies come one per data line sent,
                                    // so the reply is picked by cmd_count, the number of data
                                    // lines before this one, not by the file line. The reply must
                                    // be at least that long, or Substring throws. Lines past the
                                    // end of settings_responses count neither right nor wrong.
                                    if (cmd_count < settings_responses.Count && !String.Equals(cmd, settings_responses[cmd_count].Substring(0,cmd.Length), StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Mismatches on commands containing IN0 to IN3 are ignored
                                        // and count as neither right nor wrong.
                                        if (cmd.Contains("IN0") || cmd.Contains("IN1") || cmd.Contains("IN2") || cmd.Contains("IN3"))
                                        {
                                            Debug.Write("");
                                        }
                                        else
                                        {
                                            num_wrong_com++;
                                            match = false;

                                        }

                                    }
                                    else
                                    {
                                        if (cmd_count < settings_responses.Count)
                                        {
                                            if (cmd == settings_responses[cmd_count].Substring(0, cmd.Length))
                                            {
                                                num_right++;
                                            }
                                            else
                                            {
                                                num_wrong_val++;
                                            }
                                        }

                                    }
                                    
                                   
                                }
                                
                                    cmd_count++;
                                    // The status label takes three characters from the original
                                    // line, just after the prefix.
                                    progBarMsg.Content = "Checking " + lines[i].Substring(tempAxisNumber.Length, 3);
                              
                            }
                        }
                        

                        settingsProgress.Value++;
                        i++;
                    }
                };
                tmrSendQueue.Stop();
                MsgQue.Clear();
                tmrSendQueue.Start();
                compareTimer.Start();
                cbCmdAxis.IsEnabled = false;
                // The bar starts at 55 of 100 and moves up one per file line; the last tick fills
                // it whatever the count.
                settingsProgress.Value = 55;
                settingsProgress.Minimum = 0;
                settingsProgress.Maximum = 100;

            }





        }

        /// <summary>
        /// Acts when the stage list closes. Choosing "None" locks the upload and verify buttons and
        /// clears the file flag; any other entry loads a file and unlocks them.
        /// </summary>
        private void cbSS_DropDownClosed(object sender, EventArgs e)
        {
            string value = "";
            if (cb_selected_stage.SelectedItem == null)
            {
                // With nothing selected, the previous state is kept.
                return;
            }
            value = cb_selected_stage.SelectedItem.ToString();

            if (!value.Equals("None"))
            {
                // If the custom dialog is cancelled, the buttons still unlock, but the upload and
                // verify handlers check custom_settings_file_selected and do nothing.
                standard_settings_load_file(value);
                progBarMsg.Content = "File Ready to Upload!";
                upload_settings.Focusable = true;
                upload_settings.IsHitTestVisible = true;
                upload_settings.Opacity = 1;

                btnVerifyParams.Focusable = true;
                btnVerifyParams.IsHitTestVisible = true;
                btnVerifyParams.Opacity = 1;

            }
            else
            {
                progBarMsg.Content = "No Stage Selected";
                settingsProgress.Value = 0;
                upload_settings.Focusable = false;
                upload_settings.IsHitTestVisible = false;
                upload_settings.Opacity = .5;
                custom_settings_file_selected = false;

                btnVerifyParams.Focusable = false;
                btnVerifyParams.IsHitTestVisible = false;
                btnVerifyParams.Opacity = .5;

            }


        }



        /// <summary>
        /// Chooses the file that upload and verify will read, and sets the bar's Maximum to its
        /// line count so each line adds one step.
        /// </summary>
        private void standard_settings_load_file(string prod_selection)
        {
            if (prod_selection.Equals("Custom File Upload"))
            {
                bool flag = false;
                // The flag is set before the dialog opens and is turned off again if the dialog is
                // not confirmed with OK.
                custom_settings_file_selected = true;
                using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog.Title = "Open Config File";
                    openFileDialog.Filter = "Text files (*.txt)| *.txt|Config Files (*.mxc)|*.mxc|All files (*.*)|*.*";
                    // The dialog opens in the process's current directory, not the application
                    // directory.
                    openFileDialog.InitialDirectory = Environment.CurrentDirectory;
                    
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        custom_settings_file = openFileDialog.FileName;
                        settingsProgress.Maximum = System.IO.File.ReadAllLines(custom_settings_file).Length;
                        settingsProgress.Value = 0;
                        custom_settings_file_selected = true;
                    }
                    else
                    {
                        custom_settings_file_selected = false;
                    }
                }
            }
            else
            {


                // Any other entry is taken as a file name under Standard_Settings_Files in the
                // application directory. If that file is missing, ReadAllLines throws on the next
                // line.
                custom_settings_file = AppDomain.CurrentDomain.BaseDirectory + @"Standard_Settings_Files\" + prod_selection;

                settingsProgress.Maximum = System.IO.File.ReadAllLines(custom_settings_file).Length;
                settingsProgress.Value = 0;
                progBarMsg.Content = "";
                custom_settings_file_selected = true;
            }
        }
        
      

        /// <summary>
        /// Each click creates and shows a new GraphWindow, and the graph field refers to the newest
        /// one.
        /// </summary>
        private void openGraph_Click(object sender, RoutedEventArgs e)
        {

            graph = new GraphWindow(false);
            graph.Show();

        }

        /// <summary>
        /// Stores the text box program on the controller. The whole command sequence is built in
        /// programCMDS and then sent in order with polling stopped.
        /// </summary>
        private void sendPgmtoController_Click(object sender, RoutedEventArgs e)
        {

            if (myController.OpMode == opStates.ACTIVE)
            {
                stopAllTimers();
                //Clearing to make sure there isn't extra stuff
                programCMDS = new List<string>();
                // parsePGMTextBox returns null for empty text. The blank check below catches that
                // case before AddRange could get the null.
                List<string> allCmds = parsePGMTextBox(true);

                if ((pgmListBox.SelectedIndex == -1) || String.IsNullOrWhiteSpace(new TextRange(PGM_TextBox.Document.ContentStart, PGM_TextBox.Document.ContentEnd).Text.Trim()))
                {
                    // Nothing to send: the polling stopped above starts again.
                    resumeAllTimers();
                }
                else
                {

                    // List entry 0 makes a new program numbered Items.Count; any other entry is
                    // erased and written again under its own number.
                    if (pgmListBox.SelectedIndex == 0) //Upload new program
                    {
                        programCMDS.Add(myController.ActiveStage.Axis + "PGM" + pgmListBox.Items.Count.ToString());
                    }
                    else
                    {
                        programCMDS.Add(myController.ActiveStage.Axis + "ERA" + pgmListBox.SelectedIndex.ToString());

                        programCMDS.Add(myController.ActiveStage.Axis + "PGM" + pgmListBox.SelectedIndex.ToString());
                    }
                    // Example: axis 1 with Items.Count 4, firmware outside the "%" group, text
                    // "VEL5" and loop unchecked gives "1PGM4", "1VEL5;", "1END", "1PGL1".
                    programCMDS.AddRange(allCmds);
                    // MMC-110 and "N" firmware take the END line with a '%' prefix, matching the
                    // prefixed program lines.
                    if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))
                        programCMDS.Add("%" + myController.ActiveStage.Axis + "END");


                    else
                        programCMDS.Add(myController.ActiveStage.Axis + "END");

                    if (pgmListBox.SelectedIndex == 0) //Upload new program
                    {
                        // Run at startup adds PGS with the program number, then SAV to store it.
                        if (run_at_startup.IsChecked == true)
                        {
                            programCMDS.Add(myController.ActiveStage.Axis + "PGS" + pgmListBox.Items.Count.ToString());
                            programCMDS.Add(myController.ActiveStage.Axis + "SAV");
                        }
                        // A checked loop box sends a 0 and an unchecked one sends a 1. In the "%"
                        // firmware group the program number comes first, as in "PGL4,0".
                        if (loop_program.IsChecked == true)
                        {
                            if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL" + pgmListBox.Items.Count.ToString() + ",0");
                            else
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL0");
                        }
                        else
                        {
                            if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL" + pgmListBox.Items.Count.ToString() + ",1");
                            else
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL1");
                        }

                        // EXC starts the program only after END and the flags have been sent.
                        if (run_programOnUpload.IsChecked == true)
                        {
                            programCMDS.Add(myController.ActiveStage.Axis + "EXC" + pgmListBox.Items.Count.ToString());
                        }
                    }
                    else
                    {
                        if (run_at_startup.IsChecked == true)
                        {
                            programCMDS.Add(myController.ActiveStage.Axis + "PGS" + pgmListBox.SelectedIndex.ToString());
                            programCMDS.Add(myController.ActiveStage.Axis + "SAV");
                        }
                        if (loop_program.IsChecked == true)
                        {
                            if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL" + pgmListBox.SelectedIndex.ToString() + ",0");
                            else
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL0");
                        }
                        else
                        {
                            if (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal))
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL" + pgmListBox.SelectedIndex.ToString() + ",1");
                            else
                                programCMDS.Add(myController.ActiveStage.Axis + "PGL1");
                        }

                        if (run_programOnUpload.IsChecked == true)
                        {
                            programCMDS.Add(myController.ActiveStage.Axis + "EXC" + pgmListBox.SelectedIndex.ToString());
                        }
                    }


                    // The queue is emptied first so the program commands go out without anything
                    // left over in between.
                    MsgQue.Clear();
                    for (var i = 0; i < programCMDS.Count; i++)
                    {
                        TransmitCommand(programCMDS[i]);
                    }
                    resumeAllTimers();
                    //Clearing so items aren't accidentally aded
                    programCMDS = new List<string>();
                }

            }
        }


        /// <summary>
        /// Steps through the program one command per click. The first click parses the text; later
        /// clicks send the next command and update the just-ran and next labels.
        /// </summary>
        private void run_pgm_Click(object sender, RoutedEventArgs e)
        {
            
            if (myController.OpMode == opStates.ACTIVE)
            {
                if (firstRun)
                {
                    cmd_index = 0;
                    commands = parsePGMTextBox();
                    // For empty text, commands is null and firstRun stays true, so the next click
                    // tries to parse again.
                    firstRun = commands == null;
                }


                if (commands != null)
                {
                    // The click after the last command sends nothing and resets the labels. The
                    // click after that parses again, so edits made in the meantime take effect
                    // only then.
                    if (cmd_index == commands.Count)
                    {
                        firstRun = true;
                        JustRan.Content = "->";
                        NextToRun.Content = "-";
                    }
                    else if (commands != null)
                    {
                        JustRan.Content = "-> " + commands[cmd_index];

                        // Example with two commands: the first click sends command 0 and shows
                        // command 1 as next; the second sends command 1 and shows "End".
                        if (cmd_index + 1 < commands.Count)
                        {
                            NextToRun.Content = "- " + commands[cmd_index + 1];
                        }
                        else
                        {
                            NextToRun.Content = "End";
                        }
                        TransmitCommand(commands[cmd_index]);
                        cmd_index++;
                    }
                }
            }
        }

        private void executePgm_Click(object sender, RoutedEventArgs e)
        {
        
            // Index 0 is the new-program entry, so only stored programs, 1 and up, can be run with
            // EXC.
            if (myController.OpMode == opStates.ACTIVE && pgmListBox.SelectedIndex > 0)
            {
                TransmitActiveStageCmd("EXC" + pgmListBox.SelectedIndex);

            }
        }

        private void programCommands_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The clicked tree item's value is cast to mcCommand, and its Cmd text is appended to
            // the program.
            mcCommand cmd = (mcCommand)((System.Windows.Controls.TreeView)sender).SelectedValue;
            string myCommandAxis = "";

            // The axis prefix is added only in the ACTIVE mode; without it, parsePGMTextBox adds
            // the active axis later.
            if ((myController.OpMode == opStates.ACTIVE))
                myCommandAxis = myController.ActiveStage.Axis.ToString();

            if (new TextRange(PGM_TextBox.Document.ContentStart, PGM_TextBox.Document.ContentEnd).Text == "")
            {
                PGM_TextBox.AppendText(myCommandAxis + cmd.Cmd);
            }
            else
            {
                PGM_TextBox.AppendText(Environment.NewLine + myCommandAxis + cmd.Cmd);
            }



        }

        /// <summary>
        /// Turns the text box into commands. Each one gets the active axis prefix when none is
        /// given; with returnWithSemis, each one keeps its trailing ';', except in the "%" firmware
        /// group, where a '%' is added in front and the ';' is removed.
        /// </summary>
        private List<string> parsePGMTextBox(bool returnWithSemis = false)
        {
            string text = new TextRange(PGM_TextBox.Document.ContentStart, PGM_TextBox.Document.ContentEnd).Text.Trim(); ;

            // Text that is empty once trimmed gives null, not an empty list; callers check for
            // null.
            if (String.IsNullOrEmpty(text))
                return null;

            // Line breaks become separators and all whitespace is then removed, so "VEL 5" becomes
            // "VEL5". Doubled separators are collapsed once.
            text = text.Replace(Environment.NewLine, ";");
            text = Regex.Replace(text, @"\s+", ""); ;
            text = text.Replace(";;", ";");

            List<String> ret = new List<String>();

            string[] cmdsReg = null;
            if (returnWithSemis)
            {
                // The lookbehind split keeps each ';' on its piece, so "A;B" gives "A;" and "B".
                // The plain split drops the separators. Empty pieces are skipped below.
                cmdsReg = Regex.Split(text, "(?<=[;])");
            }
            else
            {
                cmdsReg = text.Split(';');
            }
            for (int i = 0; i < cmdsReg.Length; i++)
            {
                if (cmdsReg[i] != null && cmdsReg[i] != "")
                {
                    // Only an exact "POS?" or "STA?" piece is lowercased. In the semicolon form
                    // that means only a final piece without its ';'.
                    if (cmdsReg[i] == "POS?" || cmdsReg[i] == "STA?")
                    {
                        cmdsReg[i] = cmdsReg[i].ToLower();
                    }
                    var val = 0;
                    var val2 = 0;
                    // With up to nine stages, a piece whose first character is not a digit gets
                    // the axis prefix, so "VEL5" on axis 1 becomes "1VEL5" and "2VEL5" is left as
                    // it is. With more stages, the first two characters are tested instead.
                    if ((myController.Stages.Count <= 9) && int.TryParse(cmdsReg[i].Substring(0, 1), out val) == false)
                    {
                        cmdsReg[i] = myController.ActiveStage.Axis + cmdsReg[i];
                    } else if ((myController.Stages.Count > 9) && int.TryParse(cmdsReg[i].Substring(0, 2), out val2) == false)
                    {
                        cmdsReg[i] = myController.ActiveStage.Axis + cmdsReg[i];
                    }
                    cmdsReg[i] = cmdsReg[i].TrimEnd('\r', '\n');
                    // Add percent sign prefix for certain controllers
                    if ((myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal)) && returnWithSemis)
                    {
                        cmdsReg[i] = "%" + cmdsReg[i];
                    }
                    ret.Add(cmdsReg[i]);
                }

            }

            // Require semicolon if returnWithSemis
            if (returnWithSemis && !ret[ret.Count - 1][ret[ret.Count - 1].Length - 1].Equals(';'))
            {
                ret[ret.Count - 1] = ret[ret.Count - 1] + ";";
            }

            // Some controllers don't accept semicolon
            if (returnWithSemis && (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-110", StringComparison.Ordinal) || myController.ActiveStage.FirmwareVersion.StartsWith("N", StringComparison.Ordinal)))
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    ret[i] = ret[i].Substring(0, ret[i].Length - 1);
                }

                return ret;
            }
            else
            {
                return ret;
            }



        }

        /// <summary>
        /// Clears the pending command list and the editor's text; nothing is sent to the
        /// controller.
        /// </summary>
        private void clear_pgm_Click(object sender, RoutedEventArgs e)
        {
            programCMDS = new List<string>();
        
            PGM_TextBox.Document.Blocks.Clear();
        }

        private void delete_pgm_Click(object sender, RoutedEventArgs e)
        {

            if (myController.OpMode == opStates.ACTIVE && pgmListBox.SelectedIndex > 0)
            {
                // ERA is sent with the selected program number, and only stored programs, index
                // above 0, can be erased.
                TransmitActiveStageCmd("ERA", pgmListBox.SelectedIndex.ToString());
                // currentPrograms has no entry for the new-program slot, so list entry n maps to
                // index n - 1. The erased program's entry stays, empty, so the others keep their place.
                currentPrograms[pgmListBox.SelectedIndex - 1] = "";
                PGM_TextBox.Document.Blocks.Clear();
                // Selection returns to the new-program entry, matching the text box cleared just
                // above.
                pgmListBox.SelectedIndex = 0;
            }
        }

    }
}
