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
using finalTry_new;
using Microsoft.Win32;
using SELNOVIA.Controller;
using SELNOVIA.Controller.MMC100;
using SELNOVIA.COMM;
using SELNOVIA.DataStructures;
using LiveCharts;
using LiveCharts.Charts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Geared;
using LiveCharts.Wpf;

/* ======================================================================================================
the mainObnevio class has within it:
1. A main message que that the class use for all its communication with the hardware
2. Serial port I/O support
3. TCP socket I/O support
*/

namespace WPF_MA10
{
    public partial class mainObnevio : Window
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
        private const int TRACE_TIMEOUT = 10;
        private const int QUERY_SYSTEM_TIME = 200;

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
        private bool nd_conf_flag;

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
        private int _nullFlag;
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
        private static extern int GetPrivateProfileString(string section, string key, string def, string retVal, int size, string filePath);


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
        private int[] SystemAxesTreeViewItem;
        private string[] SATVI_names;

        // This array pertains to the names of the axis in the treeview in the System Tab
        private string[] renames;

        // This variable will contain the selected axis from the COMBO BOX in the SetupTab

        private int SATVI_axis;

        // ------------------ Named Window Elements ----------------------------
        internal mainObnevio mainWin;
        /// <summary>
        /// Each field in this section carries the name of an element in the window markup. Renaming
        /// one here means renaming the element there too.
        /// </summary>
        internal Grid MainGrid;
        internal ScaleTransform ApplicationScaleTransform;
        internal System.Windows.Shapes.Rectangle rectangle19;
        internal System.Windows.Shapes.Rectangle rectBytesIn;
        internal System.Windows.Shapes.Rectangle rectComStatus;
        internal System.Windows.Shapes.Rectangle rectBytesOut;
        internal System.Windows.Controls.Image image1;
        internal TabControl tcMain;
        internal TabItem tiCommands;
        internal System.Windows.Shapes.Rectangle rectangle9;
        internal TextBox tbCmdStr;
        internal Button btnCmdRead;
        internal Button btnCmdSend;
        internal Label label32;
        internal System.Windows.Shapes.Rectangle rectangle11;
        internal TreeView tvCommands;
        internal Label label35;
        internal Label label37;
        internal Label label30;
        internal System.Windows.Shapes.Rectangle rectangle13;
        internal Label label39;
        internal Label label40;
        internal TabControl tcCommands;
        internal TabItem tiTerminalRaw;
        internal TextBox tbTermRaw;
        internal TabItem tiCmdTerminal;
        internal TextBox tbTerm;
        internal TabItem tiInfo;
        internal TextBox tbCmdDesc;
        internal TextBox tbCmdExample;
        internal Label label33;
        internal Label label38;
        internal Button btnClearTerminal;
        internal TabItem tiMotion;
        internal System.Windows.Shapes.Rectangle rectangle31;
        internal System.Windows.Shapes.Rectangle rectangle2;
        internal Label label5;
        internal Label label6;
        internal Label label7;
        internal Label label8;
        internal System.Windows.Shapes.Rectangle rectangle4;
        internal TextBox tbCmdStr1;
        internal TextBox tbCmdStr2;
        internal TextBox tbCmdStr3;
        internal TextBox tbCmdStr4;
        internal TextBox tbCmdStr5;
        internal TextBox tbCmdStr6;
        internal CheckBox chb_TimerOn;
        internal TextBox tbLoopTimer;
        internal Label counter_value;
        internal RadioButton rbCMBp1;
        internal RadioButton rbCMBp2;
        internal RadioButton rbCMBp3;
        internal RadioButton rbCMBp4;
        internal RadioButton rbCMBp5;
        internal RadioButton rbCMBp6;
        internal Button btnSend1;
        internal Button btnSend2;
        internal Button btnSend3;
        internal Button btnSend4;
        internal Button btnSend5;
        internal Button btnSend6;
        internal Button btnLoopStop;
        internal Button btnMoveTargetPos1;
        internal Button btnMoveTargetPos2;
        internal Button btnMoveNegRPos;
        internal Label lblMotionTP1;
        internal Label lblMotionTP2;
        internal Label lblMotionInc;
        internal System.Windows.Shapes.Rectangle rectangle3;
        internal System.Windows.Shapes.Rectangle rectangle5;
        internal Label label13;
        internal Label lblMPVel;
        internal Button btMotionStop;
        internal Label label15;
        internal Button btnSetZero;
        internal Label label17;
        internal Label label18;
        internal Label lblPosCalc;
        internal Label label20;
        internal Label label21;
        internal Label lblMPAccel;
        internal Label lblMPDecel;
        internal Label label24;
        internal TextBox tbMovePosTheoretical;
        internal TextBox tbMovePosEncoder;
        internal TextBox tbMovTargPos1;
        internal TextBox tbMovTargPos2;
        internal TextBox tbMoveRPos;
        internal Label lblPosEnc;
        internal TextBox tbVEL;
        internal TextBox tbACC;
        internal TextBox tbDEC;
        internal Button btnDecVEL;
        internal Button btnIncVEL;
        internal Button btnDecACC;
        internal Button btnDecDEC;
        internal Button btnIncACC;
        internal Button btnIncDEC;
        internal Button btnMovePosRPos;
        internal Button btnDecMoveRPos;
        internal Button btnDecMoveTPos2;
        internal Button btnDecMoveTPos1;
        internal Button btnIncMoveTPos1;
        internal Button btnIncMoveTPos2;
        internal Button btnIncMoveRPos;
        internal Button btINI;
        internal RadioButton rbMOTe;
        internal RadioButton rbMOTd;
        internal TextBox samplingFreq;
        internal TextBox startingPos;
        internal TextBox SamplesNumber;
        internal Button Download_Trace;
        internal Button Tracer;
        internal TabItem pgm_creator;
        internal TreeView programCommands;
        internal RichTextBox PGM_TextBox;
        internal Label program_title;
        internal Button clear_button;
        internal CheckBox run_programOnUpload;
        internal CheckBox loop_program;
        internal CheckBox run_at_startup;
        internal ComboBox pgmListBox;
        internal Button rfrsh_pgms;
        internal Button delete_pgm;
        internal Button tester_pgm;
        internal Label JustRan;
        internal Label NextToRun;
        internal Button send_pgm_to_controller;
        internal TabItem tiSystem;
        internal System.Windows.Shapes.Rectangle rectangle21;
        internal ListView lvDevProperties;
        internal System.Windows.Shapes.Rectangle rectangle26;
        internal System.Windows.Shapes.Rectangle rectangle25;
        internal System.Windows.Shapes.Rectangle rectangle20;
        internal TreeView tvDevices;
        internal Label label63;
        internal Label lblActiveStageProperties;
        internal Label label61;
        internal Label label62;
        internal Label label65;
        internal System.Windows.Shapes.Rectangle rectangle6;
        internal Label label9;
        internal Label label26;
        internal TextBox tbSystemErrors;
        internal System.Windows.Shapes.Rectangle rectangle22;
        internal Label label27;
        internal Label label28;
        internal Label label66;
        internal Label lblParMVel;
        internal Label label43;
        internal TextBox tbAMX;
        internal TextBox tbJAC;
        internal System.Windows.Shapes.Rectangle rectangle23;
        internal Label label68;
        internal Label label69;
        internal Label lblSet_Firmware;
        internal System.Windows.Shapes.Rectangle rectangle24;
        internal Label label70;
        internal Label label71;
        internal Button btnSaveParams;
        internal Label label44;
        internal Label lblParMAcl;
        internal Label lblParJAccel;
        internal TextBox tbTLN;
        internal TextBox tbTLP;
        internal Label label74;
        internal Label label75;
        internal Label lblParPTravLim;
        internal Label lblParNTravLim;
        internal Label label82;
        internal Label label83;
        internal Label label84;
        internal ComboBox cbFBK;
        internal Label label2;
        internal Label label4;
        internal TextBox tbDBDcnt;
        internal Label label36;
        internal TextBox tbDBDto;
        internal Label label45;
        internal Label label46;
        internal TextBox tbPIDkp;
        internal Label label47;
        internal TextBox tbPIDki;
        internal Label label48;
        internal TextBox tbPIDkd;
        internal Button btnRequestErrors;
        internal Button btnDecJAC;
        internal Button btnDecTLN;
        internal Button btnDecTLP;
        internal Button btnIncJAC;
        internal Button btnIncTLN;
        internal Button btnIncTLP;
        internal Button btnDecDBDto;
        internal Button btnDecDBDcnt;
        internal Button btnDecPIDkd;
        internal Button btnDecPIDki;
        internal Button btnDecPIDkp;
        internal Button btnIncPIDkd;
        internal Button btnIncPIDkp;
        internal Button btnIncPIDki;
        internal Button btnIncDBDcnt;
        internal Button btnIncDBDto;
        internal Button btnClearErrors;
        internal TextBox tbVMX;
        internal System.Windows.Shapes.Rectangle rectangle8;
        internal RadioButton rbDSLinear;
        internal RadioButton rbDSAngular;
        internal Label label3;
        internal Label label31;
        internal Label label1_Copy1;
        internal TabItem tiConfiguration;
        internal System.Windows.Shapes.Rectangle rect1;
        internal Label SettingsAxisNumber;
        internal Label lblSet_Firmware2;
        internal ComboBox cb_selected_stage;
        internal Button upload_settings;
        internal Button download_settings;
        internal Button btnSaveParams1;
        internal Button btnVerifyParams;
        internal System.Windows.Shapes.Rectangle rect1x;
        internal Label lblSet_Firmware1;
        internal System.Windows.Shapes.Rectangle recCES_1;
        internal Label lbCES_1_Top;
        internal Label lbCES_1_Title;
        internal TextBox tbVMX_1;
        internal Label lblParVMX_1;
        internal System.Windows.Shapes.Rectangle recCES_2;
        internal Label lbCES_2_Top;
        internal Label lbCES_2_Title;
        internal TextBox tbREZ_1;
        internal Label lblParREZ_1;
        internal TextBox tbMCM_1;
        internal Label lblParMCM_1;
        internal System.Windows.Shapes.Rectangle recCES_3;
        internal Label lbCES_3_Top;
        internal Label lbCES_3_Title;
        internal TextBox tbTEC_1;
        internal Label lblParTEC_1;
        internal TextBox tbTEC_2;
        internal Label lblParTEC_2;
        internal TextBox tbTEC_3;
        internal Label lblParTEC_3;
        internal TextBox tbUST_1;
        internal Label lblParUST_1;
        internal System.Windows.Shapes.Rectangle recCES_4;
        internal Label lbCES_4_Top;
        internal Label lbCES_4_Title;
        internal TextBox tbAMX_1;
        internal Label lblParAMX_1;
        internal System.Windows.Shapes.Rectangle recCES_5;
        internal Label lbCES_5_Top;
        internal Label lbCES_5_Title;
        internal TextBox tbHSC_1;
        internal Label lblParHSC_1;
        internal TextBox tbMCS_1;
        internal Label lblParMCS_1;
        internal System.Windows.Shapes.Rectangle recCES_6;
        internal Label lbCES_6_Top;
        internal Label lbCES_6_Title;
        internal TextBox tbFSR_1;
        internal Label lblParFSR_1;
        internal System.Windows.Shapes.Rectangle recCES_WFO;
        internal Label lbCES_WFO_Top;
        internal Label lbCES_WFO_Title;
        internal TextBox tbWFO_1;
        internal Label lblParWFO_1;
        internal TextBox tbWFO_2;
        internal Label lblParWFO_2;
        internal TextBox tbWFO_3;
        internal Label lblParWFO_3;
        internal Label lblParWFO_pecent1;
        internal Label lblParWFO_pecent2;
        internal Label lblParWFO_pecent3;
        internal System.Windows.Shapes.Rectangle recCES_7;
        internal Label lbCES_7_Top;
        internal Label lbCES_7_Title;
        internal System.Windows.Shapes.Rectangle recCES_8;
        internal Label lbCES_8_Top;
        internal Label lbCES_8_Title;
        internal RadioButton rbEDCe;
        internal RadioButton rbEDCd;
        internal TextBox tbMCR_1;
        internal Label lblParMCR_1;
        internal System.Windows.Shapes.Rectangle recCES_9;
        internal Label lbCES_9_Top;
        internal Label lbCES_9_Title;
        internal TextBox tbCVL_1;
        internal Label lblParCVL_1;
        internal TextBox tbLSP_1;
        internal Label lblParLSP_1;
        internal System.Windows.Shapes.Rectangle recCES_10;
        internal Label lbCES_10_Top;
        internal Label lbCES_10_Title;
        internal System.Windows.Shapes.Rectangle recCES_11;
        internal Label lbCES_11_Top;
        internal Label lbCES_11_Title;
        internal System.Windows.Shapes.Rectangle recCES_12;
        internal Label lbCES_12_Top;
        internal Label lbCES_12_Title;
        internal TextBox tbEFF_1;
        internal Label lblParEFF_1;
        internal TextBox tbEFF_2;
        internal Label lblParEFF_2;
        internal System.Windows.Shapes.Rectangle recCES_29;
        internal Label lbCES_29_Top;
        internal Label lbCES_29_Title;
        internal TextBox tbWFA_29;
        internal Label lblParWFA_29;
        internal System.Windows.Shapes.Rectangle recCES_30;
        internal Label lbCES_30_Top;
        internal Label lbCES_30_Title;
        internal TextBox tbEDV_30;
        internal Label lblParEDV_30;
        internal System.Windows.Shapes.Rectangle recCES_13;
        internal Label lbCES_13_Top;
        internal Label lbCES_13_Title;
        internal TextBox tbEMF_1;
        internal Label lblParEMF_1;
        internal System.Windows.Shapes.Rectangle recCES_14;
        internal Label lbCES_14_Top;
        internal Label lbCES_14_Title;
        internal TextBox tbLRB_1;
        internal Label lblParLRB_1;
        internal System.Windows.Shapes.Rectangle recCES_15;
        internal Label lbCES_15_Top;
        internal Label lbCES_15_Title;
        internal TextBox tbMFE_1;
        internal Label lblParMFE_1;
        internal TextBox tbMFE_2;
        internal Label lblParMFE_2;
        internal RadioButton rbMFEs;
        internal RadioButton rbMFEd;
        internal System.Windows.Shapes.Rectangle recCES_16;
        internal Label lbCES_16_Top;
        internal Label lbCES_16_Title;
        internal ComboBox cbMTC;
        internal System.Windows.Shapes.Rectangle recCES_17;
        internal Label lbCES_17_Top;
        internal Label lbCES_17_Title;
        internal TextBox tbMTP_1;
        internal Label lblParMTP_1;
        internal System.Windows.Shapes.Rectangle recCES_18;
        internal Label lbCES_18_Top;
        internal Label lbCES_18_Title;
        internal TextBox tbMTV_1;
        internal Label lblParMTV_1;
        internal System.Windows.Shapes.Rectangle recCES_19;
        internal Label lbCES_19_Top;
        internal Label lbCES_19_Title;
        internal ComboBox cbPWM;
        internal Label lblParPWM_1;
        internal System.Windows.Shapes.Rectangle recCES_20;
        internal Label lbCES_20_Top;
        internal Label lbCES_20_Title;
        internal TextBox tbREZ_20;
        internal Label lblParREZ_20;
        internal System.Windows.Shapes.Rectangle recCES_21;
        internal Label lbCES_21_Top;
        internal Label lbCES_21_Title;
        internal TextBox tbTEC_121;
        internal Label lblParTEC_121;
        internal System.Windows.Shapes.Rectangle recCES_22;
        internal Label lbCES_22_Top;
        internal Label lbCES_22_Title;
        internal TextBox tbWFO_122;
        internal Label lblParWFO_122;
        internal Label lblParWFO_1221;
        internal TextBox tbFSR_122;
        internal Label lblParFSR_122;
        internal System.Windows.Shapes.Rectangle recCES_23;
        internal Label lbCES_23_Top;
        internal Label lbCES_23_Title;
        internal TextBox tbMCS_123;
        internal Label lblParMCS_123;
        internal TextBox tbMCS_223;
        internal Label lblParMCS_223;
        internal System.Windows.Shapes.Rectangle recCES_24;
        internal Label lbCES_24_Top;
        internal Label lbCES_24_Title;
        internal TextBox tbREZ_24;
        internal Label lblParREZ_24;
        internal TextBox tbMCM_24;
        internal Label lblParMCM_24;
        internal System.Windows.Shapes.Rectangle recCES_25;
        internal Label lbCES_25_Top;
        internal Label lbCES_25_Title;
        internal TextBox tbFSR_25;
        internal Label lblParFSR_25;
        internal System.Windows.Shapes.Rectangle recCES_26;
        internal Label lbCES_26_Top;
        internal Label lbCES_26_Title;
        internal TextBox tbWFA_26;
        internal Label lblParWFA_26;
        internal System.Windows.Shapes.Rectangle recCES_27;
        internal Label lbCES_27_Top;
        internal Label lbCES_27_Title;
        internal TextBox tbMCS_127;
        internal Label lblParMCS_127;
        internal TextBox tbMCS_227;
        internal Label lblParMCS_227;
        internal TextBox tbMCS_327;
        internal Label lblParMCS_327;
        internal System.Windows.Shapes.Rectangle recCES_28;
        internal Label lbCES_28_Top;
        internal Label lbCES_28_Title;
        internal TextBox tbMCR_128;
        internal Label lblParMCR_128;
        internal System.Windows.Shapes.Rectangle rect1xx;
        internal System.Windows.Shapes.Rectangle rectangle28_Copy;
        internal RadioButton rbMODEd;
        internal RadioButton rbMODEe;
        internal Label label41_Copy;
        internal Label label16_Copy;
        internal System.Windows.Shapes.Rectangle rectangle28;
        internal Label label41;
        internal Label label16;
        internal RadioButton rbEPLd;
        internal RadioButton rbEPLr;
        internal System.Windows.Shapes.Rectangle rectangle1;
        internal Label label42;
        internal Label label49;
        internal RadioButton rbMPLd;
        internal RadioButton rbMPLr;
        internal System.Windows.Shapes.Rectangle rectangle1x;
        internal Label label42x;
        internal Label label49x;
        internal RadioButton rbLPLd;
        internal RadioButton rbLPLr;
        internal System.Windows.Shapes.Rectangle rectangle1xx;
        internal Label label42xx;
        internal Label label49xx;
        internal RadioButton rbHCGn;
        internal RadioButton rbHCGp;
        internal System.Windows.Shapes.Rectangle rectangle1xxx;
        internal Label label42xxx;
        internal Label label49xxx;
        internal ComboBox cbEAD;
        internal System.Windows.Shapes.Rectangle rectangle1xxxx;
        internal Label label42xxxx;
        internal Label label49xxxx;
        internal RadioButton rbLDRd;
        internal RadioButton rbLDRr;
        internal System.Windows.Shapes.Rectangle rectangle1xxxxx;
        internal Label label42xxxxx;
        internal Label label49xxxxx;
        internal ComboBox cbLCG;
        internal System.Windows.Shapes.Rectangle rectangle1xxxxxx;
        internal Label label42xxxxxx;
        internal Label label49xxxxxx;
        internal TextBox tbENC;
        internal Label lblParEncRes;
        internal ProgressBar settingsProgress;
        internal Label progBarMsg;
        internal Button btnSaveConfigParams;
        internal Label lblComStatus;
        internal Label slblBytesIn;
        internal Label lblBytesIn;
        internal Label slblBytesOut;
        internal Label lblBytesOut;
        internal Menu menu1;
        internal MenuItem miFile;
        internal MenuItem miExit;
        internal MenuItem miOptions;
        internal MenuItem miPreferences;
        internal MenuItem miHelp;
        internal MenuItem miAbout;
        internal Button Ethernet_Open;
        internal Button btnComOpen;
        internal ComboBox cbAvailableSerialPorts;
        internal ComboBox cbCmdAxis;
        internal System.Windows.Shapes.Rectangle rectangle7;
        internal Grid grid2;
        internal System.Windows.Controls.Image imgInd07;
        internal System.Windows.Controls.Image imgInd06;
        internal System.Windows.Controls.Image imgInd05;
        internal System.Windows.Controls.Image imgInd04;
        internal System.Windows.Controls.Image imgInd03;
        internal System.Windows.Controls.Image imgInd02;
        internal System.Windows.Controls.Image imgInd01;
        internal System.Windows.Controls.Image imgInd00;
        internal Label label29;
        internal System.Windows.Shapes.Rectangle rectProgress;
        internal Label lblProgress;
        internal ProgressBar pbDiscovery;
        internal Label lblDisplayStatusMessaage;

    }
}
