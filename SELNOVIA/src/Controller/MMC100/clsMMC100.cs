using SELNOVIA.Controller.MMC100;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Xml.Serialization;
namespace SELNOVIA.Controller.MMC100
{
    /// <summary>
    /// Top-level controller object. It owns the list of discovered axes, drives discovery one step
    /// per call to querySystem, and routes each reply to the stage selected by Offset.
    /// </summary>
    public class mcMMC100
    {
        #region Event Declarations
        /// <summary>
        /// Raised for every outgoing command. The bool tells listeners whether the exchange should
        /// show in the log.
        /// </summary>
        public delegate void TransmitHandler(string msg, bool visible);
        public event TransmitHandler Transmit;
        #endregion

        #region Local Variables
        private List<mcMMC101> _Stages;         // container for MMC101 childred
        private int _DiscoverAxis;              // axis the system is currently discovering
        private int _MaxAxisScan;               // parameter for axes to discover
        private opMode _Mode;                   // can be either NORMAL or DISCOVERY
        private int _Offset;                    // for accessing list collection of stage elements
        private rxState _State;                 // current state of the response
        private bool _Visible;                  // display responses in log
        private opStates _opMode;               // Status of Server:  Stopped, Idle, Active, Disabled
        public int DiscoveryState;              // sub-steps for full discovery of a specific axis
        public int DiscoverySubState;           // sub-sub-steps for full discovery of a specific axis
        public int DiscoveryDelay;              // just a delay
        private int _DiscoveryStatus;           // return flag for discovery success.
        private int _DiscoveryMax;              // 0:Not Discovered, >1: value = datagrams to transmit through discovery 
        private mcser_MMC101 _SerialClone;      // clone of active stage for serialization/deserialization
        #endregion

        #region get/set Methods
        public int DiscoverAxis { get { return _DiscoverAxis; } set { _DiscoverAxis = value; } }
        public int MaxAxisScan { get { return _MaxAxisScan; } set { _MaxAxisScan = value; } }
        public opMode Mode { get { return _Mode; } set { _Mode = value; } }
        public int Offset { get { return _Offset; } set { _Offset = value; } }
        public rxState State { get { return _State; } set { _State = value; } }
        public bool Visible { get { return _Visible; } set { _Visible = value; } }
        public opStates OpMode { get { return _opMode; } set { _opMode = value; } }
        public int DiscoveryStatus { get { return _DiscoveryStatus; } set { _DiscoveryStatus = value; } }
        public int DiscoveryMax { get { return _DiscoveryMax; } set { _DiscoveryMax = value; } }
        public mcser_MMC101 SerialClone { get { return _SerialClone; } set { _SerialClone = value; } }
        public mcMMC101 ActiveStage
        {
            get
            {
                // When no stage has been discovered this returns null instead of indexing, so
                // callers must check for null before using the result. The setter has no such
                // guard, so it needs at least one stage and a valid Offset.
                if (_Stages.Count > 0) return _Stages[_Offset];
                else return null;
            }
            set { _Stages[_Offset] = value; }
        }

        public List<mcMMC101> Stages { get => _Stages; set => _Stages = value; }
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Starts idle in NORMAL mode with no stages. Offset 0 is only meaningful once the first
        /// stage is added.
        /// </summary>
        public mcMMC100()
        {
            Stages = new List<mcMMC101>();
            Mode = opMode.NORMAL;
            Offset = 0;
            SerialClone = new mcser_MMC101();
            OpMode = opStates.IDLE;
            // DiscoveryMax stays at 1 until discovery finds axes. It is then recomputed from the
            // stage count.
            DiscoveryMax = 1;           // don't want to discover this unit.
            DiscoveryStatus = 0;
            // Axes 1 to 8 are probed with this constructor. Use the other constructor to scan a
            // different count.
            MaxAxisScan = 8;            // This value will override the Preferences > Axes to Scan value. 
        }

        // custom constructor for specifying the number of axis to discover.
        public mcMMC100(int maxAxisScan)
        { 
            Stages = new List<mcMMC101>();
            Mode = opMode.NORMAL;
            Offset = 0;
            SerialClone = new mcser_MMC101();
            OpMode = opStates.IDLE;
            DiscoveryMax = 1;           // don't want to discover this unit.
            DiscoveryStatus = 0;
            // Discovery probes axes 1 through maxAxisScan inclusive. Zero or a negative value
            // means no axis is queried, so discovery ends with no units found.
            MaxAxisScan = maxAxisScan;
        }
        #endregion

        #region utilities
        // ------------------------------------------------------------
        // Sets an axis to ActiveStage. Called by the discovery routine.
        // ------------------------------------------------------------
        public void setActiveStage(int axis)
        {
            // Offset is the position in Stages, not the axis number. The loop maps one to the
            // other.
            int i = 0;
            foreach (mcMMC101 stage in Stages)
            {
                // If several stages share an axis number, the last one wins. If none match, Offset
                // keeps its previous value, so replies go to whatever stage was active before.
                if (stage.Axis == axis)
                {
                    Offset = i;
                }
                i++;
            }
        }
        #endregion

        #region STATE: Settings manipulation/serialization
        /// <summary>
        /// Copies only this subset of settings. Clone fields not listed here, such as
        /// BackEMFConstant, MotorPitch or EncoderChannel, are never pushed to the stage.
        /// ActiveStage must not be null.
        /// </summary>
        public void CopyCloneToActiveState()
        {
            ActiveStage.Acceleration = SerialClone.Acceleration;
            ActiveStage.Deceleration = SerialClone.Deceleration;
            ActiveStage.TravelVelocity = SerialClone.TravelVelocity;
            ActiveStage.MaxAcceleration = SerialClone.MaxAcceleration;

            ActiveStage.PIDkd = SerialClone.PIDkd;
            ActiveStage.PIDki = SerialClone.PIDki;
            ActiveStage.PIDkp = SerialClone.PIDkp;
            ActiveStage.ControlLoopMode = SerialClone.ControlLoopMode;

            ActiveStage.Resolution = SerialClone.Resolution;
            ActiveStage.EncoderPolarity = SerialClone.EncoderPolarity;
            ActiveStage.EncoderResolution = SerialClone.EncoderResolution;
            ActiveStage.MotorPolarity = SerialClone.MotorPolarity;

            ActiveStage.JogAcceleration = SerialClone.JogAcceleration;

            ActiveStage.SoftLimitNegative = SerialClone.SoftLimitNegative;
            ActiveStage.SoftLimitPositive = SerialClone.SoftLimitPositive;

            ActiveStage.DeadbandCount = SerialClone.DeadbandCount;
            ActiveStage.DeadbandTimeout = SerialClone.DeadbandTimeout;

            ActiveStage.AddressMode = SerialClone.AddressMode;
            ActiveStage.RunProgramAtStartup = SerialClone.RunProgramAtStartup;
            ActiveStage.MotorOn = SerialClone.MotorOn;
        }

        /// <summary>
        /// The reverse of CopyCloneToActiveState, with the same field list. Keep the two lists in
        /// step, or a save followed by a load will not round-trip a setting.
        /// </summary>
        public void CopyActiveStateToClone()
        {
            SerialClone.Acceleration = ActiveStage.Acceleration;
            SerialClone.Deceleration = ActiveStage.Deceleration;
            SerialClone.TravelVelocity = ActiveStage.TravelVelocity;
            SerialClone.MaxAcceleration = ActiveStage.MaxAcceleration;

            SerialClone.PIDkd = ActiveStage.PIDkd;
            SerialClone.PIDki = ActiveStage.PIDki;
            SerialClone.PIDkp = ActiveStage.PIDkp;
            SerialClone.ControlLoopMode = ActiveStage.ControlLoopMode;

            SerialClone.Resolution = ActiveStage.Resolution;
            SerialClone.EncoderPolarity = ActiveStage.EncoderPolarity;
            SerialClone.EncoderResolution = ActiveStage.EncoderResolution;
            SerialClone.MotorPolarity = ActiveStage.MotorPolarity;

            SerialClone.JogAcceleration = ActiveStage.JogAcceleration;

            SerialClone.SoftLimitNegative = ActiveStage.SoftLimitNegative;
            SerialClone.SoftLimitPositive = ActiveStage.SoftLimitPositive;

            SerialClone.DeadbandCount = ActiveStage.DeadbandCount;
            SerialClone.DeadbandTimeout = ActiveStage.DeadbandTimeout;

            SerialClone.AddressMode = ActiveStage.AddressMode;
            SerialClone.RunProgramAtStartup = ActiveStage.RunProgramAtStartup;
            SerialClone.MotorOn = ActiveStage.MotorOn;
        }

        /// <summary>
        /// Replaces SerialClone with a new object read from the file and then applies it to the
        /// active stage. The file must hold an mcser_MMC101 root in the class's XML namespace.
        /// </summary>
        public void DeserializeFileToActiveStage(string filename)
        {
            XmlSerializer ser = new XmlSerializer(typeof(mcser_MMC101));
            TextReader rdr = new StreamReader(filename);
            try
            {
                SerialClone = (mcser_MMC101)ser.Deserialize(rdr);
            }
            finally
            {
                rdr.Close();
            }

            // Copy from serialized clone to actual stage
            CopyCloneToActiveState();
        }

        /// <summary>
        /// Snapshots the active stage into the clone before writing. StreamWriter creates the file
        /// or overwrites an existing one.
        /// </summary>
        public void SerializeActiveStageToFile(string filename)
        {
            // Copy from active stage to serializable clone
            CopyActiveStateToClone();

            XmlSerializer writer = new XmlSerializer(typeof(mcser_MMC101));
            TextWriter wtr = new StreamWriter(filename);
            writer.Serialize(wtr, SerialClone);
            wtr.Close();
        }
        #endregion

        #region Messaging
        // Transmit a message by raising the Transmit event.
        public void TransmitMessage(string msg, bool visible)
        {
            // Invokes the event directly, so at least one handler must be attached. With no
            // subscriber this throws NullReferenceException.
            Transmit(msg, visible);     // trigger the event
        }
        #endregion

        #region Discovery Routine
        // -----------------------------------------------------------------------
        // Discovery - Finds axis/stage elements to generate and populate a tree view
        // using versioning query
        // -----------------------------------------------------------------------
        public int querySystem()
        {
        int ret = 0; // Normal Operation 

            switch (DiscoveryState)
            {
                case 0:         // kick-off discovery
                    // Step 0 only arms the state machine. It sends nothing, and the first query
                    // goes out on the next call.
                    DiscoveryState = 1; // usually kick of first step
                    DiscoverySubState = 1;
                    DiscoveryStatus = 0;
                    // DISCOVERY mode makes decodeStageResponse create a new stage for each reply,
                    // instead of decoding the reply into an existing stage.
                    Mode = opMode.DISCOVERY;
                    OpMode = opStates.DISCOVERY;
                    break;
                           
                // Sends "<n>VER?" for n = 1 up to MaxAxisScan, one axis per call. Any reply
                // received while Mode is DISCOVERY adds a stage for DiscoverAxis.
                case 1:         // iterate axes to find units (elements under MMC-100)
                    if (DiscoverySubState <= MaxAxisScan)
                    {
                        // Must be set before transmitting, because the reply handler reads
                        // DiscoverAxis to number the new stage.
                        DiscoverAxis = DiscoverySubState;
                        Transmit(DiscoverySubState.ToString() + "VER?", false);    // Query the axis.
                        DiscoverySubState++;
                    }
                    else if (Stages.Count !=0 )
                    {
                        // Worked example: with 3 stages found, DiscoveryMax = 19 * 3 + 1 = 58.
                        DiscoveryMax = (19 * Stages.Count)+1;      // max number of packets to tx DiscoveryMax includes this outoing datagram.
                        DiscoveryState = 2;                        // Move onto full discovery of axes.
                        DiscoverySubState = 0;
                        // Back in NORMAL mode, replies are decoded into the existing stage chosen
                        // by setState.
                        Mode = opMode.NORMAL;
                        OpMode = opStates.QUERY;
                        Offset = 0;
                        ret = 2;    // discovered on MMC
                    }
                    else        // No Units have been discovered
                    {
                        // Any value outside 0 to 2 lands in the default branch, so the next call
                        // returns 10 right away.
                        DiscoveryState = 20;     // Move out of discovery to next element.
                        DiscoverySubState = 0;
                        Mode = opMode.NORMAL;
                        ret = 3;
                        OpMode = opStates.INACTIVE;
                    }
                    break;
                
                // ---- From Here Down, MMC-100 knows how many axes ----
                
                case 2:        // loop through axes and query them - as a good mention sake is that code is not intended to query non-existing paramters, i.e QUERY values.
                    if (ActiveStage != null)
                    {
                        switch (DiscoverySubState)
                        {
                            // Nothing is sent here. This call only steps past the sub-state left
                            // over from the axis scan.
                            case 0: // Connected (auto generated)
                                break;
                            case 1: // Axis Mode
                                Transmit(ActiveStage.Axis.ToString() + "AMX?", false);
                                // DiscoveryStatus counts the queries actually sent. Callers can
                                // compare it against DiscoveryMax to track progress.
                                DiscoveryStatus++;
                                break;

                            case 2: // Axis version
                                Transmit(ActiveStage.Axis.ToString() + "VER?", false);
                                DiscoveryStatus++;
                                break;

                            case 3: // Velocity max
                                Transmit(ActiveStage.Axis.ToString() + "VMX?", false);
                                DiscoveryStatus++;
                                break;

                            case 4: // Jog Acceleration
                                Transmit(ActiveStage.Axis.ToString() + "JAC?", false);
                                DiscoveryStatus++;
                                break;

                            case 5: // Axis travel limit negative
                                Transmit(ActiveStage.Axis.ToString() + "TLN?", false);
                                DiscoveryStatus++;
                                break;

                            case 6: // Axis travel limit positive
                                Transmit(ActiveStage.Axis.ToString() + "TLP?", false);
                                DiscoveryStatus++;
                                break;

                            case 7: // REZ: Resolution of motor in μm/count
                                Transmit(ActiveStage.Axis.ToString() + "REZ?", false);
                                DiscoveryStatus++;
                                break;

                            case 8: // Encoder feedback resolution of an axis' sensor mounted on the motor shaft
                                Transmit(ActiveStage.Axis.ToString() + "ENC?", false);
                                DiscoveryStatus++;
                                break;

                            case 9: // Feedback sensor type of a closed loop axis
                                Transmit(ActiveStage.Axis.ToString() + "FBK?", false);
                                DiscoveryStatus++;
                                break;

                            case 10: // DeadbandTimeout: End axis counts of sensor for accepting motion
                                Transmit(ActiveStage.Axis.ToString() + "DBD?", false);
                                DiscoveryStatus++;
                                break;

                            case 11: // proportional, integral and derivative coefficients of error signal
                                Transmit(ActiveStage.Axis.ToString() + "PID?", false);
                                DiscoveryStatus++;
                                break;

                            case 12: // Encoder Polarity Query: Positive: 0, Negative: 1
                                Transmit(ActiveStage.Axis.ToString() + "EPL?", false);
                                DiscoveryStatus++;
                                break;

                            case 13: // Axis Acceleration
                                Transmit(ActiveStage.Axis.ToString() + "ACC?", false);
                                DiscoveryStatus++;
                                break;

                            case 14: // Axis velocity
                                Transmit(ActiveStage.Axis.ToString() + "VEL?", false);
                                DiscoveryStatus++;
                                break;

                            case 15: // travel distance between consecutive encoder index positions
                                Transmit(ActiveStage.Axis.ToString() + "ANR?", false);
                                DiscoveryStatus++;
                                break;

                            case 16: // position query
                                Transmit(ActiveStage.Axis.ToString() + "POS?", false);
                                DiscoveryStatus++;
                                break;

                            case 17: // Axis Deceleration
                                Transmit(ActiveStage.Axis.ToString() + "DEC?", false);
                                DiscoveryStatus++;
                                break;

                            case 18: // MPL: Motor Polarity Query: Positive:0, Negative: 1
                                Transmit(ActiveStage.Axis.ToString() + "MPL?", false);
                                DiscoveryStatus++;
                                break;

                            case 19: // Axis Motor
                                Transmit(ActiveStage.Axis.ToString() + "MOT?", false);
                                DiscoveryStatus++;
                                break;

                            // Idle step between the last query of one axis and moving on to the
                            // next.
                            case 20:
                                break;

                            default:
                                // go to the next axis
                                if (Offset < Stages.Count-1)
                                {
                                    // Reset to 0 so that the increment below starts the next stage
                                    // at sub-step 1.
                                    DiscoverySubState = 0;
                                    Offset = ++Offset;
                                }
                                else    // Advance to next discovery step
                                {
                                    Offset = 0;
                                    // Leaving state 2 means every later call falls into the
                                    // default branch below.
                                    DiscoveryState++;
                                }
                                break;
                        }
                    }
                    // Runs even when ActiveStage is null, so the sub-state keeps advancing without
                    // sending anything.
                    DiscoverySubState++;
                    break;
                default:
                    // Every later call returns 10 again and bumps DiscoveryStatus. Reset
                    // DiscoveryState to 0 to run discovery again.
                    ret = 10;     // Done with discovery
                    DiscoveryStatus++;
                    // Keeps INACTIVE when the scan found no axes, so the outcome of "no units" is
                    // not overwritten by ACTIVE.
                    if (OpMode != opStates.INACTIVE)
                    {
                        OpMode = opStates.ACTIVE;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Fills hv with "Axis n" labels. It returns true when they come from discovered stages,
        /// and false when they come from the count fallback.
        /// </summary>
        public bool populateAxis(ObservableCollection<String> hv, int count)
        {
            hv.Clear();
            if (Stages.Count > 0)
            {
                foreach (var unit in Stages)
                {
                    hv.Add("Axis " + unit.Axis.ToString());
                    Console.WriteLine(unit.Axis.ToString());
                }
                return true;
            }
            else
            {
                // The fallback labels axes 1 up to count - 1. For example, count = 5 gives Axis 1
                // to Axis 4, and a count of 1 or less leaves hv empty.
                for (int i = 1; i < count; i++)
                {
                    hv.Add("Axis " + i.ToString());
                }
                return false;
            }
        }
        #endregion

        #region Stage Manipulation
        /// <summary>
        /// Resets Offset before clearing so ActiveStage is not left pointing past the end. With
        /// Stages empty, ActiveStage then returns null.
        /// </summary>
        public void ClearStages(ObservableCollection<String> hv)
        {
            _Offset = 0;
            Stages.Clear();
            hv.Clear();
        }

        // Fill in a unit's parameters.
        public void decodeStageResponse(string msg)
        {
            // In discovery the reply text is not parsed. Its arrival alone proves the axis exists,
            // and the new stage gets the number in DiscoverAxis.
            if (Mode == opMode.DISCOVERY)       // Create a new stage instances.
            {
                mcMMC101 stage = new mcMMC101(DiscoverAxis, this);
                Stages.Add(stage);
                // The newest stage becomes active so that follow-up replies land on it.
                Offset = Stages.Count - 1;
            }
            else        // modify existing stage parameters
            {
                // A decode failure, or a null ActiveStage, is only traced. The reply is dropped
                // and the program keeps running.
                try
                {
                    ActiveStage.decodeStatus(msg);
                }
                catch (Exception exe)
                {
                    Trace.WriteLine(exe.Message);
                }
            }
        }
        #endregion

        #region Tree Management
        /// <summary>
        /// Builds a root node holding one child per stage, in Stages order. A new tree is built on
        /// each call.
        /// </summary>
        public TreeViewItem populateTree()
        {
            TreeViewItem tiMMC = new TreeViewItem();
            tiMMC.Header = "MMC";
            tiMMC.IsExpanded = true;
            foreach (var stage in Stages)   // Stages are Axis,AXS
            {
                tiMMC.Items.Add(stage.populateTree());
            }
            return tiMMC;
        }
        #endregion

        #region Message Handling
        /// <summary>
        /// Call this before passing the reply body to decodeStageResponse. It selects the stage for
        /// the axis and records which command the reply belongs to.
        /// </summary>
        public void setState(int axis, string cmd, bool visible)
        {
            // During discovery the stage for this axis may not exist yet, so the current Offset is
            // left alone.
            if (Mode != opMode.DISCOVERY) setActiveStage(axis);
            Visible = visible;
            // The match is exact and case-sensitive.
            switch (cmd)
            {
                case "ACC":
                    State = rxState.ACC;
                    break;
                case "AMX":
                    State = rxState.AMX;
                    break;
                case "ANR":
                    State = rxState.ANR;
                    break;
                case "CER":
                    State = rxState.CER;
                    break;
                case "DAT":
                    State = rxState.DAT;
                    break;
                case "DBD":
                    State = rxState.DBD;
                    break;
                case "DEC":
                    State = rxState.DEC;
                    break;
                case "EAD":
                    State = rxState.EAD;
                    break;
                case "ENC":
                    State = rxState.ENC;
                    break;
                case "END":
                    State = rxState.END;
                    break;
                case "EPL":
                    State = rxState.EPL;
                    break;
                case "ERA":
                    State = rxState.ERA;
                    break;
                case "ERR":
                    State = rxState.ERR;
                    break;
                case "EST":
                    State = rxState.EST;
                    break;
                case "EXC":
                    State = rxState.EXC;
                    break;
                case "FBK":
                    State = rxState.FBK;
                    break;
                case "FMR":
                    State = rxState.FMR;
                    break;
                case "HLP":
                    State = rxState.HLP;
                    break;
                case "HOM":
                    State = rxState.HOM;
                    break;
                case "JAC":
                    State = rxState.JAC;
                    break;
                case "JOG":
                    State = rxState.JOG;
                    break;
                case "LST":
                    State = rxState.LST;
                    break;
                case "MOT":
                    State = rxState.MOT;
                    break;
                case "MPL":
                    State = rxState.MPL;
                    break;
                case "MSA":
                    State = rxState.MSA;
                    break;
                case "MSR":
                    State = rxState.MSR;
                    break;
                case "MVA":
                    State = rxState.MVA;
                    break;
                case "MVR":
                    State = rxState.MVR;
                    break;
                case "PGM":
                    State = rxState.PGM;
                    break;
                case "PGS":
                    State = rxState.PGS;
                    break;
                case "PID":
                    State = rxState.PID;
                    break;
                case "POS":
                    State = rxState.POS;
                    break;
                case "REZ":
                    State = rxState.REZ;
                    break;
                case "RST":
                    State = rxState.RST;
                    break;
                case "RUN":
                    State = rxState.RUN;
                    break;
                case "SAV":
                    State = rxState.SAV;
                    break;
                case "STA":
                    State = rxState.STA;
                    break;
                case "STP":
                    State = rxState.STP;
                    break;
                case "SYN":
                    State = rxState.SYN;
                    break;
                case "TLN":
                    State = rxState.TLN;
                    break;
                case "TLP":
                    State = rxState.TLP;
                    break;
                case "TRA":
                    State = rxState.TRA;
                    break;
                case "VEL":
                    State = rxState.VEL;
                    break;
                case "VER":
                    State = rxState.VER;
                    break;
                case "VMX":
                    State = rxState.VMX;
                    break;
                case "WST":
                    State = rxState.WST;
                    break;
                case "WSY":
                    State = rxState.WSY;
                    break;
                case "WTM":
                    State = rxState.WTM;
                    break;
                case "ZRO":
                    State = rxState.ZRO;
                    break;
                case "ZZZ":
                    State = rxState.ZZZ;
                    break;
                case "LPL":
                    State = rxState.LPL;
                    break;
                case "LDR":
                    State = rxState.LDR;
                    break;
                case "LCG":
                    State = rxState.LCG;
                    break;
                case "HCG":
                    State = rxState.HCG;
                    break;
                case "HSC":
                    State = rxState.HSC;
                    break;
                case "EDC":
                    State = rxState.EDC;
                    break;
                case "TEC":
                    State = rxState.TEC;
                    break;
                case "WFO":
                    State = rxState.WFO;
                    break;
                case "CVL":
                    State = rxState.CVL;
                    break;
                case "EFF":
                    State = rxState.EFF;
                    break;
                case "MCM":
                    State = rxState.MCM;
                    break;
                case "MCS":
                    State = rxState.MCS;
                    break;
                case "MCR":
                    State = rxState.MCR;
                    break;
                case "UST":
                    State = rxState.UST;
                    break;
                case "FSR":
                    State = rxState.FSR;
                    break;
                case "LSP":
                    State = rxState.LSP;
                    break;
                case "EMF":
                    State = rxState.EMF;
                    break;
                case "LRB":
                    State = rxState.LRB;
                    break;
                case "MFE":
                    State = rxState.MFE;
                    break;
                case "MTC":
                    State = rxState.MTC;
                    break;
                case "MTP":
                    State = rxState.MTP;
                    break;
                case "MTV":
                    State = rxState.MTV;
                    break;
                case "PWM":
                    State = rxState.PWM;
                    break;
                case "INI":
                    State = rxState.INI;
                    break;
                case "WFA":
                    State = rxState.WFA;
                    break;
                case "EDV":
                    State = rxState.EDV;
                    break;
                // An unrecognised code maps to NXX. Callers should treat NXX as "unknown reply",
                // not as an error.
                default:
                    State = rxState.NXX;
                    break;
            };
        }
        #endregion
    }

    /// <summary>
    /// XML snapshot of one stage's settings. XmlSerializer needs the public parameterless
    /// constructor and the public read/write properties. Renaming a property changes the element
    /// name, and existing files will then load with that value at its default.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRoot(Namespace = "http://www.motion-stages.example")]
    public class mcser_MMC101
    {
        private float _Acceleration;            // Acceleration in steps/s as a floating point value.
        private float _MaxAcceleration;         // Max Acceleration in steps/s as a floating point value.
        private float _Deceleration;            // Deceleration in steps/s as a floating point value.
        /// <summary>
        /// XmlSerializer writes public properties. The MaxVelocity property below is therefore
        /// still written to the file.
        /// </summary>
        [NonSerialized()]
        private float _MaxVelocity;             // status: maximum velocity
        private float _TravelVelocity;          // Maximum velocity in steps/s as a flaoting point value to travel.
        private float _PIDkp;                   // PID Proportional Gain: this floating point value establishes the proportional gain of the PID algorithm
        private float _PIDki;                   // PID Integral Gain: this floating point value establishes the integral gain of the PID algorithm
        private float _PIDkd;                   // PID Derivative Gain: this floating point value establishes the derivative gain of the PID algorithm
        private int _ControlLoopMode;           // Motor in Open Loop(0), Closed Loop(1), Two Sensors Close Loop(2)
        private float _Resolution;              // Axis limit distance count in μm (linear motor) or 1/10,000th of a degree (rotary motor)	
        private float _EncoderResolution;       // Encoder count distance in μm (linear motor)	
        private int _EncoderPolarity;           // Encoder mounted on the motor with positive polarity (0) or with negative polarity (=1).	
        private int _EncoderChannel;            // Encoder mounted for axis is SINGLE-ENDED (=0) or DIFFERENTIAL (=1)	
        private int _MotorPolarity;             // Motor wound with positive polarity (0) or with negative polarity (=1).	
        private float _JogAcceleration;         // Acceleration during joging in steps/s as a floating point value.	
        private float _SoftLimitNegative;       // Software axis limit for negative direction. Default value is axis limit in count.	
        private float _SoftLimitPositive;       // Software axis limit for positive direction. Default value is axis limit in count.	
        public int _DeadbandCount;              // Defines a range in counts where the controller must report a good position status after a motion has occurred. When the end of motion is detected, the position is calculated, and compared to the target position. If the position is not within deadband range for this axis, the position status will be set as BAD, otherwise, it will be set to GOOD.	
        private float _DeadbandTimeout;         // Defines a range in seconds where the controller must report a good position status after a motion has occurred. When the end of motion is detected, the position is calculated, and compared to the target position. If the position is not within deadband range for this axis, the position status will be set as BAD, otherwise, it will be set to GOOD.	
        private int _AddressMode;               // Position at Axis Address Changing	
        private float _BackEMFConstant;         // Motor back EMF constant.	
        private float _LimitRebound;            // Distance a stage traverses when hitting a travel limit sensor.	
        private float _MaxFollowingError_1;     // Distance Error allowed for a given axis.
        private float _MaxFollowingError_2;     // If a 2nd sensor is installed defines the Distance Error allowed between two feedback given for a given axis.	
        public int _MaxFollowingError_3;        // Seconds waited to abort the motion in a dual sensing mode.	
        private int _MotorControlMethod;        // This value modifies the motor control method.	
        private float _MotorPitch;              // Motor pitch. (Rotary Motor)	
        private float _MotorVoltage;            // Maximum voltage supported by the motor. (DC motor)	
        private float _PWMFrequency;            // PWM frequency.(DC motor)	to minimize analog noise
        private int _Initialization;            // This flag determines if all the microntroller registers of the controller axis will be initialized when asserted the power to the unit.	
        private int _MotorOn;                   // motor current mode	
        private int _RunProgramAtStartup;

        public float Acceleration { get { return _Acceleration; } set { _Acceleration = value; } }
        public float MaxAcceleration { get { return _MaxAcceleration; } set { _MaxAcceleration = value; } }
        public float Deceleration { get { return _Deceleration; } set { _Deceleration = value; } }
        public float MaxVelocity { get { return _MaxVelocity; } set { _MaxVelocity = value; } }
        public float TravelVelocity { get { return _TravelVelocity; } set { _TravelVelocity = value; } }
        public float PIDkp { get { return _PIDkp; } set { _PIDkp = value; } }
        public float PIDki { get { return _PIDki; } set { _PIDki = value; } }
        public float PIDkd { get { return _PIDkd; } set { _PIDkd = value; } }
        public int ControlLoopMode { get { return _ControlLoopMode; } set { _ControlLoopMode = value; } }
        public float Resolution { get { return _Resolution; } set { _Resolution = value; } }
        public float EncoderResolution { get { return _EncoderResolution; } set { _EncoderResolution = value; } }
        public int EncoderPolarity { get { return _EncoderPolarity; } set { _EncoderPolarity = value; } }
        public int EncoderChannel { get { return _EncoderChannel; } set { _EncoderChannel = value; } }
        public int  MotorPolarity { get { return _MotorPolarity; } set { _MotorPolarity = value; } }
        public float JogAcceleration { get { return _JogAcceleration; } set { _JogAcceleration = value; } }
        public float SoftLimitNegative { get { return _SoftLimitNegative; } set { _SoftLimitNegative = value; } }
        public float SoftLimitPositive { get { return _SoftLimitPositive; } set { _SoftLimitPositive = value; } }
        public int DeadbandCount { get { return _DeadbandCount; } set { _DeadbandCount = value; } }
        public float DeadbandTimeout { get { return _DeadbandTimeout; } set { _DeadbandTimeout = value; } }
        public int AddressMode { get { return _AddressMode; } set { _AddressMode = value; } }
        public float BackEMFConstant { get { return _BackEMFConstant; } set { _BackEMFConstant = value; } }
        public float LimitRebound { get { return _LimitRebound; } set { _LimitRebound = value; } }
        public float MaxFollowingError1 { get { return _MaxFollowingError_1; } set { _MaxFollowingError_1 = value; } }
        public float MaxFollowingError2 { get { return _MaxFollowingError_2; } set { _MaxFollowingError_2 = value; } }
        public int MaxFollowingError3 { get { return _MaxFollowingError_3; } set { _MaxFollowingError_3 = value; } }     
        public int MotorControlMethod { get { return _MotorControlMethod; } set { _MotorControlMethod = value; } }
        public float MotorPitch { get { return _MotorPitch; } set { _MotorPitch = value; } }
        public float MotorVoltage { get { return _MotorVoltage; } set { _MotorVoltage = value; } }
        public float PWMFrequency { get { return _PWMFrequency; } set { _PWMFrequency = value; } }
        public int Initialization { get { return _Initialization; } set { _Initialization = value; } }
        public int MotorOn { get { return _MotorOn; } set { _MotorOn = value; } }
        public int RunProgramAtStartup { get { return _RunProgramAtStartup; } set { _RunProgramAtStartup = value; } }
    }

    #region Enumerations
    // Reply handling mode: DISCOVERY makes decodeStageResponse add a stage for each reply.
    public enum opMode { NORMAL, DISCOVERY }

    // Command a reply answers, one value per 3-letter code of setState; NXX is an unknown code.
    public enum rxState
    {
        ACC, AMX, ANR, CER, DAT, DBD, DEC, EAD, ENC, END,
        EPL, ERA, ERR, EST, EXC, FBK, FMR, HLP, HOM, JAC,
        JOG, LST, MOT, MPL, MSA, MSR, MVA, MVR, PGM, PGS,
        PID, POS, REZ, RST, RUN, SAV, STA, STP, SYN, TLN,
        TLP, TRA, VEL, VER, VMX, WST, WSY, WTM, ZRO, ZZZ,
        LPL, LDR, LCG, HCG, HSC, EDC, TEC, WFO, CVL, EFF,
        MCM, MCS, MCR, UST, FSR, LSP, EMF, LRB, MFE, MTC,
        MTP, MTV, PWM, INI, WFA, EDV, NXX
    }

    // State of the controller: discovery sets IDLE, DISCOVERY, QUERY, then ACTIVE (or INACTIVE
    // when no axis answered).
    public enum opStates
    {
        IDLE, DISCOVERY, QUERY, INACTIVE, ACTIVE, CONFIG, NeedsDiscovery, Unknown, SYSTEM_INITIALIZATION
    }
    #endregion
}