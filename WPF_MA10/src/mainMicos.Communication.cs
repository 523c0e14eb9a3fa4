/*
 * Drives communication with the motion controller from the main window, using WPF DispatcherTimers
 * that run controller discovery, poll status and position, drain an outgoing message queue and
 * replay a six-step command loop. TransmitCommand wraps outgoing text in an mcMessage and enqueues
 * it in MsgQue. tmrSendQueue_Elapsed takes at most one message per tick and hands it to
 * sendMessage, which writes it to myPort under the message's axis. Text arriving from myPort is
 * posted to the window's dispatcher and handled by hndlMsg, which also completes trace, VER-check
 * and tab query sequences. respComOpen clears old stages and starts discovery through
 * tmrQuerySystem, and a successful discovery starts position polling; apart from the send timer,
 * each timer built here starts disabled and is enabled later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;

using SELNOVIA.Controller.MMC100;
using SELNOVIA.COMM;


using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Geared;
using LiveCharts.Wpf;
using System.Diagnostics;
using System.Threading;


using System.Net.Sockets;


using System.Security.Cryptography;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;


namespace WPF_MA10   //=================================================================================
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// </summary>

    public partial class mainMicos : Window

    {
        #region "Update Stage and Serial Port Timers"

        /// <summary>
        /// Runs only while the controller is ACTIVE. suState is compared before it is incremented,
        /// so after turnOnRequestSystemStatus resets it to 0, ticks one to five post
        /// eventUpdateByteStatus (suState 0 through 4). The sixth tick sees 5, queues a status
        /// request for the active stage and sets suState back to 0. At a 100 ms delay that is one
        /// STA request every 600 ms.
        /// </summary>
        private void tmrSystemUpdate_Elapsed(object sender, EventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                if (suState++ > 4)
                {
                    TransmitActiveStageRequest("STA", false);
                    suState = 0;

                }
                else
                {
                    this.Dispatcher.BeginInvoke(eventUpdateByteStatus);
                }
            }
        }
        /// <summary>
        /// Has no effect unless the controller is ACTIVE. Resetting suState restarts the six-tick
        /// cycle, so the first STA request is queued on the sixth tick at the new delay;
        /// tmrSystemUpdate must already exist.
        /// </summary>
        public void turnOnRequestSystemStatus(int delay)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                suState = 0;
                tmrSystemUpdate.Interval = TimeSpan.FromMilliseconds(delay);
                tmrSystemUpdate.IsEnabled = true;
            }
        }

        /// <summary>
        /// Resets both this window's and the controller's discovery states, so every open starts
        /// discovery from the beginning. tmrQuerySystem must already exist from
        /// constructTmrQuerySystem.
        /// </summary>
        public void iniTmrQuerySystem() // INITIALIZE TIMER
        {
            qsState = 0;
            qsSubState = 0;
            myController.DiscoveryState = 0;
            myController.DiscoverySubState = 0;
            tmrQuerySystem.IsEnabled = true;

        }
        /// <summary>
        /// Builds tmrQuerySystem disabled, with the QUERY_SYSTEM_TIME interval and its tick
        /// handler; iniTmrQuerySystem only enables the existing timer, so this must run first.
        /// </summary>
        public void constructTmrQuerySystem() // CONSTRUCT TIMER
        {
            tmrQuerySystem = new System.Windows.Threading.DispatcherTimer();
            tmrQuerySystem.Interval = TimeSpan.FromMilliseconds(QUERY_SYSTEM_TIME);
            tmrQuerySystem.Tick += new EventHandler(tmrQuerySystem_Elapsed);
            tmrQuerySystem.IsEnabled = false;
        }

        /// <summary>
        /// Each tick asks the controller for one discovery step and acts on the returned code: 0
        /// and 1 keep polling, 2 moves the controller's discovery counters, 3 ends discovery as
        /// failed, and any other value ends it as a success. updateDiscoveryStatusBar runs after
        /// every outcome, including the tick that stops the timer.
        /// </summary>
        private void tmrQuerySystem_Elapsed(object sender, EventArgs e)
        {
            switch (myController.querySystem())
            {
                case 0:
                    // Code 0 restores the progress bar but leaves the timer running for further
                    // steps.
                    restoreProgressBar();
                    break;
                case 1:
                    break;
                case 2:
                    myController.DiscoveryState = 19;
                    myController.DiscoverySubState = 19;
                    break;
                case 3:
                    // Failure: polling stops and the device is marked invalid. The serial cleanup
                    // below also clears DeviceQuerySuccess, so the next
                    // populateAvailableSerialPorts selects the first listed port instead of the
                    // saved one.
                    tmrQuerySystem.IsEnabled = false;

                    myPort.IsValidDevice = false;

                    if (myPort.IsOpen) // SERIAL
                    {
                        myPort.IsDiscovery = false;

                        COM_Connected = false;
                        Properties.Settings.Default.DeviceQuerySuccess = false;
                        lblDisplayStatusMessaage.Visibility = System.Windows.Visibility.Hidden;
                        lblDisplayStatusMessaage.Opacity = 0;

                        myPort.Close();
                    }

                    break;
                // Success: discovery mode ends and the device is marked valid before the timer
                // hands over to position requests.
                default:
                    myPort.IsDiscovery = false;
                    myPort.IsValidDevice = true;

                    // The IP link is checked first. PortName is then stored as the literal
                    // "Ethernet", so populateAvailableSerialPorts finds no serial port by that
                    // name to preselect.
                    if (myPort.IS_IP_OPEN()) // ETHERNET
                    {
                        Properties.Settings.Default.PortName = "Ethernet";
                        turnOnRequestPosition(POSITION_REQUEST_DELAY_NORMAL);
                    }
                    else
                    {
                        // Serial stores the real port name for the next preselection and polls
                        // position at the rapid delay; COM_Connected is set only on this path.
                        Properties.Settings.Default.PortName = myPort.PortName;

                        COM_Connected = true;

                        turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
                    }


                    Properties.Settings.Default.DeviceQuerySuccess = true;
                    // eventUpdateStage is posted to the dispatcher, so it runs after this tick
                    // handler returns.
                    this.Dispatcher.BeginInvoke(eventUpdateStage);

                    tmrQuerySystem.IsEnabled = false;

                    tmrHideProgressBar.IsEnabled = true;

                    // Clearing CommACKNAK starts the STA send count used by tmrSendQueue_Elapsed
                    // at zero for the new connection.
                    CommACKNAK = 0;
                    break;
            }

            updateDiscoveryStatusBar();
        }

        /// <summary>
        /// Replaces MsgQue with a new empty queue, dropping anything still pending, and starts a
        /// new enabled send timer. The interval depends on the transport open at call time:
        /// QueueSendTimer for an open serial port, otherwise QueueSendTimerETH for an open IP link.
        /// With neither open, the new timer keeps its default interval.
        /// </summary>
        public void iniTmrSendQueue() // INITIALIZE TIMER
        {
            sqState = 0;

            MsgQue = new Queue<mcMessage>(); // Queue<mcMessage>
            tmrSendQueue = new System.Windows.Threading.DispatcherTimer();
            if(myPort.IsOpen)
                tmrSendQueue.Interval = TimeSpan.FromMilliseconds(QueueSendTimer);
            else if (myPort.IS_IP_OPEN())
                 //timer had to be changed for ethernet because otherwise it would send too many packages then terminate the connection
                tmrSendQueue.Interval = TimeSpan.FromMilliseconds(QueueSendTimerETH);

            tmrSendQueue.Tick += new EventHandler(tmrSendQueue_Elapsed);
            tmrSendQueue.IsEnabled = true;
        }

        /// <summary>
        /// Sends at most one queued message per tick. myMsg is the last message taken from the
        /// queue, and its Delay is the number of ticks to wait before the next dequeue. An ERR sent
        /// over serial keeps Delay 4, so the next four ticks only count it down to 0 and the fifth
        /// dequeues the next message. While the queue is empty nothing happens, and a pending Delay
        /// is not counted down.
        /// </summary>
        private void tmrSendQueue_Elapsed(object sender, EventArgs e)
        {
            if (MsgQue.Count > 0)
            {
                if (myMsg != null)
                {
                    if (myMsg.Delay == 0)
                    {
                        myMsg = MsgQue.Dequeue();
                        // Messages whose Valid is false are dequeued and dropped without being
                        // sent, but they still become myMsg.
                        if (myMsg.Valid == true)
                        {
                            // sends messages to the device if there are any in the TransmitCommand queue

                            sendMessage(myMsg);
                            if (myMsg.Command == "STA") // byte status
                            {
                                if (Properties.Settings.Default.DisplaySystemStatusInTerminal == true)
                                {
                                    tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");

                                }
                                // During homing or over Ethernet the STA count is held at 0, so
                                // the checks below never close the connection.
                                if ((homeActive == true) || myPort.IS_IP_OPEN())
                                    CommACKNAK = 0;
                                else
                                {
                                    // On the fourth STA send in a row with the firmware still "?",
                                    // the queue is cleared and a VER request queued, and checking
                                    // opens a window timed by checkingTimeout at 50 ms. hndlMsg
                                    // stops that timer if any message arrives while checking is
                                    // set.
                                    if ((CommACKNAK == 3) && (myController.ActiveStage.FirmwareVersion == "?"))
                                    {
                                        MsgQue.Clear();
                                        checking = true;
                                        TransmitActiveStageRequest("VER", false);
                                        checkingTimeout = new System.Windows.Threading.DispatcherTimer();
                                        checkingTimeout.Interval = TimeSpan.FromMilliseconds(50);
                                        checkingTimeout.Tick += new EventHandler(checkingTimeout_Tick);
                                        checking_ticks = 0;
                                        checkingTimeout.Start();
                                    }

                                    // CommACKNAK is compared before it is incremented, so the
                                    // sixth STA send since the last reset (count 5) trips it.
                                    // Firmware starting with MMC-E or NanoDrive_E keeps the port
                                    // open; for others the open/close handler runs, the closed
                                    // state is shown and the port list is refreshed. The count
                                    // returns to 0 in both cases.
                                    if (CommACKNAK++ > 4)
                                    {
                                        if((!myController.ActiveStage.FirmwareVersion.StartsWith("MMC-E", StringComparison.Ordinal)) && (!myController.ActiveStage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal)))
                                        {
                                            btnComOpen_Click(null, null); // Close Port
                                            respComClosed();
                                            populateAvailableSerialPorts();
                                        }
                                        CommACKNAK = 0;
                                    }
                                }
                            }
                            else if (myMsg.Command == "MOT")
                            {
                                // Only a literal "0" or "1" updates MotorOn; a "?" query or any
                                // other data leaves it unchanged.
                                if (!myMsg.Data.Equals("?") && (myMsg.Data.Equals("0") || myMsg.Data.Equals("1")))
                                    myController.ActiveStage.MotorOn = Convert.ToInt32(myMsg.Data);

                                Console.WriteLine("MotorBeyond: "+myController.ActiveStage.MotorOn);
                                Console.WriteLine("mmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmmm: " + myMsg.Data);
                                if (Properties.Settings.Default.DisplayMotorOnInTerminal == true)
                                {
                                    tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");

                                }
                            }
                            else if (myMsg.Command == "POS") // request position
                            {
                                if (Properties.Settings.Default.DisplayPositionInTerminal == true)
                                {
                                    tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");
                                }
                            }
                            else
                            {
                                // Other commands are echoed only when no settings upload is
                                // running, the Command tab is showing and commandVER is clear;
                                // outside the Command tab they go to the console instead.
                                if(!settingsUploading && tab_name == "Command" && !commandVER)
                                {
                                    tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");

                                }

                                if(tab_name != "Command")
                                {
                                    Console.WriteLine(myMsg.Axis + myMsg.Command + myMsg.Data);
                                }
                           
                            }
                        }
                    }
                    else
                        myMsg.Delay--;
                }
                else
                {
                    // This branch runs while myMsg is null, as for the first message, and sends
                    // without any Delay wait; once myMsg is set, later ticks take the Delay branch
                    // above. Its STA check has no homing, Ethernet, firmware or VER handling, and
                    // MOT data does not update MotorOn here.
                    myMsg = MsgQue.Dequeue();
                    if (myMsg.Valid == true)
                    {
                        sendMessage(myMsg);
                        if (myMsg.Command == "STA")
                        {
                            if (Properties.Settings.Default.DisplaySystemStatusInTerminal == true)
                            {
                                tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");

                            }
                            if (CommACKNAK++ > 4)
                            {
                                btnComOpen_Click(null, null); // Close Port
                                respComClosed();
                                populateAvailableSerialPorts();
                            }
                        }
                        else if (myMsg.Command == "POS")
                        {
                            if (Properties.Settings.Default.DisplayPositionInTerminal == true)
                            {
                                tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");
                            }
                        }
                        else if (myMsg.Command == "MOT")
                        {
                            if (Properties.Settings.Default.DisplayMotorOnInTerminal == true)
                            {
                                tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");
                            }
                        }
                        else
                        {
                            tbTermRaw.AppendText("-> " + myMsg.Axis + myMsg.Command + myMsg.Data + "\r\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts 50 ms ticks while checking is set. Ticks one to five raise checking_ticks to 5,
        /// and the sixth tick stops the timer, clears checking and calls resumeAllTimers, about 300
        /// ms after the VER request was queued.
        /// </summary>
        private void checkingTimeout_Tick(object sender, EventArgs e)
        {
            if (checking_ticks >= 5)
            {
                checkingTimeout.Stop();
                checking = false;
                resumeAllTimers();
            }
            else
            {
                checking_ticks++;
            }
        }

        /// <summary>
        /// Builds the position poll timer disabled at the normal delay; turnOnRequestPosition
        /// enables it and picks the delay. rpDelayCount starts at 2 here, as in
        /// turnOnRequestPosition.
        /// </summary>
        public void iniTmrRequestPosition() // INITIALIZE TIMER
        {
            tmrRequestPosition = new System.Windows.Threading.DispatcherTimer();
            tmrRequestPosition.Interval = TimeSpan.FromMilliseconds(POSITION_REQUEST_DELAY_NORMAL);
            tmrRequestPosition.Tick += new EventHandler(tmrRequestPosition_Elapsed);
            tmrRequestPosition.IsEnabled = false;

            rpDelayCount = 2;
        }

        /// <summary>
        /// Each ACTIVE tick queues a POS request for the active stage. When the last known status
        /// byte has the STATUS_BYTE_IS_MOVING bit, eventRequestPosition is posted and the interval
        /// switches to the rapid delay, which changes again only through turnOnRequestPosition. Any
        /// exception is traced and swallowed, so the timer keeps ticking.
        /// </summary>
        private void tmrRequestPosition_Elapsed(object sender, EventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                try
                {
                    TransmitActiveStageRequest("POS", false);

                    if ((myController.ActiveStage.SystemStatusByte & STATUS_BYTE_IS_MOVING) != 0)
                    {
                        this.Dispatcher.BeginInvoke(eventRequestPosition);

                        tmrRequestPosition.Interval = TimeSpan.FromMilliseconds(POSITION_REQUEST_DELAY_RAPID);
                    }
                }
                catch
                {
                    Trace.WriteLine("Error in Request Position Timer");
                }
            }
        }
        /// <summary>
        /// Resets the theoretical position box to white, replacing the LightSteelBlue that
        /// turnOnRequestPosition sets.
        /// </summary>
        private void hndlRequestPosition()
        {
            tbMovePosTheoretical.Background = Brushes.White;
            
        }

        /// <summary>
        /// Only acts in ACTIVE mode. Disabling before setting the interval and enabling again
        /// restarts the countdown, so the first POS request comes one full delay after this call.
        /// The LightSteelBlue background marks position polling as on.
        /// </summary>
        public void turnOnRequestPosition(int delay)
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                rpDelayCount = 2;
                utmDelay = 2;
                tmrRequestPosition.IsEnabled = false;
                tmrRequestPosition.Interval = TimeSpan.FromMilliseconds(delay);
                tmrRequestPosition.IsEnabled = true;

                tbMovePosTheoretical.Background = Brushes.LightSteelBlue;
            }
        }
        /// <summary>
        /// Only acts in ACTIVE mode; in any other mode the timer and background stay as they are.
        /// </summary>
        public void turnOffRequestPosition()
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                tmrRequestPosition.IsEnabled = false;

                tbMovePosTheoretical.Background = Brushes.White;
            }
        }

        /// <summary>
        /// Builds the disabled 150 ms timer that drives the cvState countdown in
        /// tmrChangeValidation_Elapsed.
        /// </summary>
        public void iniTmrChangeValidation() // INITIALIZE TIMER
        {
            tmrChangeValidation = new System.Windows.Threading.DispatcherTimer();
            tmrChangeValidation.Interval = TimeSpan.FromMilliseconds(150);
            tmrChangeValidation.Tick += new EventHandler(tmrChangeValidation_Elapsed);
            tmrChangeValidation.IsEnabled = false;
        }

        /// <summary>
        /// After being enabled with cvState at 0, this waits three ticks (450 ms at 150 ms). It
        /// then clears stagePropertiesLoaded on the fourth tick and stops. cvState is left at 3, so a later
        /// start without resetting it clears stagePropertiesLoaded on its first tick. With no stages, the timer
        /// simply stops.
        /// </summary>
        private void tmrChangeValidation_Elapsed(object sender, EventArgs e)
        {

            
            if (myController.Stages.Count > 0)
            {
                switch (cvState)
                {
                    case 0:
                        cvState++;
                        break;
                    case 1:
                        cvState++;
                        break;
                    case 2:
                        cvState++;
                        break;
                    case 3:
                        stagePropertiesLoaded = 0;

                        tmrChangeValidation.IsEnabled = false;

                        break;
                    default:
                        tmrChangeValidation.IsEnabled = false;
                        
                        break;
                }
            }
            else
            {
                tmrChangeValidation.IsEnabled = false;
            }

        }

        /// <summary>
        /// Builds the disabled 200 ms motion test timer and clears TestIsActive. Each ACTIVE tick
        /// only posts eventUpdateTestMovement, so that work runs as a separate dispatcher
        /// operation.
        /// </summary>
        public void iniTmrTestMovement() // INITIALIZE TIMER
        {
            TestIsActive = false;

            tmrMotionTestProgram = new System.Windows.Threading.DispatcherTimer();
            tmrMotionTestProgram.Interval = TimeSpan.FromMilliseconds(200);
            tmrMotionTestProgram.Tick += new EventHandler(tmrTestMovement_Elapsed);
            tmrMotionTestProgram.IsEnabled = false;
        }

        private void tmrTestMovement_Elapsed(object sender, EventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
                this.Dispatcher.BeginInvoke(eventUpdateTestMovement);
        }

        /// <summary>
        /// tbLoopTimer must already hold a whole number of milliseconds, because Int32.Parse throws
        /// on empty or non-numeric text and nothing here catches it. The timer is built disabled
        /// with LoopIsActive false; turnOnLoopMovement sets both.
        /// </summary>
        public void iniTmrLoopMovement() // INITIALIZE TIMER
        {
            LoopIsActive = false;

            tmrMotionLoopProgram = new System.Windows.Threading.DispatcherTimer();
            tmrMotionLoopProgram.Interval = TimeSpan.FromMilliseconds(Int32.Parse(tbLoopTimer.Text));
            tmrMotionLoopProgram.Tick += new EventHandler(tmrLoopMovement_Elapsed);
            tmrMotionLoopProgram.IsEnabled = false;
        }

        private void tmrLoopMovement_Elapsed(object sender, EventArgs e)
        {
            if (myController.OpMode == opStates.ACTIVE)
                this.Dispatcher.BeginInvoke(eventUpdateLoopMovement);
        }

        /// <summary>
        /// Only acts in ACTIVE mode. The interval is read from tbLoopTimer again, so the current
        /// text applies and must parse as an integer.
        /// </summary>
        public void turnOnLoopMovement()
        {
            if (myController.OpMode == opStates.ACTIVE)
            {
                tmrMotionLoopProgram.Interval = TimeSpan.FromMilliseconds(Int32.Parse(tbLoopTimer.Text));
                LoopIsActive = true;
                tmrMotionLoopProgram.IsEnabled = true;
                utmDelay = 5; // 0.5 Seconds
            }
        }

        /// <summary>
        /// Applies a new loop interval as the user types, but only for text that parses to a
        /// positive integer. Parse errors are swallowed and zero or negative values ignored, so the
        /// timer keeps its last valid interval. For example, typing "250" sets 250 ms, and clearing
        /// the box afterwards leaves 250 ms.
        /// </summary>
        public void TimeTextChanged(object sender, EventArgs e)
        {
            try
            {
                int temp = Int32.Parse(tbLoopTimer.Text);

                if (temp>0 )
                {
                    tmrMotionLoopProgram.Interval = TimeSpan.FromMilliseconds(temp);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs one loop step. The timer is stopped first and restarted at the end, so the next
        /// step comes one full interval after this one finishes. CmdCount picks which of CMD1 to
        /// CMD6 to queue, and the radio button for the following step is checked. Empty command
        /// texts are skipped but still use up their step and count in cmdcounts. The timer restarts
        /// even when LoopIsActive is false, and later ticks then send nothing.
        /// </summary>
        public void hndlUpdateLoopMovement()
        {                                       
            tmrMotionLoopProgram.Stop();
            if (LoopIsActive == true)
            {
                if (CmdCount == 0)
                {
                    if (!String.IsNullOrEmpty(CMD1))
                        TransmitCommand(CMD1, false);
                    rbCMBp2.IsChecked = true;
                }
                else if (CmdCount == 1)
                {
                    if (!String.IsNullOrEmpty(CMD2))
                        TransmitCommand(CMD2, false);
                    rbCMBp3.IsChecked = true;
                }
                else if (CmdCount == 2)
                {
                    if (!String.IsNullOrEmpty(CMD3))
                        TransmitCommand(CMD3, false);
                    rbCMBp4.IsChecked = true;
                }
                else if (CmdCount == 3)
                {
                    if (!String.IsNullOrEmpty(CMD4))
                        TransmitCommand(CMD4, false);
                    rbCMBp5.IsChecked = true;
                }
                else if (CmdCount == 4)
                {
                    if (!String.IsNullOrEmpty(CMD5))
                        TransmitCommand(CMD5, false);
                    rbCMBp6.IsChecked = true;
                }
                else if (CmdCount == 5)
                {
                    if (!String.IsNullOrEmpty(CMD6))
                        TransmitCommand(CMD6, false);
                    rbCMBp1.IsChecked = true;
                }

                // For example, at CmdCount 5, CMD6 is queued and rbCMBp1 checked, then CmdCount
                // goes to 6 and wraps to 0, so the next step queues CMD1 again.
                CmdCount++;

                // Command Led
                cmdcounts++;
                counter_value.Content = cmdcounts.ToString();

                if (CmdCount > 5)
                {
                    CmdCount = 0;
                }
            }

            tmrMotionLoopProgram.Start();
        }

        /// <summary>
        /// The guard ignores the check when CmdCount still equals the step that checks this button
        /// in hndlUpdateLoopMovement (5 here), leaving that method to advance the counter. Any
        /// other check, such as a user's click, makes the next loop step send command 1.
        /// </summary>
        private void rbCMBp1CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp1.IsChecked == true)
            {
                if (CmdCount != 5)
                    CmdCount = 0;
            }
        }
        /// <summary>
        /// CMD1 to CMD6 mirror their text boxes on every change, so both the loop and the Send
        /// buttons use the current text.
        /// </summary>
        private void tbCmd1_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD1 = tbCmdStr1.Text;
        }
        /// <summary>
        /// Queues CMD1 once, outside the loop; empty text sends nothing. No active-axis prefix is
        /// added, so the text must carry its own axis.
        /// </summary>
        private void btnSend1_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD1))
                TransmitCommand(CMD1, false);
        }

        /// <summary>
        /// Same rule as for rbCMBp1: unless CmdCount is 0, the step that checks this button, the
        /// next step sends command 2.
        /// </summary>
        private void rbCMBp2CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp2.IsChecked == true)
            {
                if (CmdCount != 0)
                    CmdCount = 1;
            }
        }
        private void tbCmd2_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD2 = tbCmdStr2.Text;
        }

        private void btnSend2_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD2))
                TransmitCommand(CMD2, false);
        }
        /// <summary>
        /// Unless CmdCount is 1, the next loop step sends command 3.
        /// </summary>
        private void rbCMBp3CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp3.IsChecked == true)
            {
                if (CmdCount != 1)
                    CmdCount = 2;
            }
        }
        private void tbCmd3_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD3 = tbCmdStr3.Text;
        }
        private void btnSend3_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD3))
                TransmitCommand(CMD3, false);
        }
        /// <summary>
        /// Unless CmdCount is 2, the next loop step sends command 4.
        /// </summary>
        private void rbCMBp4CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp4.IsChecked == true)
            {
                if (CmdCount != 2)
                    CmdCount = 3;
            }
        }
        private void tbCmd4_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD4 = tbCmdStr4.Text;
        }
        private void btnSend4_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD4))
                TransmitCommand(CMD4, false);
        }
        /// <summary>
        /// Unless CmdCount is 3, the next loop step sends command 5.
        /// </summary>
        private void rbCMBp5CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp5.IsChecked == true)
            {
                if (CmdCount != 3)
                    CmdCount = 4;
            }
        }
        private void tbCmd5_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD5 = tbCmdStr5.Text;
        }
        private void btnSend5_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD5))
                TransmitCommand(CMD5, false);
        }
        /// <summary>
        /// Unless CmdCount is 4, the next loop step sends command 6.
        /// </summary>
        private void rbCMBp6CheckedChanged(object sender, EventArgs e)
        {
            if (rbCMBp6.IsChecked == true)
            {
                if (CmdCount != 4)
                    CmdCount = 5;
            }
        }
        private void tbCmd6_TextChanged(object sender, TextChangedEventArgs e)
        {
            CMD6 = tbCmdStr6.Text;

        }
        private void btnSend6_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(CMD6))
                TransmitCommand(CMD6, false);
        }

        /// <summary>
        /// Selects all text only when focus arrives with Tab held, so clicking into the box still
        /// places the caret normally; the five handlers below do the same for their boxes.
        /// </summary>
        private void CMD_1_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        {  
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr1.SelectAll();
        }
        private void CMD_2_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        { 
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr2.SelectAll();
        }
        private void CMD_3_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        { 
           if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr3.SelectAll();
        }
        private void CMD_4_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        { 
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr4.SelectAll();
        }
        private void CMD_5_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        { 
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr5.SelectAll();
        }
        private void CMD_6_GKBF(object sender, KeyboardFocusChangedEventArgs e)
        { 
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                this.tbCmdStr6.SelectAll();
        }

        /// <summary>
        /// Ignored while there are no stages. Checking the box starts the loop through
        /// turnOnLoopMovement. Unchecking only clears LoopIsActive, so the loop timer keeps ticking
        /// without sending, and an indeterminate state changes nothing.
        /// </summary>
        private void TimerOnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (myController.Stages.Count > 0)
            {
                if (chb_TimerOn.IsChecked == true)
                {
                    turnOnLoopMovement();
                }
                else if (chb_TimerOn.IsChecked == false)
                {
                    LoopIsActive = false;
                }
            }
        }
        /// <summary>
        /// Queues the same stop text twice, before and after the loop is switched off; both go out
        /// through MsgQue in order, behind anything already queued.
        /// </summary>
        private void btnLoopStop_Click(object sender, EventArgs e)
        {
            TransmitCommand("0est", false);
            LoopIsActive = false;
            chb_TimerOn.IsChecked = false;
            TransmitCommand("0est", false);
        }

        /// <summary>
        /// Both command views bind to the same Commands collection loaded from micCommands.xml.
        /// </summary>
        private void LoadData()
        {
            myInst = new mcInstruction("micCommands.xml");

            tvCommands.ItemsSource = myInst.Commands;  // short term
            programCommands.ItemsSource = myInst.Commands;     // Function of long use, decent
        }

        /// <summary>
        /// SelectedValue is cast to mcCommand and shown through updateCmd.
        /// </summary>
        private void tvCommands_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            actCmd = (mcCommand)((TreeView)sender).SelectedValue;
            updateCmd(actCmd);
        }
        /// <summary>
        /// The command text is the combo box's zero-based index plus one, followed by the command.
        /// The first axis with "VEL" gives "1VEL", and no selection (index -1) gives "0VEL". With
        /// no stages only the description and example are updated; errors while building the text
        /// are traced and skipped.
        /// </summary>
        private void updateCmd(mcCommand cmd)
        {
            if (myController.Stages.Count > 0)
            {
                try
                {
                    String axisNum = (cbCmdAxis.SelectedIndex + 1).ToString();

                    tbCmdStr.Text = axisNum + cmd.Cmd.ToString();
                }
                catch
                {
                    Trace.WriteLine("Update Command Error");
                }
            }

            tbCmdDesc.Text = cmd.Description;
            tbCmdExample.Text = cmd.Example;
        }


        #endregion
        #region "Events from Serial Port"
        /// <summary>
        /// BeginInvoke returns at once and queues the work on the window's dispatcher, so incoming
        /// text is handled on the UI thread in arrival order.
        /// </summary>
        public void Serial_OnMsgReceived(object sender, String msgIn)
        {
            this.Dispatcher.BeginInvoke(eventIncomingMsg, msgIn);; // this function call (hndlMsg) carries out any response to the incoming message
        }

        /// <summary>
        /// Port status text reaches eventUpdateConnStatus the same way, on the window's dispatcher.
        /// </summary>
        public void event_SerialOnPortStatusChange(object sender, string status)
        {
            this.Dispatcher.BeginInvoke(eventUpdateConnStatus, status);
        }
        #endregion

        #region "Serial Message Processing"
        /// <summary>
        /// The command is upper-cased only to pick special handling; the queued message keeps the
        /// text as typed. HOM also marks homing active and starts slow status polling. ERR gets a
        /// Delay of 4 queue ticks, applied after it is sent. If building the mcMessage throws, the exception is traced and
        /// nothing is queued.
        /// </summary>
        private void TransmitCommand(String msg, Boolean visible)
        {
            try
            {
                mcMessage tempMcMsg = new mcMessage(msg, visible);
                switch (tempMcMsg.Command.ToUpper())
                {
                    case "HOM":
                        turnOnRequestSystemStatus(SYSTEM_STATUS_DELAY_SLOW);
                        homeActive = true;
                        break;
                    case "ERR":
                        tempMcMsg.Delay = 4;
                        break;
                    default:
                        break;
                }
                    
                MsgQue.Enqueue(tempMcMsg);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Text that starts with an axis ("0LCK23982", "2VER?", "%2END") is queued as it is. Text
        /// without one ("VEL5") goes to the active axis, since mcMessage marks it invalid.
        /// </summary>
        private void TransmitCommand(String msg)
        {
            // Only the first character is checked: a digit or % means the text already names its
            // target. Empty text throws IndexOutOfRangeException here, before anything is queued.
            if (Char.IsDigit(msg[0]) || msg[0] == '%')
                TransmitCommand(msg, false);
            else
                TransmitActiveStageCmd(msg, false);
        }

        /// <summary>
        /// Sends one message. The controller's active axis is remembered, setState switches the
        /// controller to the message's axis and command, and the frame (MMC110PC prefix, axis,
        /// command, data) goes out through myPort. The remembered axis is then restored, unless
        /// there was no active stage or reading it failed.
        /// </summary>
        private void sendMessage(mcMessage msg)
        {
            if(myPort.IS_IP_OPEN())
            {
                // Over Ethernet myMsg, the message being sent when called from
                // tmrSendQueue_Elapsed, gets Delay 1, so the queue idles one tick after each send;
                // this also replaces an ERR message's Delay of 4.
                myMsg.Delay = 1;
            }

            int activeAxis = -1;
            try
            {
                if (myController.ActiveStage != null)
                    activeAxis = myController.ActiveStage.Axis;
            }
            catch
            {

            }
            myController.setState(Convert.ToInt32(msg.Axis), msg.Command, msg.Visible);

            myPort.TransmitCmd(msg.MMC110PC + msg.Axis + msg.Command + msg.Data); // mc110pc Byte 255

            if (!(activeAxis == -1))
                myController.setActiveStage(activeAxis);
        }
        /// <summary>
        /// Prefixes the active stage's axis and appends the value, so axis 2 with "VEL" and "5"
        /// gives "2VEL5". Nothing is queued when there are no stages.
        /// </summary>
        private void TransmitActiveStageCmd(String cmd, String val, Boolean visible = false)
        {
            if (myController.Stages.Count > 0)
                TransmitCommand(myController.ActiveStage.Axis + cmd + val, visible);
        }

        /// <summary>
        /// Two values are joined with a comma, so axis 1 with command "X" and values "3" and "4"
        /// gives "1X3,4".
        /// </summary>
        private void TransmitActiveStageCmd(String cmd, String val1, String val2, Boolean visible)
        {
            if (myController.Stages.Count > 0)
                TransmitCommand(myController.ActiveStage.Axis + cmd + val1 + "," + val2, visible);
        }
        /// <summary>
        /// Three values are comma-separated the same way, giving "...1,2,3" after the axis and
        /// command.
        /// </summary>
        private void TransmitActiveStageCmd(String cmd, String val1, String val2, String val3, Boolean visible)
        {
            if (myController.Stages.Count > 0)
                TransmitCommand(myController.ActiveStage.Axis + cmd + val1 + "," + val2 + "," + val3, visible);
        }
        /// <summary>
        /// Queues the command with only the axis prefix and no value.
        /// </summary>
        private void TransmitActiveStageCmd(String cmd, Boolean visible = false)
        {
            if (myController.Stages.Count > 0)
                TransmitCommand(myController.ActiveStage.Axis + cmd, visible);

        }
        /// <summary>
        /// Appends "?" to form a query, so "POS" on axis 1 becomes "1POS?".
        /// </summary>
        private void TransmitActiveStageRequest(String cmd, Boolean visible = false)
        {
            if (myController.Stages.Count > 0)
                TransmitCommand(myController.ActiveStage.Axis + cmd + "?", visible);
        }

        /// <summary>
        /// Runs TransmitActiveStageRequest on a thread-pool thread, so the enqueue into MsgQue
        /// happens off the UI thread; the task completes once the request is queued.
        /// </summary>
        async Task CallTASR(String cmd, Boolean visible)
        {
            await Task.Run(() => TransmitActiveStageRequest(cmd, visible));
        }
        #endregion

        #region "Serial Communications(.NET via ucCommSerial.cs)"
        /// <summary>
        /// Creates the port wrapper, subscribes to its received-text and status events, and fills
        /// the port list. It must run before any method that uses myPort.
        /// </summary>
        private void iniSerial()
        {
            myPort = new ucCommSerial();

            myPort.event_OnMsgReceived += new PortEventHandler(Serial_OnMsgReceived);
            myPort.event_OnPortStatusChange += new PortEventHandler(event_SerialOnPortStatusChange);

            populateAvailableSerialPorts();
        }
        /// <summary>
        /// Rebuilds the port list and selects index sp. sp stays 0 unless the last discovery
        /// succeeded and a listed port matches the saved PortName, and with duplicate names the
        /// last match wins. For example, ports COM1 and COM3 with COM3 saved and DeviceQuerySuccess
        /// true give sp 1. An empty list disables btnComOpen.
        /// </summary>
        private void populateAvailableSerialPorts()
        {
            Int32 sp = 0;

            cbAvailableSerialPorts.Items.Clear();
            foreach (String aPort in myPort.AvailablePorts)
            {
                cbAvailableSerialPorts.Items.Add(aPort);

                if (Properties.Settings.Default.DeviceQuerySuccess == true)
                {
                    if (aPort == Properties.Settings.Default.PortName.ToString())
                    {
                        sp = cbAvailableSerialPorts.Items.Count - 1;
                    }
                }

            }
            if (cbAvailableSerialPorts.Items.Count > 0)
            {
                cbAvailableSerialPorts.Text = cbAvailableSerialPorts.Items[sp].ToString();
                btnComOpen.IsEnabled = true;
            }
            else
            {
                btnComOpen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Every message goes through terminal display, counting and parameter parsing, in this
        /// order, before the trace, VER-check and tab logic below.
        /// </summary>
        private void hndlMsg(String msgIn)
        {
            procMsgTerminal(msgIn);
            procMsgCount(msgIn);
            procMsgParameters(msgIn);

            if (tracing && myPort.IS_IP_OPEN()) // This is way more clunky than we'd like but since it used to look for a single character #
                                       // and would rarely ever recieve it, it was never getting turned off, and thus
                                       // never displayed any data.
            {
                // Over Ethernet, trace data arrives in pieces and is collected in IP_Trace_Buffer.
                // Collection ends with the piece that contains "#" plus the sample count from
                // SamplesNumber. The buffer is then parsed and emptied.
                IP_Trace_Buffer += msgIn.Trim();
                // For example, with SamplesNumber showing 500, the piece containing "#500" ends
                // collection.
                if (msgIn.Contains("#"+SamplesNumber.Text.Trim()))
                {
                    traceTimeout.Stop();
                    parseTraceData(IP_Trace_Buffer);
                    IP_Trace_Buffer = "";
                }

            }
            else
            {
                // Over serial the whole trace is expected in one message starting with "#1"; the
                // tracing flag itself is not cleared here.
                if (tracing && msgIn.StartsWith("#1", StringComparison.Ordinal))
                {
                    traceTimeout.Stop();
                    parseTraceData(msgIn);
                }
                // Any message while checking is set stops checkingTimeout; the checking flag
                // itself is not cleared here.
                if (checking)
                {
                    Console.WriteLine("Finished checking for VER? for exception of MMC-Ethernet");
                    checkingTimeout.Stop();
                }
                // num_of_commands counts the replies still expected for a tab query. With 3, the
                // first two replies count it down to 1 and the third parses the tab data, leaving
                // the count at 1.
                if (tabbing && num_of_commands == 1)
                {
                    Console.WriteLine("Finished querying all commands in " + tab_name + ". Now starting to parse data");
                    tabTimeout.Stop();
                    parseTabData();
                }
                else if (tabbing && num_of_commands > 1) // This fixes bug where tabs doesn't get parsed after choosing different speeds often times
                {
                    num_of_commands--;
                    Console.WriteLine("number of commands left to query: " + num_of_commands.ToString());
                    // Once the firmware is known (not "?"), an empty version or one starting with
                    // MMC-ETHERNET or NanoDrive_E parses after the first reply. MsgQue is cleared,
                    // dropping the tab queries still queued.
                    if (!((myController.ActiveStage.FirmwareVersion == "?")))
                    {
                        if ((myController.ActiveStage.FirmwareVersion == "") || (myController.ActiveStage.FirmwareVersion.StartsWith("MMC-ETHERNET", StringComparison.Ordinal))
                            || (myController.ActiveStage.FirmwareVersion.StartsWith("NanoDrive_E", StringComparison.Ordinal)))
                        {
                            Console.WriteLine("Exception found: Finished querying all commands in " + tab_name + ". Now starting to parse data");
                            MsgQue.Clear();
                            tabTimeout.Stop();
                            parseTabData();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the text after the first character; empty input throws ArgumentOutOfRangeException
        /// from Substring.
        /// </summary>
        public void fillCommandMessage(String msg)
        {
            command_message = msg.Substring(1);
        }

        /// <summary>
        /// Called when the port opens. OpMode becomes NeedsDiscovery, so the timers and turnOn
        /// methods here that require ACTIVE mode do nothing until the mode changes. Stages from an
        /// earlier connection are cleared from the controller and the device tree, and
        /// axisVersionQueryPending is set only when there were any.
        /// </summary>
        public void respComOpen()
        {
            myController.OpMode = opStates.NeedsDiscovery;

            cbAvailableSerialPorts.IsEnabled = false;
            btnComOpen.Content = "Close Port";
            lblComStatus.Content = myPort.PortName + " : Open";

            if (myController.Stages.Count > 0)
            {
                myController.ClearStages(AxisVals);

                myController.Stages.Clear();
                tvDevices.Items.Clear();

                axisVersionQueryPending = true;
            }

            BrushConverter bc = new BrushConverter();
            rectComStatus.Fill = (Brush)bc.ConvertFrom("#F5066C10");

            // The device counts as invalid until discovery succeeds. iniTmrQuerySystem then starts
            // the discovery timer, which needs constructTmrQuerySystem to have run earlier.
            myPort.IsValidDevice = false;
            myPort.IsDiscovery = true;


            iniTmrQuerySystem(); // Discoverying the Controller



            // Trace capture becomes available, while trace download stays disabled.
            Tracer.IsEnabled = true;
            Download_Trace.IsEnabled = false;



            // Get rid of query ability since device is already connected
            tmrQueryAvailableSerialPorts.IsEnabled = false;

            // Get rid of Ethernet button since device is already connected
            Ethernet_Open.IsEnabled = false;

        }
        #endregion
    }
}
