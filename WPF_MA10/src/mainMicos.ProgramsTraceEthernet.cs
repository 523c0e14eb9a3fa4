/*
 * Loads stored controller programs into the program list and text box, runs trace capture and
 * download, opens and closes the Ethernet link to the controller, and routes tab changes to
 * per-tab setup. A program refresh uses a 40 ms timer to send one list request per program number,
 * then fills the combo box from settings_responses and reformats the selected program. A trace is
 * armed first, then downloaded with the usual polling timers stopped and a one-second timeout
 * timer running until parseTraceData shows the graph. The Ethernet methods swap the serial-port
 * controls for IP timers and undo this when the link closes or is found lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Configuration;
using SELNOVIA.Controller.MMC100;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using System.Windows.Threading;
using System.Threading;
using System.Net.NetworkInformation;



namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// </summary>
    public partial class mainMicos : Window
    {
        /// <summary>
        /// Reloads the text box only while the controller is active; the per-axis MMC110 flag picks
        /// which of the two program formats is parsed.
        /// </summary>
        private void pgmListBox_DropDownClosed(object sender, EventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                // Axes are numbered from 1 while the flag array is indexed from 0, so axis 1 reads
                // element 0.
                if (System.Convert.ToBoolean(mmc110_pgm_flag[myController.ActiveStage.Axis - 1]))
                {
                    populatePGMTextBox(true);
                }

                else
                {
                    populatePGMTextBox();
                }

            }

        }
        /// <summary>
        /// Clears the box first, so choosing "New Program" at index 0 leaves it empty.
        /// </summary>
        private void populatePGMTextBox(bool MMC110 = false)
        {
            this.PGM_TextBox.Document.Blocks.Clear();
            //We did not select 'New Program'
            if (this.pgmListBox.SelectedIndex > 0)
            {

                // Combo index 0 is "New Program", so combo index n shows currentPrograms[n - 1].
                String[] lines = null;

                //The Trim is very important, because the new lines will be counted as lines, and empty lines will be populated
                string package_string = currentPrograms[this.pgmListBox.SelectedIndex - 1].Trim();


                // Plain format: line breaks become ';' separators and each ';' piece is one
                // program line. Empty pieces left by the split are dropped by the output loop.
                if (!MMC110)
                {
                    //18 feb 2021 replace function for program parsing
                    package_string = package_string.Replace(System.Environment.NewLine, ";");
                    package_string = package_string.Replace(";;", ";");
                    package_string = package_string.Replace(System.Environment.NewLine, "").Replace("\r", "");

                    lines = package_string.Split(';');
                }
                else
                {
                    //Added 1 mar 2021
                    package_string = package_string.Replace(System.Environment.NewLine, ";");
                    package_string = package_string.Replace(";;", ";");
                    package_string = package_string.Replace(System.Environment.NewLine, "").Replace("\r", "");

                    // MMC110 format: lines are delimited by '#', and the first two characters of
                    // each piece are a prefix that is cut off.
                    lines = package_string.Split('#');

                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Example: a piece "12MOV5" becomes "MOV5"; a piece of two characters or
                        // fewer becomes empty and is skipped below.
                        if (lines[i].Length > 2)
                        {
                            lines[i] = lines[i].Substring(2);
                        }
                        else if (lines[i].Length < 3)
                        {
                            lines[i] = "";
                        }
                    }
                }


                // Keeps the first written line from starting with a newline.
                bool isFirst = true;

                //made aboslute 11 feb 2021
                if (myController.ActiveStage.FirmwareVersion.StartsWith("?", StringComparison.Ordinal) || (!myController.ActiveStage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal) && !myController.ActiveStage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal)))
                {
                    // Lines are written only for a firmware string starting with "?" or with
                    // neither prefix; for the other two families the box stays cleared.
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Skips null, empty and bare newline pieces so no blank lines appear
                        // between program lines.
                        if (lines[i] != null && lines[i] != "" && lines[i] != "\n" && lines[i] != System.Environment.NewLine)
                        {
                            if (isFirst)
                            {
                                this.PGM_TextBox.AppendText(lines[i].Trim());
                                isFirst = false;
                            }
                            else
                            {
                                this.PGM_TextBox.AppendText("\n" + lines[i].Trim());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The refresh does nothing unless the controller is active, so no list requests go to a
        /// disconnected or initializing port.
        /// </summary>
        private void rfrsh_pgms_Click(object sender, RoutedEventArgs e)
        {

            if (myController.OpMode == opStates.ACTIVE)
            {
                refresh_action();

            }
        }
        /// <summary>
        /// programNumber is captured by the tick lambda, so it keeps counting across ticks for this
        /// one refresh.
        /// </summary>
        private void refresh_action()
        {
            int programNumber = 1;
            // Drops queued commands so only the list requests below go out during the refresh.
            MsgQue.Clear();
            //Disable system query timers and all required timers
            //timer to get repetitive responses from controller, each controller response
            //will be added to the responses list and sent to downloader and be printed
            stopAllTimers();
            // A fresh list is assigned here; populatePGMList reads this list as the program texts,
            // one entry per program.
            settings_responses = new List<string>();
            settingsUploading = true;

            var programListTimer = new System.Windows.Threading.DispatcherTimer();
            // One list request every 40 ms. Example: if MAX_PROGRAMS were 3, ticks 1–3 send
            // requests for programs 1, 2 and 3 and tick 4 finishes, about 160 ms in all.
            programListTimer.Interval = TimeSpan.FromMilliseconds(40);
            programListTimer.Tick += (sender, e) =>
            {

                // Reaching MAX_PROGRAMS + 1 means every program number has been requested, so the
                // list is built and normal polling resumes.
                if (programNumber == (MAX_PROGRAMS + 1))
                {

                    programListTimer.Stop();
                    programNumber = 1;

                    //Parse and add the data to comoBox 
                    populatePGMList();

                    // Blocks the UI thread for 100 ms before the polling timers restart.
                    System.Threading.Thread.Sleep(100);
                    resumeAllTimers();
                    TransmitCommand("0cer", false);
                    TransmitActiveStageRequest("VER", false);
                    // Cleared only after the list is built and the follow-up requests are queued.
                    settingsUploading = false;

                    if (System.Convert.ToBoolean(mmc110_pgm_flag[myController.ActiveStage.Axis - 1]))
                    {
                        populatePGMTextBox(true);
                    }

                    else
                    {
                        populatePGMTextBox();
                    }

                    // Re-enables the button that was disabled when this timer started, so a second
                    // refresh cannot overlap this one.
                    this.rfrsh_pgms.IsEnabled = true;

                }
                else
                {
                    try
                    {
                        // Clears the queue each tick so only this program's list request is sent.
                        MsgQue.Clear();
                        // The catch lets the counter advance whatever goes wrong below, so the
                        // refresh always ends.
                        if (myController.ActiveStage.FirmwareVersion.StartsWith("?", StringComparison.Ordinal) || (!myController.ActiveStage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal) && !myController.ActiveStage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal)))
                        {
                            // Only the standard firmware families get a list request; for the
                            // others the tick just advances the counter.
                            TransmitActiveStageCmd("LST" + programNumber, false);
                        }
                        
                    }
                    catch { }

                    // Advances even when the send is skipped or throws, so the end condition is
                    // always reached.
                    programNumber = programNumber + 1;
                }

            };

            programListTimer.Start();
            // Prevents a second refresh from starting another timer before this one ends.
            rfrsh_pgms.IsEnabled = false;

        }
        /// <summary>
        /// Builds the combo box from the collected responses: entry 0 is "New Program", then one
        /// "Program n" per response.
        /// </summary>
        private void populatePGMList()
        {
            // Both names now refer to the same list, so trimming currentPrograms below rewrites
            // the entries of settings_responses too.
            currentPrograms = settings_responses;
            //Clear previous list
            int prevIndex = this.pgmListBox.SelectedIndex;
            // The previous index is read before clearing, because Items.Clear resets the
            // selection.
            this.pgmListBox.Items.Clear();

            //Add new program
            ComboBoxItem p = new ComboBoxItem();
            p.Content = "New Program";
            this.pgmListBox.Items.Add(p);

            try
            {
                //Remove check bits
                for (int i = 0; i < currentPrograms.Count; i++)
                {
                    // Drops the last six characters of each response before it is shown. A
                    // response shorter than six throws, and the catch ends the loop, so later
                    // programs get no combo item.
                    currentPrograms[i] = settings_responses[i].Remove(settings_responses[i].Length - 6);

                    //Programs
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = "Program " + (i + 1);
                    this.pgmListBox.Items.Add(cbi);
                }
            }
            catch { }

            // A previous selection other than "New Program" is restored by index; -1 (nothing
            // selected) stays -1.
            if(prevIndex != 0)
            {
                this.pgmListBox.SelectedIndex = prevIndex;
            }
            else
            {
                // With three programs the items are New Program, Program 1, Program 2, Program 3,
                // so index 3 is the last program.
                this.pgmListBox.SelectedIndex = currentPrograms.Count; //Select the last item
            }

            // currentPrograms keeps the filled list while the next refresh collects into a new
            // one.
            settings_responses = new List<string>();
        }
        /// <summary>
        /// Stops the two timers that send routine status and position requests, so their replies do
        /// not mix with list or trace data.
        /// </summary>
        private void stopAllTimers()
        {
            tmrSystemUpdate.Stop();
            tmrRequestPosition.Stop();
        }
        /// <summary>
        /// Position polling restarts before the system update timer; both must be stopped again
        /// before the next upload.
        /// </summary>
        private void resumeAllTimers()
        {
            tmrRequestPosition.Start();
            tmrSystemUpdate.Start();
        }
        /// <summary>
        /// Arms a trace on the active stage; the samples are read later by Download_Trace_Click
        /// once a move has run.
        /// </summary>
        private void Trace_Click(object sender, RoutedEventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                {
                    this.Tracer.Content = "Execute Move to complete trace";
                    Tracer.Foreground = new SolidColorBrush(Colors.Black);
                    Tracer.IsEnabled = false;
                    // The download button is enabled only after a trace has been armed.
                    Download_Trace.IsEnabled = true;
                    //This command is necessary for trace to start in same sequence as Stringbuilder. Otherwise trace gets confused and only ends prematurely without getting any trace


                    if (startingPos.Text == "Current" || startingPos.Text == null)
                    {
                        // With "Current" the start field is sent empty after the trailing comma,
                        // e.g. "TRA1000,500," for 1000 samples at 500.
                        TransmitActiveStageCmd("TRA" + SamplesNumber.Text + "," + samplingFreq.Text + ",", false);
                    }
                    else
                        TransmitActiveStageCmd("TRA" + SamplesNumber.Text + "," + samplingFreq.Text + "," + startingPos.Text, false);



                }

            }
        }

        /// <summary>
        /// The download is refused while the status byte equals 32: Convert.ToString with base 2
        /// gives no leading zeros, so "100000" matches only that value.
        /// </summary>
        private void Download_Trace_Click (object sender, RoutedEventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE && Convert.ToString(myController.ActiveStage.SystemStatusByte, 2) != "100000")
            {
                stopAllTimers();//stop all timers so no other message takes away information from the queue
                MsgQue.Clear(); //Empty whatever commands are usually sent

                // parseTraceData only handles data while this flag is set, so trace data that
                // arrives after a timeout is ignored.
                tracing = true;
                TransmitActiveStageRequest("DAT", false);
                this.Download_Trace.Content = "Loading Trace Data, Please Wait";
                this.Tracer.Content = "Trace may take up to 1 minute";
                Download_Trace.Foreground = new SolidColorBrush(Colors.Black);
                Download_Trace.IsEnabled = false;
                // A new one-second timer is made for each download; its ticks are counted against
                // TRACE_TIMEOUT.
                traceTimeout = new System.Windows.Threading.DispatcherTimer();
                traceTimeout.Interval = TimeSpan.FromSeconds(1);
                traceTimeout.Tick += new EventHandler(traceTimeout_Tick);
                // Resets the count so each download gets the full timeout, about TRACE_TIMEOUT
                // seconds.
                ticks = 0;
                traceTimeout.Start();
            }
        }


        /// <summary>
        /// When no data has arrived in time, puts the trace buttons back to their idle labels and
        /// colors and restarts polling, as parseTraceData does after a good trace.
        /// </summary>
        private void traceTimeout_Tick(object sender, EventArgs e)
        {
            if (ticks >= TRACE_TIMEOUT)
            {
                //Timeout
                traceTimeout.Stop();
                // Clearing the flag makes later trace data be ignored by parseTraceData.
                tracing = false;
                Download_Trace.IsEnabled = false;
                Tracer.IsEnabled = true;
                Download_Trace.Foreground = new SolidColorBrush(Colors.White);
                Tracer.Foreground = new SolidColorBrush(Colors.White);
                Tracer.Content = "Setup Trace";
                Download_Trace.Content = "Display Data";
                resumeAllTimers();
                System.Windows.MessageBox.Show("TRACE FAILED, NO DATA RECEIVED", "Error");



            }
            else
                ticks++;
        }

        /// <summary>
        /// Splits trace text into three value series and shows them in a new graph window, then
        /// restores the trace buttons and polling.
        /// </summary>
        private void parseTraceData(String msg)
        {
            TraceCalcValues = new List<double>();
            TraceEncValues = new List<double>();
            TraceDACValues = new List<double>();
            String[] numbers = null;

            //Add Formatting for negaitve numbers
            System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
            // Sets '-' as the negative sign used when parsing, so values such as "-30" read as
            // negative.
            provider.NegativeSign = "-";

            if (msg != null && tracing)
            {
                // Each sample is delimited by '#'. The calculated, encoder and DAC values are
                // taken from space-separated fields 2, 4 and 6, so a sample needs seven fields. An
                // unreadable value repeats the one before it, or is 0 in the first sample.
                numbers = msg.Split('#');
                for (int i = 0; i < numbers.Length; i++)
                {
                    Console.WriteLine(numbers[i]);
                    // Example: a sample "a b 1.5 c 200 d -30" gives 1.5 calculated, 200 encoder
                    // and -30 DAC.
                    String[] groups = numbers[i].Split(' ');

                    // Shorter samples, such as empty pieces from a leading or trailing '#', are
                    // skipped. Every accepted sample adds exactly one value to each of the three
                    // lists, so they always have equal length.
                    if (groups.Length >= 7)
                    {
                        try
                        {
                            TraceCalcValues.Add(Convert.ToDouble(numbers[i].Split(' ')[2].Trim(), provider));
                        }
                        catch (Exception ex)
                        {
                            Console.Write(ex.ToString());
                            TraceCalcValues.Add(TraceCalcValues.LastOrDefault());
                        }

                        try
                        {
                            TraceEncValues.Add(Convert.ToDouble(numbers[i].Split(' ')[4].Trim(), provider));
                        }
                        catch (Exception ex)
                        {
                            Console.Write(ex.ToString());
                            TraceEncValues.Add(TraceEncValues.LastOrDefault());
                        }

                        try
                        {
                            TraceDACValues.Add(Convert.ToDouble(numbers[i].Split(' ')[6].Trim(), provider));
                        }
                        catch (Exception ex)
                        {
                            Console.Write(ex.ToString());
                            TraceDACValues.Add(TraceDACValues.LastOrDefault());
                        }
                    }

                }

                // The three lists are handed to the graph window itself, not copied.
                tracegraph = new GraphWindow(true);

                tracegraph.TraceTheoretical = TraceCalcValues;
                tracegraph.TraceEncoder = TraceEncValues;
                tracegraph.TraceDAC = TraceDACValues;



                for (int i = 0; i < tracegraph.TraceTheoretical.Count; i++)
                {

                    tracegraph.TraceTheoretical[i] = tracegraph.TraceTheoretical[i];
                    tracegraph.TraceEncoder[i] = tracegraph.TraceEncoder[i];
                    tracegraph.TraceDAC[i] = tracegraph.TraceDAC[i];
                    
                   
                }
                
                // Display setup runs after all three series are assigned and before the window is
                // shown.
                tracegraph.iniTraceDisplay();

                tracegraph.Show();
                Download_Trace.IsEnabled = false;
                Tracer.IsEnabled = true;
                Download_Trace.Foreground = new SolidColorBrush(Colors.White);
                Tracer.Foreground = new SolidColorBrush(Colors.White);
                Tracer.Content = "Setup Trace";
                Download_Trace.Content = "Display Data";
                tracing = false;
                // Polling stopped by Download_Trace_Click restarts only here or on timeout.
                resumeAllTimers();




            }

        }

        /// <summary>
        /// Toggles the Ethernet link: closes it when open, otherwise opens it. Nothing happens
        /// while a serial connection is up or with no address.
        /// </summary>
        private void IP_Connect(string IP_Input)
        {
            if (COM_Connected || IP_Input == null)
            {
            }
            else
            {
                if (myPort.IS_IP_OPEN()) //check to see if the IP connection is already open
                {
                    //Stop IP Communication
                    stop_All_IP();
                }
                else //IP connection is closed, we need to open it
                {

                    // Clears stages and tree items left from an earlier connection and sets the
                    // version query pending, so axes are found again on the new link.
                    if (myController.Stages.Count > 0)
                    {
                        myController.ClearStages(AxisVals);
                        myController.Stages.Clear();
                        tvDevices.Items.Clear();
                        axisVersionQueryPending = true;
                    }
                    bool connectionmade = myPort.IP_OPEN(IP_Input);
                    // Labels and serial controls are updated from the open result before any IP
                    // timer is started.
                    UpdateIPLabels(connectionmade);
                    if (connectionmade)
                    {

                        StartIpTimers();

                        // Timers start only on a successful open; on failure the labels show the
                        // port as closed.
                        iniTmrSendQueue();
                    }




                }
            }
        }
        /// <summary>
        /// Switches from serial-port polling to IP operation: stops scanning serial ports, starts
        /// IP receive, system querying and link-loss checking.
        /// </summary>
        private void StartIpTimers()
        {
            //Stop Serial Port Timer
            tmrQueryAvailableSerialPorts.IsEnabled = false;
            myPort.Ini_IP_Receive();
            iniTmrQuerySystem();
            ini_tmr_ip_loss();
        }
        /// <summary>
        /// Reflects the link state: while connected the serial open button and port list are
        /// disabled; on disconnect they are enabled and known stages are dropped.
        /// </summary>
        private void UpdateIPLabels(bool connected)
        {
            if (connected)
            {
                this.lblComStatus.Content = "Connected";
                BrushConverter bc = new BrushConverter();
                this.rectComStatus.Fill = (Brush)bc.ConvertFrom("#F5066C10");
                this.Ethernet_Open.Content = "Close Ethernet";
                this.btnComOpen.IsEnabled = false;
                this.cbAvailableSerialPorts.IsEnabled = false;

            }
            else
            {
                this.lblComStatus.Content = "Port Closed";
                BrushConverter bc = new BrushConverter();
                this.rectComStatus.Fill = (Brush)bc.ConvertFrom("#FF1E4389");
                this.Ethernet_Open.Content = "Open Ethernet";
                this.btnComOpen.IsEnabled = true;
                this.cbAvailableSerialPorts.IsEnabled = true;

                if (myController.Stages.Count > 0)
                {
                    myController.ClearStages(AxisVals);
                    myController.Stages.Clear();
                    tvDevices.Items.Clear();
                    axisVersionQueryPending = true;
                    // Status byte shown as 0 once no stage is left.
                    updateByteStatus(0);
                }

            }
        }

        //run this as a Timer
        //Checks Continously if IP Communciation was lost
        private void ini_tmr_ip_loss()
        {
            tmr_ip_loss = new System.Windows.Threading.DispatcherTimer();
            //Tell the timer what to do. 
            tmr_ip_loss.Interval = TimeSpan.FromMilliseconds(1); //Timer Checks Every X milliseconds
            tmr_ip_loss.Tick += new EventHandler(ip_loss_Tick);
            tmr_ip_loss.IsEnabled = true;
        }
        /// <summary>
        /// Closes everything down as soon as the port reports the IP link is no longer open.
        /// </summary>
        public void ip_loss_Tick(object sender, EventArgs e)
        {
            if (!myPort.IS_IP_OPEN())
            {
                stop_All_IP();
            }
        }

        /// <summary>
        /// Tears down the IP session and returns the window to serial-port scanning.
        /// </summary>
        private void stop_All_IP()
        {
            UpdateIPLabels(false);
            // Stopped first so this tick does not call stop_All_IP again while the link stays
            // closed.
            tmr_ip_loss.Stop();
            // As when the serial port closes: no axes until the next discovery.
            myController.OpMode = opStates.SYSTEM_INITIALIZATION;
            // tmrQuerySystem is created by iniTmrQuerySystem, so it can be null if no connection
            // was ever opened.
            if (tmrQuerySystem != null)
            {
                tmrQuerySystem.IsEnabled = false;
            }
            tmrSystemUpdate.IsEnabled = false;
            tmrRequestPosition.IsEnabled = false;
            lblDisplayStatusMessaage.Visibility = System.Windows.Visibility.Hidden;
            lblDisplayStatusMessaage.Opacity = 0;
            // The port is closed only after the polling timers are disabled, so they send nothing
            // to a closed link.
            myPort.IP_CLOSE();
            iniTimerQueryAvailableSerialPorts();
            enableQueryAvailablePorts();
            // The send queue timer is disabled last.
            tmrSendQueue.IsEnabled = false;

        }

        /// <summary>
        /// The button closes an open link; otherwise it asks for an address in a modal dialog.
        /// </summary>
        private void Ethernet_Open_Click(object sender, RoutedEventArgs e)
        {
            if (myPort.IS_IP_OPEN())
            {
                stop_All_IP();
            }
            else
            {
                ipWindow = new IP_Config();
                ipWindow.Owner = this;
                ipWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner; //Relative to parent

                // ShowDialog returns null or false when the dialog is cancelled; GetValueOrDefault
                // turns both into false, so only a confirmed dialog connects.
                if (ipWindow.ShowDialog().GetValueOrDefault())
                {

                    IP_Connect(ipWindow.ip);
                }
            }

        }

        private void TcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = (TabControl)sender;
            // SelectionChanged is a routed event that also bubbles up from combo and list boxes
            // inside the tabs; only events raised by the tab control itself are handled.
            if (e.OriginalSource == sender)
            {
                if (tabControl.SelectedItem != null)
                {
                    // The header text chooses the handler, so these strings must match the tab
                    // headers exactly.
                    String tabname = ((TabItem)tabControl.SelectedItem).Header.ToString();
                    Console.Write("Tab Switched. ");
                    Console.WriteLine("This Tab is " + tabname);

                    if (tabname == "Commands")
                    {
                        tabCommand_Clicked();
                    }
                    if (tabname == "Motion")
                    {
                        tabMotion_Clicked();
                    }
                    if (tabname == "Program Creator")
                    {
                        tabProgramCreator_Clicked();
                    }
                    if (tabname == "System")
                    {
                        tabSystem_Clicked();
                    }
                    if (tabname == "Configuration")
                    {
                        tabConfiguration_Clicked();
                    }
                }
            }
        }

        /// <summary>
        /// Don't touch these methods unless you are going to implement new commands
        /// 
        /// </summary>

        #region Motion Tab On or Off, Acc, Vel, Del and Button Toggles
        private void tabMotion_Clicked()
        {
            // Sends a version request, locks the tab headers and stops polling while motion
            // settings are read; tabTimeout releases the lock if replies stop coming.
            tab_name = "Motion";
            if (myController.OpMode == opStates.ACTIVE)
            {
                mcMMC101 stage = myController.ActiveStage;
                TransmitActiveStageRequest("VER", false);
                lock_tab_header();
                stopAllTimers();
                tabbing = true;
                Thread.Sleep(50);
                btINI.Focusable = false;
                btINI.IsHitTestVisible = false;
                btINI.Opacity = .5;
                // The INI button is made usable only when the firmware string starts with "N";
                // otherwise it stays dimmed and ignores clicks.
                if (stage.FirmwareVersion.Substring(0,1) == "N")
                {
                    btINI.Focusable = true;
                    btINI.IsHitTestVisible = true;
                    btINI.Opacity = 1;
                }

                rbMOTe.Focusable = true;
                rbMOTe.IsHitTestVisible = true;
                rbMOTd.Focusable = true;
                rbMOTd.IsHitTestVisible = true;
                rbMOTd.Opacity = 1;
                rbMOTe.Opacity = 1;




                // A MotorOn value of 0 selects the disabled radio button; any other value selects
                // enabled.
                if (stage.MotorOn == 0) //Log indcator that coutner is on
                {
                    rbMOTe.IsChecked = false;
                    rbMOTd.IsChecked = true;
                }
                else
                {
                    rbMOTe.IsChecked = true;
                    rbMOTd.IsChecked = false;
                }

                //necessary so that motion tab can run mot command
                if (stage.FirmwareVersion.StartsWith("?", StringComparison.Ordinal) || (!stage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal) && !stage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal)))
                {
                    TransmitActiveStageRequest("VEL", false);
                    TransmitActiveStageRequest("ACC", false);
                    TransmitActiveStageRequest("DEC", false);
                    TransmitActiveStageRequest("MOT", false);
                    // Five requests: the version request above plus these four.
                    num_of_commands = 5;
                }

                // A new tab timer is created each time the Motion tab is opened, with its tick
                // count reset to 0.
                tabTimeout = new System.Windows.Threading.DispatcherTimer();
                tabTimeout.Interval = TimeSpan.FromMilliseconds(50); //each connection, should never be more than 1 s, timeout - 20 is 1 s
                tabTimeout.Tick += new EventHandler(tabTimeout_Tick);
                tab_ticks = 0;
                tabTimeout.Start();
            }
        }




        /// <summary>
        /// Counts 50 ms ticks and, once TAB_TIMEOUT is reached, ends the tab-loading state, unlocks
        /// the headers and restarts polling.
        /// </summary>
        private void tabTimeout_Tick(object sender, EventArgs e)
        {
            // Ticks are 50 ms apart, so the tab is released after about TAB_TIMEOUT × 50 ms.
            if (tab_ticks >= TAB_TIMEOUT)
            {
                //Timeout
                tabTimeout.Stop();
                tabbing = false;
                unlock_tab_header();
                resumeAllTimers();
                Console.WriteLine("No Data Received");
            }
            else
                tab_ticks++;
        }




        #endregion

    }

}
