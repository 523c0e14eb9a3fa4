using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using SELNOVIA.Controller;
using SELNOVIA.Controller.MMC100;
using SELNOVIA.COMM;
using LiveCharts;
using LiveCharts.Charts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Geared;
using LiveCharts.Wpf;

/* ======================================================================================================
the mainMicos class has within it:
1. A main message que that the class use for all its communication with the hardware
2. Serial port I/O support
3. TCP socket I/O support
*/

namespace WPF_MA10
{
    public partial class mainMicos : Window
    {

        // ------------------ Constant Support ----------------------------
        private const int MAX_AXIS_SCAN = 16;                   // maximum axis supported
        private const int STATUS_BYTE_IS_MOVING = 8;            // if bit is set, axis is moving
        /// <summary>
        /// Rapid polling comes 91 / 53 ≈ 1.7 times as often as normal polling, so it sends about
        /// 70% more position requests over the same link.
        /// </summary>
        private const int POSITION_REQUEST_DELAY_RAPID = 53;   // 53 is for when communicating over serial port baud 57600 w/ VEL at 200000 ticks
        private const int POSITION_REQUEST_DELAY_NORMAL = 91;   // nominal 
        /// <summary>
        /// At 20 ms per queue send, serial carries at most 50 queued messages per second. At 15 ms,
        /// Ethernet carries about 66. Shortening either interval raises the request rate on that
        /// link by the same ratio.
        /// </summary>
        private const int QueueSendTimer = 20;                  // nominal 20ms ( RS232C / Serial baud 57600 )
        private const int QueueSendTimerETH = 15;                // nominal 15ms ( ETHERNET )
        /// <summary>
        /// SLOW is 149 against NORMAL's 91, about 1.6 times the wait before the last motion
        /// start/stop status is shown.
        /// </summary>
        private const int SYSTEM_STATUS_DELAY_NORMAL = 91;      // purposely slow down last status display for motion start/stop
        private const int SYSTEM_STATUS_DELAY_SLOW = 149;        // extra slow down when using remote motion of a DC motor Controller
        private const int QUERY_SYSTEM_TIME = 200;
        private const int TRACE_TIMEOUT = 10;                    // traceTimeout ticks (1 s) before a trace download fails
        private const int TAB_TIMEOUT = 10;                      // tabTimeout ticks (50 ms) before a tab waits no longer
        private const int PWM_FREQUENCY_STEP = 20;               // PWM frequency list: 20, 40, 60, 80, 100
        private const int IP_REPLY_PREFIX_LENGTH = 20;           // Ethernet replies may carry this many characters before '#'

        // ------------------ Global Variables ----------------------------
        private wpfSettings mySettings;        // configuration MMC wide structure

        private GraphWindow graph;         // auxillary window used for laser sweeps and eta trace file sweeps

        private GraphWindow tracegraph;      // separate window for the trace feature in a separate window, ditto above

        public bool iniBool;        //1.14.0 - stop dialog boxes when opening window

        private SELNOVIA.COMM.ucCommSerial myPort;

        // ------------------ Global Variables ----------------------------

        private Queue<mcMessage> _msgQue;        // 20191107 msgQue is the class to manage presssent messages to the hardware controller

        private mcMessage _myMsg;      // use this message item to add new messages to the message queue

        private mcCommand actCmd;         // use this to access static method

        private IP_Config ipWindow;       // iniatilize a IP_Config object that is needed to communicate Ethernet


        // 2019.11.21
        // ------------  this entire section ties to the Devices Tree View item and how the connection if accomplished.
        private DispatcherTimer tmrQueryAvailableSerialPorts;
        private int _qaspCount;            // global variable set on the initial iteration state = 0

        // 2019.12.13 - relevant to Motion Tab
        private bool _homeActive;

        //2019.12.17 keystroke and click in double click method and validation field
        private bool _flagClickE;
        private bool _flagClickD;
        private bool _flagCommandM;
        private bool _flagCommandS;
        private bool _flagCommandP;
        private bool _flagCommand;
        private bool _enterKey;

        // 1.7.4
        private bool _axis_change_flag;

        // This is to keep the VER in the first position when uploading settings
        private bool _commandVER;

        // 2019.12.24 This timer is to hide the progress bar after the motion of setting the default distance is accomplished in Motion Tab
        private DispatcherTimer tmrHideProgressBar;

        /// <summary>
        /// A DispatcherTimer raises each Tick as a separate call on the UI thread, so a local
        /// variable is gone by the next tick. The step the system loop has reached is therefore
        /// kept in _qsState and _qsSubState between ticks.
        /// </summary>
        private DispatcherTimer tmrQuerySystem;        // system master state timer!!
        private int _qsState;
        private int _qsSubState;


        // 1.14.2 - Move outside the system state loop code to visual active screen reads of com and system status
        // tmrRequestPosition - Checks position and if Controller is moving frequently to update displayed position
        private DispatcherTimer tmrRequestPosition;
        private int _rpDelayCount;        // global variable that does not change to prevent CPU timer overhead

        // 2019.10.20.8:10 test program
        private DispatcherTimer tmrMotionTestProgram;
        private DispatcherTimer tmrMotionLoopProgram;
        private string _TestMaxPosition;       //16
        private string _TestMinPosition;       //20
        private string _TestActiveMaxPosition;     //64
        private string _TestActiveMinPosition;     //68
        private int _TestCount;
        private bool _TestIsActive;
        private bool _LoopIsActive;



        // bounce test
        private int _utmDelay;             // 2019.10.20 universal timing delay load per specified encoder resolution

        // 2019.10.20.8:10 test outcome with encoder and theory - must be in the main WPF class if it has to write to the gui screen
        private ObservableCollection<mcTestPoint> _myTestLog;

        // ------------  this entire section ties to the condition where a status register does not match the current status flags.
        private DispatcherTimer tmrSystemUpdate;
        /// <summary>
        /// Holds the tmrSystemUpdate step from one Tick to the next, for the same reason as
        /// _qsState.
        /// </summary>
        private int _suState;

        // 2019.12.27 - version 1.1.5

        //   this is a timer to create a small delay before changing validation buttons
        private DispatcherTimer tmrChangeValidation;

        // and for the global variable
        private int _cvState;

        // 2019.10.20.4:00  send queue is invoked on an external timer, with the display length in this main routine
        private DispatcherTimer tmrSendQueue;
        /// <summary>
        /// Holds the tmrSendQueue step from one Tick to the next. A Tick handler cannot carry it in
        /// a local.
        /// </summary>
        private int _sqState;

        // global variables
        private int _stagePropertiesLoaded;
        private int _CommACKNAK;

        // 1.16.6
        private string iniFilePath;
        /// <summary>
        /// Every read and write through the two profile calls below goes to this one section. A key
        /// name must therefore be unique among all the settings kept in the file at iniFilePath.
        /// </summary>
        private const string SectionName = "AppSettings";
        /// <summary>
        /// Writes key=val under [section] in the file. The file and section are created if absent,
        /// and an existing key is overwritten. A null val removes the key, and a null key removes
        /// the whole section.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// Copies the value of key into retVal, at most size characters including the terminator,
        /// and returns the count copied without the terminator. When the section or key is missing,
        /// def is copied instead. A value longer than size is cut short, not reported as an error.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);


        // timer to track if the hardware died on the loop
        private DispatcherTimer checkingTimeout;
        /// <summary>
        /// Counts checkingTimeout ticks. It lasts across Tick calls only because it is a field.
        /// </summary>
        private int checking_ticks;

        // 1.18.6
        private string _selectedSettingsFile;

        // 1.17.1 - for custon settings
        private string _custom_settings_file;

        // 1.17.1 - for too many commands sent to the controller
        private string _command_message;

        // 1.17.1 - for hanging connection lost
        private DispatcherTimer traceTimeout;
        /// <summary>
        /// Counts traceTimeout ticks between Tick calls.
        /// </summary>
        private int ticks;

        // for timeout on no IP address
        private DispatcherTimer tmr_ip_loss;

        private DispatcherTimer tabTimeout;
        /// <summary>
        /// Counts tabTimeout ticks between Tick calls.
        /// </summary>
        private int tab_ticks;
        private int num_of_commands;

        // This variable is to signal that the axes have been expanded at least once prior
        private int[] ThisIsNewAxis;
        private int[] axisVersionPending;
        private string[] axisVersionNames;

        // This array pertains to the names of the axis in the treeview in the System Tab
        private string[] renames;

        // This variable will contain the selected axis from the COMBO BOX in the SetupTab

        private int versionQueryAxis;

    }
}
