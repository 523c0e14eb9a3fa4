/*
 * Handles the main window's serial-port status changes, its command terminal, and its per-stage
 * parameter and motion controls. hndlPortStatusChange routes each port status string to an open,
 * closed or failure handler. The closed handler stops the polling timers, returns the controller
 * to SYSTEM_INITIALIZATION and tears down the stage list and device tree. Terminal handlers send
 * typed text through TransmitCommand and set query flags for MOT?, STA? and POS? replies.
 * Parameter controls take a three-letter command from control names, change the text with step
 * helpers, then call TransmitActiveStageCmd to set the value and TransmitActiveStageRequest to
 * read it back; motion buttons act only in the ACTIVE state.
 */
using LiveCharts;
using LiveCharts.Wpf;
using LiveCharts.Configurations;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Data;
using Microsoft.Win32;

//Obnevio Reference
using SELNOVIA.Controller;
using SELNOVIA.Controller.MMC100;
using SELNOVIA.COMM;


using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.Tracing;
using System.Globalization;

namespace WPF_MA10
{
  public partial class mainMicos : System.Windows.Window
  {
    /// <summary>
    /// Shows one of two closed states, then resets the shared controller state on both paths: the
    /// three motion and position timers are disabled and OpMode returns to SYSTEM_INITIALIZATION.
    /// </summary>
    public void respComClosed()
    {
      // The port counts as invalid only when it is neither a valid device nor still in discovery.
      // That path shows an orange status and leaves COM_Connected and the config boxes as they
      // are.
      if ((myPort.IsValidDevice == false) && (myPort.IsDiscovery == false))
      {
        var bc = new BrushConverter();
        rectComStatus.Fill = (Brush)bc.ConvertFrom("#FFD87821");
        cbAvailableSerialPorts.IsEnabled = true;
        btnComOpen.Content = "Open Port";

        lblComStatus.Content = myPort.PortName + " : Closed ( Invalid Port )";
      }
      else
      {
        var bc = new BrushConverter();
        rectComStatus.Fill = (Brush)bc.ConvertFrom("#FF1E4389");
        cbAvailableSerialPorts.IsEnabled = true;
        btnComOpen.Content = "Open Port";
        lblComStatus.Content = myPort.PortName + " : Closed";
        lblProgress.Content = "---";
        pbDiscovery.Value = 0;
        // Only the normal closed path clears COM_Connected and resets the progress display and
        // config boxes.
        COM_Connected = false;

        restartAllConfigBoxes();
      }

      tmrRequestPosition.IsEnabled = false;
      tmrMotionTestProgram.IsEnabled = false;
      tmrMotionLoopProgram.IsEnabled = false;
      myController.OpMode = opStates.SYSTEM_INITIALIZATION;
      // tmrQuerySystem is the only timer null-checked here, so this runs even before that timer
      // has been created.
      if (tmrQuerySystem != null)
      {
        tmrQuerySystem.IsEnabled = false;
      }

      // Stage teardown runs only if stages were found. ClearStages gets AxisVals before the list
      // is emptied, and axisVersionQueryPending is set so the next connection asks each axis for
      // its version again.
      if (myController.Stages.Count > 0)
      {
        myController.ClearStages(AxisVals);
        myController.Stages.Clear();
        tvDevices.Items.Clear();
        axisVersionQueryPending = true;
        updateByteStatus(0);
      }

      // Both close paths make the serial port list and the Ethernet open button usable again.
      enableQueryAvailablePorts();
      Ethernet_Open.IsEnabled = true;
    }

    /// <summary>
    /// Shows the port's own status text in red and returns to SYSTEM_INITIALIZATION. Unlike the
    /// closed path, it leaves timers, stages and the device tree untouched.
    /// </summary>
    public void respComFailed(String status)
    {
      myController.OpMode = opStates.SYSTEM_INITIALIZATION;

      lblComStatus.Content = myPort.PortName + " : " + status;

      var bc = new BrushConverter();
      rectComStatus.Fill = (Brush)bc.ConvertFrom("#D7A22619");

      enableQueryAvailablePorts();
      Ethernet_Open.IsEnabled = true;
    }

    /// <summary>
    /// The match is exact and case-sensitive: only "Open" and "Closed" are recognised, and any
    /// other text is treated as a failure message and displayed.
    /// </summary>
    public void hndlPortStatusChange(string status)
    {
      switch (status)
      {
        case "Open":
          respComOpen();
          break;

        case "Closed":
          respComClosed();
          break;

        default:
          respComFailed(status);
          break;
      }
    }

    private void updateParameterValue(System.Windows.Controls.TextBox tb, bool inc, double delta)
    {
      try
      {
        if (tb.Text.Length != 0)
        {
          if (inc)
          {
            tb.Text = String.Format("{0:0.000000}", Convert.ToDouble(tb.Text) + delta);
          }
          else
          {
            tb.Text = String.Format("{0:0.000000}", Convert.ToDouble(tb.Text) - delta);
          }
        }
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine("Problem Converting Position");
      }
    }

    /// <summary>
    /// Float version. It writes up to seven decimals and drops trailing zeros, so "2" plus 1.0f
    /// becomes "3" rather than "3.000000".
    /// </summary>
    private void updateParameterValue(System.Windows.Controls.TextBox tb, bool inc, float delta)
    {
      try
      {
        if (tb.Text.Length != 0)
        {
          if (inc)
          {
            tb.Text = String.Format("{0:0.#######}", Convert.ToSingle(tb.Text) + delta);
          }
          else
          {
            tb.Text = String.Format("{0:0.#######}", Convert.ToSingle(tb.Text) - delta);
          }
        }
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine("Problem Converting Position");
      }
    }

    /// <summary>
    /// Same as the float overload but limited to five decimals; used for ACC, DEC and VEL. Example:
    /// "0.5" minus 0.001 gives "0.499".
    /// </summary>
    private void updateFilteredParameterValue(System.Windows.Controls.TextBox tb, bool inc, float delta)
    {
      try
      {
        if (tb.Text.Length != 0)
        {
          if (inc)
          {
            tb.Text = String.Format("{0:0.#####}", Convert.ToSingle(tb.Text) + delta);
          }
          else
          {
            tb.Text = String.Format("{0:0.#####}", Convert.ToSingle(tb.Text) - delta);
          }
        }
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine("Problem Converting Position");
      }
    }

    /// <summary>
    /// Integer version. Text with a decimal point, such as "1.5", makes Convert.ToInt32 throw, so
    /// the catch logs it and the text stays unchanged.
    /// </summary>
    private void updateParameterValue(System.Windows.Controls.TextBox tb, bool inc, int delta)
    {
      try
      {
        if (tb.Text.Length != 0)
        {
          if (inc)
          {
            tb.Text = (Convert.ToInt32(tb.Text) + delta).ToString();
          }
          else
          {
            tb.Text = (Convert.ToInt32(tb.Text) - delta).ToString();
          }

        }
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine("Problem Updating Parameter Values");
      }
    }

    /// <summary>
    /// Toggles the serial connection. It does nothing while an IP connection is open, and it needs
    /// at least one listed port.
    /// </summary>
    private void btnComOpen_Click(object sender, RoutedEventArgs e)
    {

      if (myPort.IS_IP_OPEN()) // there is already an IP connection
      {

      }
      else
      {
        if (cbAvailableSerialPorts.Items.Count > 0)
        {
          if (myPort.IsOpen)
          {
            lblDisplayStatusMessaage.Visibility = Visibility.Hidden;
            lblDisplayStatusMessaage.Opacity = 0;
            // Closing also stops the send-queue timer, so nothing more is queued to the closed
            // port.
            myPort.Close();
            tmrSendQueue.IsEnabled = false;
          }
          else
          {
            // The characters after the first three of the port name are passed to Open as a
            // number, e.g. "COM7" gives 7.
            myPort.BaudRate = Convert.ToInt32(Properties.Settings.Default.Baudrate);
            myPort.PortName = cbAvailableSerialPorts.SelectedItem.ToString();
            myPort.Open("virtualHost", Convert.ToInt32(myPort.PortName.Substring(3, myPort.PortName.Length - 3)));
            axisVersionQueryPending = true; // the device tree asks each axis for its version again
            // Sets up the send-queue timer that the close branch disables.
            iniTmrSendQueue();
          }
        }
      }
    }

    /// <summary>
    /// Only acts in ACTIVE mode. With a selected command, updateCmd rebuilds the text and a "?" is
    /// appended. Without one, "?" is added only if none is present, so repeated clicks do not stack
    /// question marks.
    /// </summary>
    private void btnCmdRead_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        if (actCmd != null)
        {
          updateCmd(actCmd);
          tbCmdStr.Text = tbCmdStr.Text + "?";
        }
        else
        {
          if (!tbCmdStr.Text.Contains('?')) tbCmdStr.Text = tbCmdStr.Text + "?";
        }
      }
    }

    /// <summary>
    /// Enter sends the text first and classifies it afterwards, so the text must still be in the
    /// box until the final Clear. Characters 1–3 hold the mnemonic and character 4 the query mark.
    /// Example: "1MOT?" sets flagCommandM and flagCommand and echoes "-&gt; 1MOT?".
    /// </summary>
    private void OnKeyDownHandler(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        flagCommand = false;
        enterKey = true;

        TransmitCommand(tbCmdStr.Text, true);
        // Only texts of five or more characters are classified. MOT, STA and POS are echoed
        // whether or not they are queries; other commands are not echoed here.
        if (tbCmdStr.Text.Length >= 4)
        {
          if (tbCmdStr.Text.Length >= 5)
          {
            if (tbCmdStr.Text.Substring(1, 3).Equals("MOT"))
            {
              if (tbCmdStr.Text.Substring(4, 1).Equals("?"))
              {
                flagCommandM = true;
                flagCommand = true;
              }

              tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n");
            }
            else if (tbCmdStr.Text.Substring(1, 3).Equals("STA"))
            {
              if (tbCmdStr.Text.Substring(4, 1).Equals("?"))
              {
                flagCommandS = true;
                flagCommand = true;
              }

              tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n");
            }
            else if (tbCmdStr.Text.Substring(1, 3).Equals("POS"))
            {
              if (tbCmdStr.Text.Substring(4, 1).Equals("?"))
              {
                flagCommandP = true;
                flagCommand = true;
              }

              tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n");
            }
          }

        }
        // enterKey stays true after this path, which sets it apart from the Send button, which
        // sets it false.
        tbCmdStr.Clear();
      }

    }

    /// <summary>
    /// Requires at least one stage and more than three characters. Unlike Enter, it echoes only
    /// MOT, POS or STA commands that are not queries, and it leaves the text in the box.
    /// </summary>
    private void btnCmdSend_Click(object sender, RoutedEventArgs e)
    {
      if (myController.Stages.Count > 0)
      {
        if (tbCmdStr.Text.Length > 3)
        {
          // All timers are paused around the send and the flag setup, then resumed.
          stopAllTimers();
          TransmitCommand(tbCmdStr.Text, true);

          flagCommand = false;
          enterKey = false;
          if (tbCmdStr.Text.Length >= 4)
          {
            if (tbCmdStr.Text.Length >= 5)
            {
              if ((tbCmdStr.Text.Substring(1, 3).Equals("MOT")) || (tbCmdStr.Text.Substring(1, 3).Equals("POS")) || (tbCmdStr.Text.Substring(1, 3).Equals("STA")))
              {
                if (tbCmdStr.Text.Substring(4, 1).Equals("?"))
                {
                  flagCommand = true;

                  if (tbCmdStr.Text.Substring(1, 3).Equals("MOT"))
                  {
                    flagCommandM = true;
                  }
                  else if (tbCmdStr.Text.Substring(1, 3).Equals("STA"))
                  {
                    flagCommandS = true;
                  }
                  else if (tbCmdStr.Text.Substring(1, 3).Equals("POS"))
                  {
                    flagCommandP = true;
                  }
                }
                else
                {
                  tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n");
                }
              }
            }
          }
          resumeAllTimers();
        }
      }
    }

    /// <summary>
    /// Clears the terminal of the visible tab: index 0 is raw, index 1 is the other terminal; any
    /// other tab does nothing.
    /// </summary>
    private void btnClearTerminal_Click(object sender, RoutedEventArgs e)
    {
      switch (tcCommands.SelectedIndex)
      {
        case 0:
          tbTermRaw.Clear();
          break;
        case 1:
          tbTerm.Clear();
          break;
      }
    }

    private void btnRequestErrors_Click(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageRequest("ERR", true);
    }

    /// <summary>
    /// Decodes the sender's name. Characters 3–5 equal to "Inc" mean plus, characters 6–8 give the
    /// parameter, and characters 9–10 give the sub-field. Example: "btnIncPIDkp" raises tbPIDkp by
    /// 0.05. The first switch edits the text and the second sends it.
    /// </summary>
    private void btnIncDecCmd_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
      btn.Tag = 1;
      bool isPlusButton = ((btn.Name.Substring(3, 3) == "Inc") ? true : false);

      switch (btn.Name.Substring(6, 3))
      {
        case "ACC":
          updateFilteredParameterValue(tbACC, isPlusButton, 0.001f);
          break;
        case "AMX":
          updateParameterValue(tbAMX, isPlusButton, 1.0f);
          break;
        case "DBD":
          // For DBD, the sub-field "to" steps the timeout by 0.01; any other suffix steps the
          // integer count by 1.
          if (btn.Name.Substring(9, 2) == "to")
          {
            updateParameterValue(tbDBDto, isPlusButton, 0.01f);
          }
          else
          {
            updateParameterValue(tbDBDcnt, isPlusButton, 1);
          }
          break;
        case "DEC":
          updateFilteredParameterValue(tbDEC, isPlusButton, 0.001f);
          break;
        case "ENC":
          updateParameterValue(tbENC, isPlusButton, 0.001f);
          break;
        case "JAC":
          updateParameterValue(tbJAC, isPlusButton, 1.0f);
          break;
        case "PID":
          switch (btn.Name.Substring(9, 2))
          {
            case "kp":
              updateParameterValue(tbPIDkp, isPlusButton, 0.05f);
              break;
            case "ki":
              updateParameterValue(tbPIDki, isPlusButton, 0.05f);
              break;
            case "kd":
              updateParameterValue(tbPIDkd, isPlusButton, 0.05f);
              break;
            default:
              break;
          }
          break;
        // REZ has no step here and is also absent from the sending switch, so its buttons change
        // nothing.
        case "REZ":

          break;
        case "TLN":
          updateParameterValue(tbTLN, isPlusButton, 1.0f);
          break;
        case "TLP":
          updateParameterValue(tbTLP, isPlusButton, 1.0f);
          break;
        case "VEL":
          updateFilteredParameterValue(tbVEL, isPlusButton, 0.001f);
          break;
        default:
          break;
      }

      // The command is characters 2–4 of the text box name, e.g. tbACC gives "ACC". Single values
      // are skipped when empty, but DBD and PID send all their fields without a length check.
      switch (btn.Name.Substring(6, 3))
      {
        case "ACC":
          if (tbACC.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbACC.Name.Substring(2, 3), tbACC.Text, true);
            TransmitActiveStageRequest(tbACC.Name.Substring(2, 3), true);
          }
          break;
        case "AMX":
          if (tbAMX.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbAMX.Name.Substring(2, 3), tbAMX.Text, true);
            TransmitActiveStageRequest(tbAMX.Name.Substring(2, 3), true);
          }
          break;
        case "DBD":
          TransmitActiveStageCmd("DBD", tbDBDcnt.Text, tbDBDto.Text, true);
          TransmitActiveStageRequest("DBD", true);
          break;
        case "DEC":
          if (tbDEC.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbDEC.Name.Substring(2, 3), tbDEC.Text, true);
            TransmitActiveStageRequest(tbDEC.Name.Substring(2, 3), true);
          }
          break;
        case "ENC":
          if (tbENC.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbENC.Name.Substring(2, 3), tbENC.Text, true);
            TransmitActiveStageRequest(tbENC.Name.Substring(2, 3), true);
            // An ENC change also reads back VMX.
            TransmitActiveStageRequest("VMX", true);
          }
          break;
        case "JAC":
          if (tbJAC.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbJAC.Name.Substring(2, 3), tbJAC.Text, true);
            TransmitActiveStageRequest(tbJAC.Name.Substring(2, 3), true);
          }
          break;
        case "PID":
          TransmitActiveStageCmd("PID", tbPIDkp.Text, tbPIDki.Text, tbPIDkd.Text, true);
          TransmitActiveStageRequest("PID", true);
          break;
        case "TLN":
          if (tbTLN.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbTLN.Name.Substring(2, 3), tbTLN.Text, true);
            TransmitActiveStageRequest(tbTLN.Name.Substring(2, 3), true);
          }
          break;
        case "TLP":
          if (tbTLP.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbTLP.Name.Substring(2, 3), tbTLP.Text, true);
            TransmitActiveStageRequest(tbTLP.Name.Substring(2, 3), true);
          }
          break;
        case "VEL":
          if (tbVEL.Text.Length > 0)
          {
            TransmitActiveStageCmd(tbVEL.Name.Substring(2, 3), tbVEL.Text, true);
            TransmitActiveStageRequest(tbVEL.Name.Substring(2, 3), true);
          }
          break;
        default:
          break;
      }

    }

    /// <summary>
    /// Sends EST and then requests STA, only in ACTIVE mode.
    /// </summary>
    private void btMotionStop_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        TransmitActiveStageCmd("EST", false);
        TransmitActiveStageRequest("STA", false);
      }
    }

    /// <summary>
    /// Sends the target text unchanged as an absolute move, asks for status, and starts rapid
    /// position polling.
    /// </summary>
    private void btnMoveTargetPos1_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        TransmitActiveStageCmd("MVA", tbMovTargPos1.Text);
        TransmitActiveStageRequest("STA");
        turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
      }
    }

    private void btnMoveTargetPos2_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        TransmitActiveStageCmd("MVA", tbMovTargPos2.Text);
        TransmitActiveStageRequest("STA");
        turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
      }
    }

    /// <summary>
    /// These nudge buttons only edit the text by 0.005 through the double overload; nothing is sent
    /// until a move button is pressed.
    /// </summary>
    private void btnDecMoveTPos1_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMovTargPos1, false, 0.005);
    }

    private void btnIncMoveTPos1_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMovTargPos1, true, 0.005);
    }

    private void btnDecMoveTPos2_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMovTargPos2, false, 0.005);
    }

    private void btnIncMoveTPos2_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMovTargPos2, true, 0.005);
    }

    private void btnDecMoveRPos_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMoveRPos, false, 0.005);
    }

    private void btnIncMoveRPos_Click(object sender, RoutedEventArgs e)
    {
      updateParameterValue(tbMoveRPos, true, 0.005);
    }

    /// <summary>
    /// Sends the relative distance as typed; any exception from sending is traced and swallowed.
    /// </summary>
    private void btnMovePosRPos_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        try
        {
          TransmitActiveStageCmd("MVR", tbMoveRPos.Text, true);
          TransmitActiveStageRequest("STA");
          turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
        }
        catch
        {
          System.Diagnostics.Trace.WriteLine("Problem Sending Move Pos R Cmd");
        }
      }
    }

    /// <summary>
    /// Negates the distance for sending. If the text contains '-', the first character is removed,
    /// and the box is left showing the positive value that is sent. Otherwise '-' is prefixed only
    /// in the sent command. Example: "-0.5" sends "0.5" and the box becomes "0.5"; "0.5" sends
    /// "-0.5".
    /// </summary>
    private void btnMoveNegRPos_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        try
        {

          if (System.Linq.Enumerable.Contains(tbMoveRPos.Text, '-'))
          {
            tbMoveRPos.Text = tbMoveRPos.Text.Substring(1); //1 == Remove '-'
            TransmitActiveStageCmd("MVR", tbMoveRPos.Text, true);
          }
          else
          {
            TransmitActiveStageCmd("MVR", "-" + tbMoveRPos.Text, true);
          }
          Console.WriteLine("goose");
          TransmitActiveStageRequest("STA");
          turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
        }
        catch
        {
          System.Diagnostics.Trace.WriteLine("Problem Sending Move Neg R Cmd");
        }
      }
    }

    /// <summary>
    /// Sends ZRO and then polls status and position like a move.
    /// </summary>
    private void btnSetZero_Click(object sender, RoutedEventArgs e)
    {
      if (myController.OpMode == opStates.ACTIVE)
      {
        TransmitActiveStageCmd("ZRO");
        TransmitActiveStageRequest("STA");
        turnOnRequestPosition(POSITION_REQUEST_DELAY_RAPID);
      }
    }

    /// <summary>
    /// Clears only the local error display; nothing is sent to the stage.
    /// </summary>
    private void btnClearErrors_Click(object sender, RoutedEventArgs e)
    {
      tbSystemErrors.Clear();
    }

    /// <summary>
    /// Sends SAV without any read-back request.
    /// </summary>
    private void btnSaveParams_Click(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("SAV");
    }

    /// <summary>
    /// Steps the digit at the caret. power is the decimal point index minus the caret index.
    /// Example: in "12.345000", caret 1 gives power 1, a step of 10; caret 2 gives a step of 1;
    /// caret 3, just after '.', gives 0.1. A caret at 0 is treated as 1. Without '.', delim is -1,
    /// so "5" with caret 1 steps by 0.01.
    /// </summary>
    private void TbMovTargPos1_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbMovTargPos1.Text != null && tbMovTargPos1.IsFocused)
      {
        int location = tbMovTargPos1.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbMovTargPos1.Text.IndexOf('.');
        int power = delim - location;
        double dVal;
        // The text is read first with the invariant culture it is written in below, then with
        // the current culture that typed and loaded values use. When both fail dVal is 0, so
        // the wheel restarts the value from zero plus or minus one step.
        if (Double.TryParse(tbMovTargPos1.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbMovTargPos1.Text, out dVal))
        {

        }

        // A positive Delta adds one step and a negative Delta subtracts one; a zero Delta leaves
        // the value and only reformats it.
        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        // The value is written in F6 invariant format, and the caret is put back at the same index
        // so further wheel turns keep stepping the same digit.
        tbMovTargPos1.Text = dVal.ToString("F6", CultureInfo.InvariantCulture);
        tbMovTargPos1.Select(location, 0);
      }
    }

    /// <summary>
    /// Same caret-based stepping as the first target field, applied to the second target.
    /// </summary>
    private void TbMovTargPos2_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbMovTargPos2.Text != null && tbMovTargPos2.IsFocused)
      {
        int location = tbMovTargPos2.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbMovTargPos2.Text.IndexOf('.');
        int power = delim - location;
        double dVal;

        if (Double.TryParse(tbMovTargPos2.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbMovTargPos2.Text, out dVal))
        {

        }

        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        tbMovTargPos2.Text = dVal.ToString("F6", CultureInfo.InvariantCulture);
        tbMovTargPos2.Select(location, 0);
      }
    }

    /// <summary>
    /// Same caret-based stepping for the relative move distance; nothing is sent until a move
    /// button is pressed.
    /// </summary>
    private void tbMoveRPos_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbMoveRPos.Text != null && tbMoveRPos.IsFocused)
      {
        int location = tbMoveRPos.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbMoveRPos.Text.IndexOf('.');
        int power = delim - location;
        double dVal;

        if (Double.TryParse(tbMoveRPos.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbMoveRPos.Text, out dVal))
        {

        }

        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        tbMoveRPos.Text = dVal.ToString("F6", CultureInfo.InvariantCulture);
        tbMoveRPos.Select(location, 0);
      }
    }

    /// <summary>
    /// Same stepping, but written with F3 and sent as VEL on every wheel notch, without a
    /// read-back. Example: "1.000" with the caret after '.' gives 1.1, written as "1.100". Steps
    /// below 0.001 round away under F3.
    /// </summary>
    private void tbVEL_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbVEL.Text != null && tbVEL.IsFocused)
      {
        int location = tbVEL.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbVEL.Text.IndexOf('.');
        int power = delim - location;
        double dVal;

        if (Double.TryParse(tbVEL.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbVEL.Text, out dVal))
        {

        }

        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        tbVEL.Text = dVal.ToString("F3", CultureInfo.InvariantCulture);
        tbVEL.Select(location, 0);
        TransmitActiveStageCmd("VEL", tbVEL.Text);
      }
    }

    /// <summary>
    /// Same as the VEL wheel handler, for ACC: F3 formatting and an immediate ACC send on each
    /// notch.
    /// </summary>
    private void tbACC_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbACC.Text != null && tbACC.IsFocused)
      {
        int location = tbACC.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbACC.Text.IndexOf('.');
        int power = delim - location;
        double dVal;

        if (Double.TryParse(tbACC.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbACC.Text, out dVal))
        {

        }

        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        tbACC.Text = dVal.ToString("F3", CultureInfo.InvariantCulture);
        tbACC.Select(location, 0);
        TransmitActiveStageCmd("ACC", tbACC.Text);
      }
    }

    /// <summary>
    /// Same as the VEL wheel handler, for DEC: F3 formatting and an immediate DEC send on each
    /// notch.
    /// </summary>
    private void tbDEC_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      if (tbDEC.Text != null && tbDEC.IsFocused)
      {
        int location = tbDEC.CaretIndex;
        if (location == 0)
          location = 1;
        int delim = tbDEC.Text.IndexOf('.');
        int power = delim - location;
        double dVal;

        if (Double.TryParse(tbDEC.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) || Double.TryParse(tbDEC.Text, out dVal))
        {

        }

        if (e.Delta > 0)
        {
          dVal += Math.Pow(10, power);
        }
        if (e.Delta < 0)
        {
          dVal -= Math.Pow(10, power);
        }
        tbDEC.Text = dVal.ToString("F3", CultureInfo.InvariantCulture);
        tbDEC.Select(location, 0);
        TransmitActiveStageCmd("DEC", tbDEC.Text);
      }
    }

    private void tbVEL_TextChanged(object sender, TextChangedEventArgs e)
    {

    }

    /// <summary>
    /// Sends on every text change, with the command taken from characters 2–4 of the box name (e.g.
    /// tbTLN gives "TLN"), with the flag false and no read-back.
    /// </summary>
    private void tbStageProperties_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
      if (tb.Text.Length > 0)
      {
        TransmitActiveStageCmd(tb.Name.Substring(2, 3), tb.Text, false);
      }
    }

    /// <summary>
    /// On Enter, sends with the flag true and reads the value back. REZ and ENC changes also read
    /// back VMX.
    /// </summary>
    private void tbStageProperties_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
      if (e.Key == Key.Return)
      {
        if (tb.Text.Length > 0)
        {
          TransmitActiveStageCmd(tb.Name.Substring(2, 3), tb.Text, true);
          TransmitActiveStageRequest(tb.Name.Substring(2, 3), true);

          if (tb.Name.Substring(2, 3) == "REZ")
          {
            TransmitActiveStageRequest("VMX", true);
          }
          if (tb.Name.Substring(2, 3) == "ENC")
          {
            TransmitActiveStageRequest("VMX", true);
          }
        }
      }
    }

    /// <summary>
    /// Repeats the Enter logic when focus leaves, so pressing Enter and then leaving the field
    /// sends the value twice.
    /// </summary>
    private void tbStageProperties_LostFocus(object sender, RoutedEventArgs e)
    {
      System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
      if (tb.Text.Length > 0)
      {
        TransmitActiveStageCmd(tb.Name.Substring(2, 3), tb.Text, true);
        TransmitActiveStageRequest(tb.Name.Substring(2, 3), true);

        if (tb.Name.Substring(2, 3) == "REZ")
        {
          TransmitActiveStageRequest("VMX", true);
        }
        if (tb.Name.Substring(2, 3) == "ENC")
        {
          TransmitActiveStageRequest("VMX", true);
        }
      }
    }

    /// <summary>
    /// Count and timeout always go together as one DBD command; only the count's length is checked.
    /// </summary>
    private void tbDBDcnt_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        if (tbDBDcnt.Text.Length > 0)
        {
          TransmitActiveStageCmd("DBD", tbDBDcnt.Text, tbDBDto.Text, true);
          TransmitActiveStageRequest("DBD", true);
        }
      }
    }

    /// <summary>
    /// On focus loss the pair is sent even if either field is empty.
    /// </summary>
    private void tbDBDcnt_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("DBD", tbDBDcnt.Text, tbDBDto.Text, true);
      TransmitActiveStageRequest("DBD", true);
    }

    private void tbPIDkp_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        if (tbPIDkp.Text.Length > 0)
        {
          TransmitActiveStageCmd("PID", tbPIDkp.Text, tbPIDki.Text, tbPIDkd.Text, true);
          TransmitActiveStageRequest("PID", true);
        }
      }
    }

    /// <summary>
    /// Sends all three gains. The read-back here omits the true flag that the Enter path passes.
    /// </summary>
    private void tbPIDkp_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("PID", tbPIDkp.Text, tbPIDki.Text, tbPIDkd.Text, true);
      TransmitActiveStageRequest("PID");
    }

    /// <summary>
    /// TEC is sent as three values from its three boxes.
    /// </summary>
    private void tbTEC_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("TEC", tbTEC_1.Text, tbTEC_2.Text, tbTEC_3.Text, true);
      TransmitActiveStageRequest("TEC");
    }

    private void tbWFO_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("WFO", tbWFO_1.Text, tbWFO_2.Text, tbWFO_3.Text, true);
      TransmitActiveStageRequest("WFO");
    }

    /// <summary>
    /// EFF is sent as two values.
    /// </summary>
    private void tbEFF_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("EFF", tbEFF_1.Text, tbEFF_2.Text, true);
      TransmitActiveStageRequest("EFF");
    }

    /// <summary>
    /// The third MFE value comes from the active stage's stored MaxFollowingError3, not from a text
    /// box: 0 sends "0" and any other value sends "1".
    /// </summary>
    private void tbMFE_LostFocus(object sender, RoutedEventArgs e)
    {
      mcMMC101 activeStage = myController.ActiveStage;
      if (activeStage.MaxFollowingError3 == 0)
      {
        TransmitActiveStageCmd("MFE", tbMFE_1.Text, tbMFE_2.Text, "0", true);
      }
      else
      {
        TransmitActiveStageCmd("MFE", tbMFE_1.Text, tbMFE_2.Text, "1", true);
      }
      TransmitActiveStageRequest("MFE");
    }

    /// <summary>
    /// Re-sends the motor state stored on the active stage (0 as "0", anything else as "1"), not a
    /// value from the UI.
    /// </summary>
    private void tbMOT_LostFocus(object sender, RoutedEventArgs e)
    {
      mcMMC101 activeStage = myController.ActiveStage;
      if (activeStage.MotorOn == 0)
      {
        TransmitActiveStageCmd("MOT", "0", true);
      }
      else
      {
        TransmitActiveStageCmd("MOT", "1", true);
      }
      TransmitActiveStageRequest("MOT");
    }

    private void tbINI_LostFocus(object sender, RoutedEventArgs e)
    {
      TransmitActiveStageCmd("INI", true);
      TransmitActiveStageRequest("INI");
    }

    /// <summary>
    /// cbMTC index 1 sends the two *_123 values, and index 2 or more sends the three *_27 values.
    /// Index 0 or no selection sends nothing, but MCS is still requested.
    /// </summary>
    private void tbMCS_LostFocus(object sender, RoutedEventArgs e)
    {
      if (cbMTC.SelectedIndex == 1)
      {
        TransmitActiveStageCmd("MCS", tbMCS_123.Text, tbMCS_223.Text, true);
      }
      if (cbMTC.SelectedIndex > 1)
      {
        TransmitActiveStageCmd("MCS", tbMCS_127.Text, tbMCS_227.Text, tbMCS_327.Text, true);
      }
      TransmitActiveStageRequest("MCS");
    }

    private void cbFBK_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Maps the list index to a feedback code: 0 stays 0, and higher indices are shifted up by one,
    /// so index 1 sends "2" and index 2 sends "3". Code 1 is never sent from here.
    /// </summary>
    private void cbFBK_DropDownClosed(object sender, EventArgs e)
    {
      if (cbFBK.IsDropDownOpen == false)
      {
        int source = cbFBK.SelectedIndex;
        if (cbFBK.SelectedIndex > 0)
        {
          source = source + 1;
          TransmitActiveStageCmd("FBK", source.ToString());
        }
        else
        {
          TransmitActiveStageCmd("FBK", source.ToString());
        }
        TransmitActiveStageRequest("FBK");
      }
    }

    /// <summary>
    /// Rebuilds the port list each time the drop-down opens, so newly attached ports appear.
    /// </summary>
    private void cbAvailableSerialPorts_DropDownOpened(object sender, EventArgs e)
    {
      populateAvailableSerialPorts();
    }

    private void cbEAD_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }

    /// <summary>
    /// The selected index is sent as the EAD value directly; with nothing selected this is "-1".
    /// </summary>
    private void cbEAD_DropDownClosed(object sender, EventArgs e)
    {
      if (cbEAD.IsDropDownOpen == false)
      {
        TransmitActiveStageCmd("EAD", cbEAD.SelectedIndex.ToString());
        TransmitActiveStageRequest("EAD");
      }
    }

    private void cbLCG_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// The selected index is sent as the LCG value directly, as for EAD.
    /// </summary>
    private void cbLCG_DropDownClosed(object sender, EventArgs e)
    {
      if (cbLCG.IsDropDownOpen == false)
      {
        TransmitActiveStageCmd("LCG", cbLCG.SelectedIndex.ToString());
        TransmitActiveStageRequest("LCG");
      }
    }

    /// <summary>
    /// A selection change sends no MTC command; it only reads MOT and MTC back from the stage.
    /// </summary>
    private void cbMTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      TransmitActiveStageRequest("MOT", true);
      TransmitActiveStageRequest("MTC", true);
    }
  }
}
