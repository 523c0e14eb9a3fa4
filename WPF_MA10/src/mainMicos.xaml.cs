/*
 * Code-behind for the main controller window. It scales the layout to the window size, keeps the
 * communication and UI state that reply handling reads and changes, and sets up the window on
 * load. Incoming replies go through the controller's decoder and are then shown according to
 * rxState, the active tab and a set of pending-command flags. Dispatcher timers do not call their
 * handlers directly: each tick queues an event field through Dispatcher.BeginInvoke. Those fields
 * are bound in InitializeNonVisualElements, which Window_Loaded runs before it builds the timers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Xml.Serialization ;
using System.IO;
using SELNOVIA.COMM;
using SELNOVIA.Controller.MMC100;
using SELNOVIA.Utils;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;

using System.Windows.Media;
using System.Windows.Threading;

using System.Windows.Forms;

namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for mainMicos.xaml
    /// delegates defined
    /// </summary>
    public partial class mainMicos : Window
    {
        /// <summary>
        /// SourceInitialized fires once the native window source exists. At that point the window
        /// is handed to WindowAspectRatio.Register.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs ea)
        {
            WindowAspectRatio.Register(sender as Window);
        }

        // Callback method that checks for invalid value being coerced
        static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            // Static coercion callback. It forwards to the virtual instance overload only when the
            // target is a mainMicos, so subclasses can change the rule. Any other object gets the
            // value back unchanged.
            var mainWindow = o as mainMicos;
            if (mainWindow != null)
                return mainWindow.OnCoerceScaleValue((double)value);
            else return value;
        }

        // Instance method used to actually coerce the DependencyProperty
        protected virtual double OnCoerceScaleValue(double value)
        {
            // NaN becomes 1.0, meaning no scaling.
            if (double.IsNaN(value))
                return 1.0;

            // Defines the minimum Scale down
            value = Math.Max(0.1, value);
            // The lower bound is 0.1 and there is no upper bound: 0.03 becomes 0.1, 2.4 stays 2.4,
            // and NaN became 1.0 above.
            return value;
        }

        // Callback method that listens for changes in value
        static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Static change callback. It unboxes the old and new values as doubles and passes them
            // to the overridable instance handler, but only for a mainMicos target.
            var mainWindow = o as mainMicos;
            if (mainWindow != null)
                mainWindow.OnScaleValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        // Instance method to care about ScaleValues when it's changed
        protected virtual void OnScaleValueChanged(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// Wrapper over ScaleValueProperty through GetValue/SetValue, so bindings and code read the
        /// same stored value.
        /// </summary>
        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }
        /// <summary>
        /// Each size change of the main grid recomputes ScaleValue from the window's current actual
        /// size.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, EventArgs e)
        {
            CalculateScale();
        }

        // This function does the magic
        // -----------------------------
        // Calculates a scale value based on the main grid's current
        // width/height and original width/height ratio.
        private void CalculateScale()
        {
            // Which contrain it uses to scale, witdh or height?
            double yScale = ActualHeight / 570d;
            // The reference layout is 720 wide and 570 high. For example, a 1080×570 window gives
            // xScale 1.5 and yScale 1.0.
            double xScale = ActualWidth / 720d;


            // Taking the smaller ratio keeps the whole layout visible in the tighter dimension. In
            // the 1080×570 case the result is 1.0, and horizontal space is left over.
            double value = Math.Min(xScale, yScale);
            // The value is passed through the static coercion path so the NaN and minimum rules
            // apply. For example, a 60×57 window gives Min(0.0833, 0.1) = 0.0833, which is raised
            // to 0.1.
            ScaleValue = (double)OnCoerceScaleValue(mainWin
                                                                    , value);
        }

        /// <summary>
        /// The setter swaps in a new collection instance. The field starts as an empty collection,
        /// so it is never null before first use.
        /// </summary>
        public ObservableCollection<string> AxisVals
        {
            get
            {
                return _AxisVals;
            }
            set
            {
                _AxisVals = value;
            }
        }

        /// <summary>
        /// Read-only view. iniVisualElements fills it with "None", then "Custom File Upload", then
        /// the name of each .mxc file in the Standard_Settings_Files folder.
        /// </summary>
        public ObservableCollection<string> Settings_names
        {
            get { return _Settings_names; }
        }

        /// <summary>
        /// Window_Loaded hands this collection to micUtils.populateDecArray with a count of 100.
        /// </summary>
        public ObservableCollection<string> AddressVals
        {
            get
            {
                return _AddressVals;
            }
            set
            {
                _AddressVals = value;
            }
        }

        public Dictionary<int, string> Axis_display_units
        {
            get
            {
                return _Axis_display_units;
            }
            set
            {
                _Axis_display_units = value;
            }
        }

        /// <summary>
        /// Plain holder for queued mcMessage objects; it raises no change notification.
        /// </summary>
        public Queue<mcMessage> MsgQue
        {
            get { return _msgQue; }
            set
            {
                _msgQue = value;
            }
        }

        /// <summary>
        /// procMsgParameters reads Axis and Command from this message to decide whether a reply is
        /// a version reply, and for which axis.
        /// </summary>
        public mcMessage myMsg
        {
            get { return _myMsg; }
            set
            {
                _myMsg = value;
            }
        }

        /// <summary>
        /// Set to 0 in Window_Loaded and again whenever a reply decodes to rxState.STA.
        /// </summary>
        public int CommACKNAK
        {
            get { return _CommACKNAK; }
            set
            {
                _CommACKNAK = value;
            }
        }


        /// <summary>
        /// Port count from the last poll. hndlQueryAvailableSerialPorts rebuilds the port list only
        /// when the live count differs from it.
        /// </summary>
        public int qaspCount
        {
            get { return _qaspCount; }
            set
            {
                _qaspCount = value;
            }
        }

        /// <summary>
        /// When set, the next STA reply clears it and turns position and system-status polling back
        /// on at their normal delays.
        /// </summary>
        public bool homeActive
        {
            get { return _homeActive; }
            set
            {
                _homeActive = value;
            }
        }

        /// <summary>
        /// While set, MOT replies do not touch the motor radio buttons. It is cleared when a MOT
        /// reply equals "1" once '#' characters are removed.
        /// </summary>
        public bool flagClickE
        {
            get { return _flagClickE; }
            set
            {
                _flagClickE = value;
            }
        }

        /// <summary>
        /// Counterpart of flagClickE, cleared by a MOT reply equal to "0" without '#'. It is
        /// checked first when both flags are set.
        /// </summary>
        public bool flagClickD
        {
            get { return _flagClickD; }
            set
            {
                _flagClickD = value;
            }
        }

        /// <summary>
        /// Together with flagCommand, this marks a MOT reply as the answer to a typed command. The
        /// reply must contain no comma; it is then echoed to tbTermRaw and both flags are cleared.
        /// </summary>
        public bool flagCommandM
        {
            get { return _flagCommandM; }
            set
            {
                _flagCommandM = value;
            }
        }

        public bool flagCommandS
        {
            get { return _flagCommandS; }
            set
            {
                _flagCommandS = value;
            }
        }
        /// <summary>
        /// The POS counterpart: the reply must contain a comma before it is echoed and the flags
        /// are cleared.
        /// </summary>
        public bool flagCommandP
        {
            get { return _flagCommandP; }
            set
            {
                _flagCommandP = value;
            }
        }
        /// <summary>
        /// Master switch for the echo path in procMsgParameters. It takes effect only when one of
        /// the M, P or S flags or commandVER is also set.
        /// </summary>
        public bool flagCommand
        {
            get { return _flagCommand; }
            set
            {
                _flagCommand = value;
            }
        }

        /// <summary>
        /// When true, the echo writes only the "&lt;-" reply line and omits the "-&gt;" line built
        /// from tbCmdStr.
        /// </summary>
        public bool enterKey
        {
            get { return _enterKey; }
            set
            {
                _enterKey = value;
            }
        }
        /// <summary>
        /// Exposes nd_conf_flag. procMsgParameters sets it true only for a NanoDrive version reply
        /// and false for any other non-VER-matched reply in the Command or Program Creator tab.
        /// </summary>
        public bool NdConfFlag
        {
            get { return nd_conf_flag; }
            set
            {
                nd_conf_flag = value;
            }
        }
        /// <summary>
        /// Array of 100 entries indexed by axis number minus one. An entry is set to 1 when that
        /// axis answers VER as a NanoDrive or MMC-110.
        /// </summary>
        public int[] Mmc110PgmFlag
        {
            get { return mmc110_pgm_flag; }
            set
            {
                mmc110_pgm_flag = value;
            }
        }
        public bool axis_change_flag
        {
            get { return _axis_change_flag; }
            set
            {
                _axis_change_flag = value;
            }
        }

        /// <summary>
        /// In the pending-command path it clears flagCommand on a VER reply. In the Command tab it
        /// suppresses echoing one reply and is then cleared.
        /// </summary>
        public bool commandVER
        {
            get { return _commandVER; }
            set
            {
                _commandVER = value;
            }
        }
        public int qsState
        {
            get { return _qsState; }
            set
            {
                _qsState = value;
            }
        }

        public int qsSubState
        {
            get { return _qsSubState; }
            set
            {
                _qsSubState = value;
            }
        }

        public int rpDelayCount
        {
            get { return _rpDelayCount; }
            set
            {
                _rpDelayCount = value;
            }
        }

        public string TestMaxPosition
        {
            get { return _TestMaxPosition; }
            set
            {
                _TestMaxPosition = value;
            }
        }

        public string TestMinPosition
        {
            get { return _TestMinPosition; }
            set
            {
                _TestMinPosition = value;
            }
        }

        public string TestActiveMaxPosition
        {
            get { return _TestActiveMaxPosition; }
            set
            {
                _TestActiveMaxPosition = value;
            }
        }

        public string TestActiveMinPosition
        {
            get { return _TestActiveMinPosition; }
            set
            {
                _TestActiveMinPosition = value;
            }
        }


        public int TestCount
        {
            get { return _TestCount; }
            set
            {
                _TestCount = value;
            }
        }

        public bool TestIsActive
        {
            get { return _TestIsActive; }
            set
            {
                _TestIsActive = value;
            }
        }

        public bool LoopIsActive
        {
            get { return _LoopIsActive; }
            set
            {
                _LoopIsActive = value;
            }
        }

        public int utmDelay
        {
            get { return _utmDelay; }
            set
            {
                _utmDelay = value;
            }
        }

        public ObservableCollection<mcTestPoint> MyTestLog
        {
            get { return _myTestLog; }
            set
            {
                _myTestLog = value;
            }
        }


        public int suState
        {
            get { return _suState; }
            set
            {
                _suState = value;
            }
        }

        public int cvState
        {
            get { return _cvState; }
            set
            {
                _cvState = value;
            }
        }

        public int sqState
        {
            get { return _sqState; }
            set
            {
                _sqState = value;
            }
        }

        public int stagePropertiesLoaded
        {
            get { return _stagePropertiesLoaded; }
            set
            {
                _stagePropertiesLoaded = value;
            }
        }

        /// <summary>
        /// Delegates queued by the timer tick handlers through Dispatcher.BeginInvoke.
        /// InitializeNonVisualElements binds these fields to their hndl handlers, so it must run
        /// before any timer ticks.
        /// </summary>
        private event mainMicos.delProcessMsg eventIncomingMsg;
        private event mainMicos.delUpdateConnStatus eventUpdateConnStatus;
        private event mainMicos.delUpdateStage eventUpdateStage;
        private event mainMicos.delUpdateStageProperties eventUpdateStageProperties;
        private event mainMicos.delUpdateByteStatus eventUpdateByteStatus;
        private event mainMicos.delUpdateTestMovement eventUpdateTestMovement;
        private event mainMicos.delUpdateLoopMovement eventUpdateLoopMovement;
        private event mainMicos.delRequestPosition eventRequestPosition;
        private event mainMicos.delHideProgressBar eventHideProgressBar;
        private event mainMicos.delQueryAvailableSerialPorts eventQueryAvailableSerialPorts;

        #region private "globals"
        private ObservableCollection<string> _AxisVals = new ObservableCollection<string>();
        private ObservableCollection<string> _Settings_names = new ObservableCollection<string>();
        private ObservableCollection<string> _AddressVals = new ObservableCollection<string>();
        private Dictionary<int, string> _Axis_display_units = new Dictionary<int, string>();

        /// <summary>
        /// Built at field initialization with the MaximumAxisScan setting. Window_Loaded later
        /// subscribes TransmitCommand to its Transmit event.
        /// </summary>
        public mcMMC100 myController = new mcMMC100(Properties.Settings.Default.MaximumAxisScan);
        private mcInstruction myInst = new mcInstruction();

        /// <summary>
        /// A parsed axis of 1 to 100 maps to indices 0 to 99. Axis 0 or anything above 100 throws
        /// inside procMsgParameters, and the surrounding catch swallows it.
        /// </summary>
        private int[] mmc110_pgm_flag = new int[100];

        /// <summary>
        /// Kept as lists so position and encoder text boxes can be handled as a group.
        /// </summary>
        private List<System.Windows.Controls.TextBox> positionTextBoxes = new List<System.Windows.Controls.TextBox>();
        private List<System.Windows.Controls.TextBox> encoderTextBoxes = new List<System.Windows.Controls.TextBox>();

        #region Test log positon markers
        bool checking = false;
        #endregion

        private int CmdCount = 0;
        private int cmdcounts = 0;  

        private String CMD1 = "";
        private String CMD2 = "";
        private String CMD3 = "";
        private String CMD4 = "";
        private String CMD5 = "";
        private String CMD6 = "";

        string IP_Trace_Buffer = "";

        #region Handling Methods
        /// <summary>
        /// procMsgParameters reads settingsUploading and settingsVerifying. When uploading, MOT and
        /// other non-STA, non-POS replies are collected in settings_responses. When verifying, they
        /// go to fillCommandMessage.
        /// </summary>
        private bool _settingsUploading = false;
        private bool _settingsVerifying = false;
        private bool _custom_settings_file_selected = false;

        private List<string> _settings_responses = new List<string>();

        private List<string> _msg_responses = new List<string>();

        private List<string> _programCMDS = new List<string>();
        private List<string> _currentPrograms = new List<string>();
        /// <summary>
        /// Upper limit on the number of stored programs.
        /// </summary>
        private int _MAX_PROGRAMS = 16;

        /// <summary>
        /// Three-letter command mnemonics allowed for MMC-100 axes. A repeated entry such as HCG
        /// does not change whether a mnemonic is in the list.
        /// </summary>
        private string[] _MMC_100_allowedCommands = new string[] { "ACC", "AMX", "DEC", "REZ", "VMX", "VEL", "MOT", "HVL", "FBK", "MPL", "ENC", "EAD", "EPL", "DBD", "HCG", "PID", "HCG", "HDX", "HSC", "EDV", "LPL", "LCG", "LDR", "TLN", "TLP", "ANR", "IOF", "IOD", "PGL", "PGS", "SVP" };
        private string[] _MMC_200_allowedCommands = new string[] { "ACC", "AMX", "DEC", "FBK", "FSR", "GRR", "HVL", "LSP", "MCM", "MCR", "MCS", "MOT", "MPL", "UST", "VEL", "VMX", "ENC", "EAD", "EPL", "DBD", "HCG", "HDX", "HSC", "PID", "EDV", "LPL", "LCG", "LDR", "TLN", "TLP", "ANR", "CFG", "CST", "CVL", "DST", "DTG", "ERG", "IOF", "IOD", "ITG", "IST", "IWL", "PGL", "PGS", "SVP" };
        /// <summary>
        /// The NanoDrive list is the widest. It also holds the lower-case forms mot, amx, vmx, pos
        /// and sta, so an exact-match lookup also accepts those five in lower case.
        /// </summary>
        private string[] _NanoDrive_allowedCommands = new string[] { "ACC", "AMX", "ANR", "CER", "CVL", "DAT", "DBD", "DEC", "DEF", "EAD", "EMF", "ENC", "END", "EPL", "ERA", "ERR", "EST", "EXC", "FBK", "FFP", "FSR", "HCG", "HOM", "HST", "INI", "INP", "IWL", "JAC", "JOG", "LCG", "LDP", "LDR", "LPL", "LRB", "LSP", "LST", "MFE", "MLN", "MLP", "MOT", "MPL", "MSA", "MSR", "MTC", "MTD", "MTP", "MTV", "MVA", "MVR", "PGL", "PGM", "PGS", "PID", "POS", "PWM", "REZ", "RUN", "SAV", "STA", "STP", "SVP", "SYN", "TLN", "TLP", "TRA", "VEL", "VER", "VMX", "VRT", "WST", "WSY", "WTM", "ZRO",
        "HVL", "PID", "HDX", "HSC", "EDV", "IOF", "IOD", "GRR", "MCM", "MCR", "MCS", "UST", "CFG", "CST", "ITG", "IST", "DST", "DTG", "ERG", "ITG", "IST", "mot", "amx", "vmx", "pos", "sta"};

        /// <summary>
        /// Mnemonic lists grouped by drive type: piezo, stepper and ND.
        /// </summary>
        private string[] piezo = new string[] { "ACC", "AMX", "DEC", "REZ", "VMX", "VEL", "MOT", "HVL", "FBK", "MPL", "ENC", "EAD", "EPL", "DBD", "HCG", "PID", "HCG", "HDX", "HSC", "EDV", "LPL", "LCG", "LDR", "TLN", "TLP", "ANR", "PGL", "PGS", "SVP", "FSR", "LSP" };
        private string[] stepper = new string[] { "ACC", "AMX", "DEC", "FBK", "FSR", "GRR", "HVL", "LSP", "MCM", "MCR", "MCS", "MOT", "MPL", "UST", "VEL", "VMX", "ENC", "EAD", "EPL", "DBD", "HCG", "HDX", "HSC", "PID", "EDV", "LPL", "LCG", "LDR", "TLN", "TLP", "ANR", "CFG", "CST", "CVL", "DST", "DTG", "ERG", "ITG", "IST", "IWL", "PGL", "PGS", "SVP" };
        private string[] ND = new string[] { "ACC", "AMX", "DEC", "REZ", "VMX", "MOT", "VEL", "FBK", "EMF", "MTC", "MTP", "MTV", "PWM", "MPL", "ENC", "EAD", "EPL", "DBD", "MFE", "HCG", "LPL", "LCG", "LRB", "LDR", "TLN", "TLP", "ANR", "PGS", "FSR", "LSP", "PGL", "SVP" };


        #endregion

        List<string> motor_settings = new List<string>();
        List<string> encoder_settings = new List<string>();
        List<string> limit_settings = new List<string>();
        List<string> controller_settings = new List<string>();

        /// <summary>
        /// Starts true for the first pass of any logic that runs only once.
        /// </summary>
        private bool firstRun = true;

        #region Command History lists

        /// <summary>
        /// Typed-command history, with cmd_index as the current position in it.
        /// </summary>
        List<string> commands = new List<string>();
        int cmd_index = 0;

        #endregion

        #region Trace 
        /// <summary>
        /// While true, POS replies leave the graph and position text boxes unchanged, so they do
        /// not write over trace data.
        /// </summary>
        bool tracing = false;

        private List<Double> TraceCalcValues = new List<Double>();
        private List<Double> TraceEncValues = new List<Double>();
        private List<Double> TraceDACValues = new List<Double>();
        #endregion

        /// <summary>
        /// Connection flag, false until a port is opened.
        /// </summary>
        private bool COM_Connected = false;

        private bool tabbing = false;

        /// <summary>
        /// Name of the active tab. procMsgParameters branches on "Command", "Program Creator" and
        /// "Post-Post-System", so the starting value routes replies through the Command tab logic.
        /// </summary>
        private string tab_name = "Command";

        /// <summary>
        /// This starts true, so "Post-Post-System" replies are stored into axisVersionNames without any
        /// prior step.
        /// </summary>
        private bool axisVersionQueryPending = true;

        #endregion

        #region Renaming Functionality
        /// <summary>
        /// Maps each renamed tree item to its new name.
        /// </summary>
        Dictionary<TreeViewItem, string> renamedItems = new Dictionary<TreeViewItem, string>();
        #endregion

        #region "ini"
        /// <summary>
        /// Constructor 
        /// </summary>
        public mainMicos()
        {
            // InitializeComponent runs first because LoadData and iniVisualElements use named XAML
            // controls. iniFilePath is set last, to settings.ini in the application base
            // directory.
            InitializeComponent();
            LoadData();
            this.iniVisualElements();
            iniFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                "settings.ini");
        }

        /// <summary>
        /// Invoked when the UCserialPort inits are complete
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the culture of the current UI thread to en-US before anything is parsed or
            // formatted. With it, values such as the "{0:0.000000}" position strings use '.' as
            // the decimal separator.
            forceGlobalToUS();

            // Passes AddressVals and the count 100 to the shared helper.
            micUtils.populateDecArray(this.AddressVals, 100);

            // The event delegates are bound before any timer is created, and the serial setup runs
            // next, before the timers start.
            this.InitializeNonVisualElements();
            this.iniSerial();


            // to be safe, declare that we want to handle the mc transmitter 'tx'
            myController.Transmit += new mcMMC100.TransmitHandler(this.TransmitCommand);

            // Only iniTmrSystemUpdate enables its timer at creation. The port-query timer starts
            // off and is enabled a few lines below.
            this.iniTmrChangeValidation();
            this.iniTmrRequestPosition();
            this.iniTmrTestMovement();
            this.iniTmrSystemUpdate();
            this.iniTmrHideProgressBar();
            this.iniTimerQueryAvailableSerialPorts();

            this.iniTmrLoopMovement();
            this.constructTmrQuerySystem();
 



            // The test log starts empty for each window load.
            this.MyTestLog = new ObservableCollection<mcTestPoint>();

            this.CommACKNAK = 0;

            // Enables port polling and zeroes qaspCount, so the first tick rebuilds the list
            // whenever at least one port is present.
            this.enableQueryAvailablePorts();

            // Resets every pending-reply flag so that no reply is treated as the answer to an
            // earlier command.
            homeActive = false;
            flagClickE = false;
            flagClickD = false;
            flagCommand = false;
            flagCommandM = false;
            flagCommandP = false;
            flagCommandS = false;
            enterKey = false;
            settingsVerifying = false;
            nd_conf_flag = false;

            // Clears the per-axis program flag for every one of the 100 entries.
            for (int i = 0; i < mmc110_pgm_flag.Length; i++)
            {
                mmc110_pgm_flag[i] = 0;
            }

            axis_change_flag = false;

            commandVER = false;
        }

        /// <summary>
        /// Window close and file save event
        /// Saves state of current settings
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Application settings are saved first, so they are kept even if the controller save
            // below fails.
            Properties.Settings.Default.Save();

            if (graph != null)
            {
                graph.Close();
            }
            // Controller settings are saved only while a serial or network link is open. Any
            // exception is swallowed so the window still closes.
            if (myPort.IsOpen == true || myPort.IS_IP_OPEN())
            {
                try
                {
                    SaveSetting();
                }
                catch (Exception)
                {
                }
            }
            // For a network link, the status message is hidden before the connection is closed.
            if (myPort.IS_IP_OPEN())
            {
                lblDisplayStatusMessaage.Visibility = Visibility.Hidden;
                lblDisplayStatusMessaage.Opacity = 0.0;

                myPort.IP_CLOSE();
            }
        }

        void forceGlobalToUS()
        {
            try
            {
                // Only this thread's culture changes. Other threads keep their own culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            }
            catch (Exception ex)
            {
                throw (ex);
            }


        }

        /// <summary>
        /// Invoked at the begining of constructor.
        /// </summary>
        public void iniVisualElements()
        {
            // The title is built from the Version application setting.
            Title = "Northwind Motion Controller Platform : v" + Properties.Settings.Default.Version;

            // Selects the first axis so the command combo box is never empty on start.
            cbCmdAxis.SelectedIndex = 0;

            this.UpdateDisplaySteps();

            // Add a "New program" as 
            ComboBoxItem myComboBoxItem = new System.Windows.Controls.ComboBoxItem();
            // "New Program" is always the first entry in the program list, and the editor starts
            // blank.
            myComboBoxItem.Content = "New Program";
            pgmListBox.Items.Add(myComboBoxItem);
            pgmListBox.SelectedIndex = 0;
            PGM_TextBox.Document.Blocks.Clear();


            // These two fixed names come first, so the .mxc file names start at index 2.
            this.Settings_names.Add("None");
            this.Settings_names.Add("Custom File Upload");

            // The folder is read relative to the executable. If it does not exist, GetFiles throws
            // DirectoryNotFoundException during construction.
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "Standard_Settings_Files");
            FileInfo[] Files = d.GetFiles("*.mxc");
            foreach (FileInfo file in Files)
            {
                this.Settings_names.Add(file.Name);
            }
            //main app window
            //Disable elements until connection is made
            lblBytesOut.Visibility = Visibility.Hidden;
            // The byte counters, their rectangles and the help menu stay hidden until a connection
            // is made.
            lblBytesIn.Visibility = Visibility.Hidden;
            slblBytesIn.Visibility = Visibility.Hidden;
            slblBytesOut.Visibility = Visibility.Hidden;
            rectBytesIn.Visibility = Visibility.Hidden;
            rectBytesOut.Visibility = Visibility.Hidden;
            miHelp.Visibility = Visibility.Hidden;
            lblBytesOut.Visibility = Visibility.Hidden;
            lblBytesIn.Visibility = Visibility.Hidden;
            slblBytesIn.Visibility = Visibility.Hidden;
            slblBytesOut.Visibility = Visibility.Hidden;
            rectBytesIn.Visibility = Visibility.Hidden;
            rectBytesOut.Visibility = Visibility.Hidden;
            miHelp.Visibility = Visibility.Hidden;
        }

        public void InitializeNonVisualElements()
        {
            // Binds each event field to its handler. The timers later queue these fields onto the
            // dispatcher.
            eventUpdateConnStatus =
                new mainMicos.delUpdateConnStatus(hndlPortStatusChange);
            eventIncomingMsg = new mainMicos.delProcessMsg(hndlMsg);
            eventUpdateStageProperties = new mainMicos.delUpdateStageProperties(hndlUpdateStageProperties);
            eventUpdateStage = new mainMicos.delUpdateStage(hndlUpdateStage);
            eventUpdateByteStatus = new mainMicos.delUpdateByteStatus(hndlUpdateByteStatus);

            eventUpdateLoopMovement = new mainMicos.delUpdateLoopMovement(hndlUpdateLoopMovement);

            eventRequestPosition = new mainMicos.delRequestPosition(hndlRequestPosition);

            eventHideProgressBar = new mainMicos.delHideProgressBar(hndlHideProgressBar);

            eventQueryAvailableSerialPorts = new mainMicos.delQueryAvailableSerialPorts(hndlQueryAvailableSerialPorts);
        }


        /// <summary>
        /// This is called when a COM port message is received.
        /// It merges the response with the sent commands for display.
        /// </summary>
        /// <param name="msg"></param>
        void procMsgTerminal(string msg)
        {
            // The stage decoder runs first because it sets myController.State, which decides the
            // error display below.
            String strToDisplay;

            // The reply is copied into a StringBuilder and then formatted by PaintTerminal.
            StringBuilder terseCmd = new StringBuilder(msg);
                
            try
            {
                // When the decoded state is ERR, the formatted error is put in front of the
                // existing text, so the newest error shows at the top.
                myController.decodeStageResponse(msg);
                if (myController.State == rxState.ERR)
                    tbSystemErrors.Text = myController.ActiveStage.PaintTerminal(msg) + tbSystemErrors.Text;
                strToDisplay = myController.ActiveStage.PaintTerminal(terseCmd.ToString());

                // Empty formatted output is not written, so no blank lines are added to tbTerm.
                if(strToDisplay != "")
                    tbTerm.AppendText(strToDisplay + "\r\n");
            }
            catch (Exception ex)
            {
                // Decode or format failures are only traced, so one bad reply does not stop later
                // replies.
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The msg argument is ignored. The labels show the port's running outgoing and incoming
        /// message counts.
        /// </summary>
        void procMsgCount(string msg)
        {
            lblBytesOut.Content = myPort.OutMsgCount.ToString();
            lblBytesIn.Content = myPort.InMsgCount.ToString();
        }

        async void procMsgParameters(string msg)
        {
            // Pending-command path: a reply counts as the answer to a typed command only when
            // flagCommand is set, a matching sub-flag is set and the decoded state matches.
            // Otherwise the reply falls through to the routing in the else branch.
            if (flagCommand && (flagCommandM || flagCommandP || flagCommandS || commandVER))
            {
                // MOT and STA replies must contain no comma, while POS replies must contain one. A
                // reply with the wrong shape leaves the flags set, waiting for the next one.
                if (flagCommandM && myController.State == rxState.MOT)
                {
                    if (!msg.Contains(",") && !msg.Equals(null))
                    {
                        if (!enterKey) { tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n"); }
                        tbTermRaw.AppendText("<- " + msg + "\r\n");
                        flagCommandM = false;
                        flagCommand = false;

                    }
                }
                if (flagCommandP && myController.State == rxState.POS)
                {
                    if (msg.Contains(",") && !msg.Equals(null))
                    {
                        if (!enterKey) { tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n"); }
                        tbTermRaw.AppendText("<- " + msg + "\r\n");
                        flagCommandP = false;
                        flagCommand = false;
                    }
                }
                if (flagCommandS && myController.State == rxState.STA)
                {
                    if (!msg.Contains(",") && !msg.Equals(null))
                    {
                        if (!enterKey) { tbTermRaw.AppendText("-> " + tbCmdStr.Text + "\r\n"); }
                        tbTermRaw.AppendText("<- " + msg + "\r\n");
                        flagCommandS = false;
                        flagCommand = false;
                    }
                }

                // A pending VER answer is written to the console, not the terminal, and clears
                // both flags.
                if(commandVER && myController.State == rxState.VER)
                {
                    Console.WriteLine("commandflag : {0}", msg);
                    commandVER = false;
                    flagCommand = false;
                }
            }

            else
            {
                // With no command pending, STA, MOT and POS replies are echoed only if the
                // matching Display...InTerminal setting is on.
                if (myController.State == rxState.STA)
                {
                    if (Properties.Settings.Default.DisplaySystemStatusInTerminal)
                        tbTermRaw.AppendText("<- " + msg + "\r\n");//Response Status
                }
                else if (myController.State == rxState.MOT)
                {
                    if (Properties.Settings.Default.DisplayMotorOnInTerminal)
                        tbTermRaw.AppendText("<- " + msg + "\r\n");//Response flag
                    // Motor-on replies are also collected during a settings upload and passed on
                    // during verification.
                    if (settingsUploading)
                        settings_responses.Add(msg);
                    if (settingsVerifying)
                        this.fillCommandMessage(msg);

                }
                else if (myController.State == rxState.POS)
                {
                    if (Properties.Settings.Default.DisplayPositionInTerminal)
                        tbTermRaw.AppendText("<- " + msg + "\r\n");
                }
                else
                {
                    // All other states are fed to upload and verify first, and then to the
                    // tab-specific handling below.
                    if (settingsUploading)
                        settings_responses.Add(msg);
                    if (settingsVerifying)
                        this.fillCommandMessage(msg);
                    if (!settingsUploading && tab_name == "Command")
                    {
                        // When the network link is open and msg has a '#' at index IP_REPLY_PREFIX_LENGTH,
                        // everything before that index is dropped. The length check keeps the
                        // index inside the string.
                        if (myPort.IS_IP_OPEN() && msg.Length > IP_REPLY_PREFIX_LENGTH && msg[IP_REPLY_PREFIX_LENGTH] == '#') { msg = msg.Substring(IP_REPLY_PREFIX_LENGTH); }
                        // A pending commandVER swallows exactly one echo and is then cleared.
                        if (commandVER)
                        {
                            commandVER = false;
                        }
                        else
                        {
                            tbTermRaw.AppendText("<- " + msg + "\r\n");
                        }
                        try
                        {
                            // myMsg.Axis must parse as an integer. If it does not, the catch
                            // swallows the error, and NdConfFlag then keeps its earlier value
                            // because no branch ran.
                            int axis_detect = int.Parse(myMsg.Axis);

                            // Every non-VER reply in this tab resets NdConfFlag to false, so
                            // the flag only describes the reply that came just before.
                            // Substring(1, 9) skips the first character and needs msg to be at
                            // least 10 characters long; a shorter reply throws, and the catch
                            // below swallows it.
                            if (myMsg.Command == ("VER") && msg.Substring(1, 9) == "NanoDrive")
                            {
                                // For example, a VER reply for axis 3 whose characters 1 to 9 read
                                // "NanoDrive" sets mmc110_pgm_flag[2] to 1 and NdConfFlag to true.
                                mmc110_pgm_flag[axis_detect - 1] = 1;
                                NdConfFlag = true;
                            }
                            else if (myMsg.Command == ("VER") && msg.Substring(1, 7) == "MMC-110")
                            {
                                // An MMC-110 reply marks the axis in the same way but leaves
                                // NdConfFlag false.
                                mmc110_pgm_flag[axis_detect - 1] = 1;
                                NdConfFlag = false;

                            }
                            else
                            {
                                NdConfFlag = false;
                            }
                        }
                        catch
                        {

                        }
                    }
                    // In the Program Creator tab the same classification runs without echoing the
                    // reply to the terminal.
                    if (!settingsUploading && tab_name == "Program Creator")
                    {
                        try
                        {
                            int axis_detect = int.Parse(myMsg.Axis);
                            // This tab matches the longer prefix "NanoDrive_v", so Substring(1, 11)
                            // needs at least 12 characters in msg. As in the Command tab, a reply
                            // too short for it, or an axis that does not parse, is swallowed by
                            // the catch below.
                            if (myMsg.Command == ("VER") && msg.Substring(1, 11) == "NanoDrive_v")
                            {
                                mmc110_pgm_flag[axis_detect - 1] = 1;
                                NdConfFlag = true;

                            }
                            else if (myMsg.Command == ("VER") && msg.Substring(1, 7) == "MMC-110")
                            {
                                mmc110_pgm_flag[axis_detect - 1] = 1;
                                NdConfFlag = false;

                            }
                            else
                            {
                                NdConfFlag = false;
                            }
                        }
                        catch
                        {

                        }
                    }
                    // Replies in any tab other than Command and Post-Post-System are only written
                    // to the console.
                    if ((tab_name != "Command") && (tab_name != "Post-Post-System"))
                    {
                        Console.WriteLine(msg);
                    }
                    // The VER reply is stored at versionQueryAxis - 1. If that index is out of range,
                    // the exception is swallowed before tabTimeout.Stop, so the timer keeps
                    // running.
                    if (axisVersionQueryPending && tab_name == "Post-Post-System")
                    {
                        try
                        {
                            Console.WriteLine("SATVI_Flag is true");
                            Console.WriteLine("These are the following responses from " + versionQueryAxis.ToString() + "VER?: ");

                            // For example, versionQueryAxis 2 stores the reply in
                            // axisVersionNames[1]. Only after a successful store does tabTimeout
                            // stop.
                            axisVersionNames[versionQueryAxis - 1] = msg;
                            Console.WriteLine(axisVersionNames[versionQueryAxis - 1].ToString());
                            tabTimeout.Stop();
                        }
                        catch { }
                    }
                }
            }


            // A second pass over the decoded state, after the display logic above. It runs on
            // every reply, including ones just consumed by the pending-command path.
            switch (myController.State)
            {
                case rxState.STA:
                    // When a homing sequence has ended, the STA reply restarts position and
                    // system-status polling at the normal delays.
                    if (homeActive)
                    {
                        homeActive = false;
                        this.turnOnRequestPosition(POSITION_REQUEST_DELAY_NORMAL);
                        this.turnOnRequestSystemStatus(SYSTEM_STATUS_DELAY_NORMAL);
                    }
                    // Any STA reply resets CommACKNAK to 0.
                    this.CommACKNAK = 0;
                    break;
                case rxState.MOT:
                    // flagClickD is checked before flagClickE. While either flag is set, the radio
                    // buttons and btINI are left untouched until the expected reply arrives, with
                    // or without its '#' prefix.
                    if (flagClickD == true)
                    {
                        if (msg.Replace("#", "") == "0")
                        {
                            flagClickD = false;
                        }
                    }
                    else if (flagClickE == true)
                    {
                        if (msg.Replace("#", "") == "1")
                        {
                            flagClickE = false;
                        }
                    }
                    else
                    {
                        // Here the motor-on flag is read from the second character of the reply,
                        // so msg needs at least two characters.
                        if (msg.Substring(1, 1).Equals("1"))
                        {
                            // Motor on: the motor radio buttons and btINI are made clickable and
                            // fully opaque, enable is checked and iniBool is cleared. Motor off
                            // only swaps the checks.
                            Console.WriteLine("MotorOn is 1");
                            this.rbMOTe.Focusable = true;
                            this.rbMOTe.IsHitTestVisible = true;
                            this.rbMOTe.Opacity = 1;

                            this.rbMOTd.Focusable = true;
                            this.rbMOTd.IsHitTestVisible = true;
                            this.rbMOTd.Opacity = 1;

                            this.btINI.Focusable = true;
                            this.btINI.IsHitTestVisible = true;
                            this.btINI.Opacity = 1;

                            this.rbMOTe.IsChecked = true;
                            this.rbMOTd.IsChecked = false;

                            iniBool = false;
                        }
                        else
                        {
                            this.rbMOTe.IsChecked = false;
                            this.rbMOTd.IsChecked = true;
                        }
                    }

                    break;
                case rxState.POS:


                    // Outside tracing, the graph (if open) and both position text boxes get the
                    // theoretical and encoder positions with six decimals.
                    if (!tracing)
                    {
                        try
                        {
                            if (graph != null)
                            {
                                graph.PositionEncoder = myController.ActiveStage.PositionEncoder;
                                graph.PositionTheoretical = myController.ActiveStage.PositionTheoretical;
                            }
                            tbMovePosTheoretical.Text = String.Format("{0:0.000000}", myController.ActiveStage.PositionTheoretical);
                            tbMovePosEncoder.Text = String.Format("{0:0.000000}", myController.ActiveStage.PositionEncoder);
                        }
                        catch
                        {
                            // A failure while formatting or updating is traced, and the text boxes
                            // keep their previous values.
                            Trace.WriteLine("Problem Converting Position");
                        }
                    }
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Setup a timer that on elapse will populate the cb with available serial port
        /// This serial port is probably a USB connection
        /// This timer is turned on and off by bit flag
        /// </summary>
        public void iniTimerQueryAvailableSerialPorts()
        {
            // Polls every 2 seconds but starts disabled. enableQueryAvailablePorts turns it on
            // from Window_Loaded.
            tmrQueryAvailableSerialPorts = new DispatcherTimer();
            tmrQueryAvailableSerialPorts.Interval = TimeSpan.FromMilliseconds(2000);
            tmrQueryAvailableSerialPorts.Tick += this.tmrQueryAvailableSerialPorts_Elapsed;
            tmrQueryAvailableSerialPorts.IsEnabled = false;
            // start the window with this timer off as flag is false
            qaspCount = 0;
        }

        /// <summary>
        /// This called when query timer expires
        /// The method uses the background thread to launch query?
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tmrQueryAvailableSerialPorts_Elapsed(object sender, EventArgs e)
        {
            // DispatcherTimer already ticks on the UI thread. The handler is queued rather than
            // called inline, so it runs as a separate dispatcher operation.
            this.Dispatcher.BeginInvoke(eventQueryAvailableSerialPorts);
        }

        void hndlQueryAvailableSerialPorts()
        {
            // The port list is rebuilt only when the live count differs from qaspCount. For
            // example, 2 ports recorded and one adapter removed gives a count of 1, so the list is
            // rebuilt and qaspCount becomes 1.
            if (!(qaspCount == myPort.AvailablePorts.Count))
            {
                this.populateAvailableSerialPorts();
                qaspCount = myPort.AvailablePorts.Count;
                try
                {
                    if (cbAvailableSerialPorts.Items.Count > 0)
                    {
                        // Looks in the status label for the "does not exist" message for the
                        // selected port. If it is there, the UI goes back to the closed state. A
                        // null SelectedItem throws here and is caught and traced below.
                        int disconnected = lblComStatus.Content.ToString().IndexOf("The port '" + cbAvailableSerialPorts.SelectedItem.ToString() + "' does not exist.");
                        if (disconnected != -1)
                        {

                            BrushConverter bc = new BrushConverter();
                            // The status rectangle is given its fixed closed-port color, the port
                            // picker is enabled again and the button goes back to "Open Port".
                            this.rectComStatus.Fill = (Brush)bc.ConvertFrom("#FF1E4389");

                            this.cbAvailableSerialPorts.IsEnabled = true;
                            this.btnComOpen.Content = "Open Port";

                            this.lblComStatus.Content =
                                String.Format("{0}", cbAvailableSerialPorts.SelectedItem.ToString() + " : Closed");
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }


        }

        void enableQueryAvailablePorts()
        {
            // With qaspCount at 0, the next tick rebuilds the list if at least one port exists.
            // When no ports exist, the counts are equal and nothing changes.
            this.tmrQueryAvailableSerialPorts.IsEnabled = true;
            qaspCount = 0;
        }

        /// <summary>
        /// This timer  turns progress bar and text on and off.
        /// </summary>
        public void iniTmrHideProgressBar()
        {
            tmrHideProgressBar = new DispatcherTimer();
            // Ticks every 100 ms. Each tick lowers the progress opacity by 0.02, so a fade from 1
            // to 0 takes about 50 ticks, roughly 5 seconds.
            tmrHideProgressBar.Interval = TimeSpan.FromMilliseconds(100);
            tmrHideProgressBar.Tick += this.tmrHideProgressBar_Elapsed;
            tmrHideProgressBar.IsEnabled = false;
        }




        void tmrHideProgressBar_Elapsed(object sender, EventArgs e)
        {
            // The fade step is queued on the dispatcher through the event field bound in
            // InitializeNonVisualElements.
            this.Dispatcher.BeginInvoke(eventHideProgressBar);
        }

        void hndlHideProgressBar()
        {
            if (!(pbDiscovery.Opacity == 0))
            {
                pbDiscovery.Opacity -= 0.02;
                lblProgress.Opacity -= 0.02;
                rectProgress.Opacity -= 0.02;
                // While a serial or network link is open and the label opacity has dropped below
                // zero, the progress bar is reset and the status message fades in by 0.02 per
                // tick. With no link, the message stays hidden.
                if ((myPort.IsOpen == true || myPort.IS_IP_OPEN()) && lblProgress.Opacity < 0)
                {
                    pbDiscovery.Value = pbDiscovery.Minimum;
                    lblDisplayStatusMessaage.Visibility = Visibility.Visible;
                    lblDisplayStatusMessaage.Opacity += 0.02;
                }
                else
                {
                    lblDisplayStatusMessaage.Visibility = Visibility.Hidden;
                    lblDisplayStatusMessaage.Opacity = 0.0;
                }

            }
            else tmrHideProgressBar.IsEnabled = false;

        }

        void restoreProgressBar()
        {
            // Restores full opacity on the progress bar, label and rectangle and hides the status
            // message, so the next fade starts from 1.
            this.pbDiscovery.Opacity = 1;
            this.lblProgress.Opacity = 1;

            lblDisplayStatusMessaage.Visibility = Visibility.Hidden;
            lblDisplayStatusMessaage.Opacity = 0.0;
            this.rectProgress.Opacity = 1;
        }

        /// <summary>
        /// Setup a timer that on elapse will request 
        /// the controller's system status.
        /// </summary>
        public void iniTmrSystemUpdate()
        {
            // suState starts at 0. The timer ticks every 500 ms and, unlike the other timers here,
            // is enabled as soon as it is built.
            suState = 0;

            tmrSystemUpdate = new DispatcherTimer();
            tmrSystemUpdate.Interval = TimeSpan.FromMilliseconds(500);
            tmrSystemUpdate.Tick += this.tmrSystemUpdate_Elapsed;
            tmrSystemUpdate.IsEnabled = true;
        }
        #endregion
    }
}
