/*
 * Keeps the settings and readings of one controller axis and turns that axis's text replies into
 * typed values and display text. Each reply is read according to the current State of the shared
 * mcMMC100 host. decodeStatus parses the reply into the matching properties, and PaintTerminal
 * formats it as a line of history text, so the host's State must already name the command being
 * answered before either is called. Neither method changes that State; the two constructors that
 * take a host reset it to NXX. updateAttributes copies a fixed selection of decoded values into
 * DeviceAttributes with linear or rotary units, and populateTree builds a tree node labelled with
 * the firmware text and the axis number.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Text;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace SELNOVIA.Controller.MMC100
{
    /// <summary>
    /// Holds the values for a single axis number. Every property is a plain pass-through to its
    /// private field, so setting one never validates, converts or notifies. Within this class,
    /// decodeStatus is the only method that fills the values from controller text, and
    /// updateAttributes must run afterwards before DeviceAttributes reflects them. XmlSerializer
    /// needs the public parameterless constructor below.
    /// </summary>
    [XmlRoot(Namespace = "http://www.motionstage.example")]
    [Serializable]
    public class mcMMC101
    {
        #region Member Variables

        /// <summary>
        /// The shared controller object. Its State selects how decodeStatus and PaintTerminal read
        /// a reply, and its Visible flag decides whether PaintTerminal returns any text. It stays
        /// null after the parameterless constructor, and in that case both methods throw a
        /// NullReferenceException when they reach Host.
        /// </summary>
        private mcMMC100 _Host;
        /// <summary>
        /// Axis number used in every PaintTerminal line, as in "Axis #2 ...", and in the tree
        /// header. The string constructor parses it from text.
        /// </summary>
        private int _Axis;
        /// <summary>
        /// Integer from an ANR reply. PaintTerminal reports a leading "0" as auto assign mode and
        /// any other first character as manual mode.
        /// </summary>
        private int _AddressMode;
        private float _Acceleration;
        private float _MaxAcceleration;
        /// <summary>
        /// Set to "?" by the constructors that take a host, then replaced by the VER reply text.
        /// The parameterless constructor leaves it null, and populateTree reads its Length.
        /// </summary>
        private string _FirmwareVersion;
        private float _Deceleration;
        /// <summary>
        /// A public field that is also the backing store of DeadbandCount. The parameterless
        /// constructor starts it at 1 and the other constructors leave it at 0. It is filled,
        /// together with _DeadbandTimeout, from the first field of a DBD reply.
        /// </summary>
        public int _DeadbandCount;
        private float _DeadbandTimeout;
        private float _EncoderResolution;
        private int _EncoderChannel;
        private int _EncoderPolarity;
        /// <summary>
        /// Integer from an FBK reply. updateAttributes shows 0 as open loop and any other value as
        /// closed loop.
        /// </summary>
        private int _ControlLoopMode;
        private float _JogAcceleration;
        private int _MotorOn;
        private int _MotorPolarity;
        /// <summary>
        /// The three gains are filled together from one PID reply; decodeStatus sets a missing
        /// middle or last field to 0.
        /// </summary>
        private float _PIDkp;
        private float _PIDki;
        private float _PIDkd;
        /// <summary>
        /// A double, unlike most readings. It is filled together with _PositionEncoder from the two
        /// fields of a POS reply, and both keep their old values when the reply has no comma.
        /// </summary>
        private double _PositionTheoretical;
        private double _PositionEncoder;
        /// <summary>
        /// From a REZ reply. updateAttributes labels it "st/um" for linear stages and "st/uDeg" for
        /// rotary ones.
        /// </summary>
        private float _Resolution;
        /// <summary>
        /// The soft limits come from separate TLN and TLP replies, so one can be updated while the
        /// other still holds an older value.
        /// </summary>
        private float _SoftLimitNegative;
        private float _SoftLimitPositive;
        /// <summary>
        /// Integer from an STA reply. A reply that contains a comma leaves it unchanged.
        /// </summary>
        private int _SystemStatusByte;
        private float _MaxVelocity;
        private int _RunProgramAtStartup;
        /// <summary>
        /// From a VEL reply. _MaxVelocity comes separately from a VMX reply.
        /// </summary>
        private float _TravelVelocity;
        /// <summary>
        /// Display list that updateAttributes rebuilds. Every constructor creates an empty one, so
        /// Clear and Add have an instance to work on from the start.
        /// </summary>
        private ObservableCollection<ucMMCAttribute> _DeviceAttributes;
        private int _LimitPolarity;
        private int _LimitDirection;
        private int _LimitConfiguration;
        private int _HomeConfiguration;
        private int _HardStopConstant;
        private int _EncoderDetectionConstant;
        /// <summary>
        /// First of up to three integers from a TEC reply. _TEC_p2 and _TEC_p3 are written only
        /// when the reply contains a comma.
        /// </summary>
        private int _TEC_p1;
        private int _TEC_p2;
        private int _TEC_p3;
        /// <summary>
        /// Filled from a WFO reply by the same three-field rules as the TEC fields.
        /// </summary>
        private int _WFO_p1;
        private int _WFO_p2;
        private int _WFO_p3;
        private float _CorrectionVelocity;
        /// <summary>
        /// An EFF reply carries two comma-separated integers, stored in this field and in _EFF_p2.
        /// </summary>
        private int _EFF_p1;
        private int _EFF_p2;
        /// <summary>
        /// Only the text before the first comma of an MCM reply is kept here.
        /// </summary>
        private float _MaxMotorCurrent;
        /// <summary>
        /// First field of an MCS reply. _i2t and _MCS_3 take the later fields, chosen by how many
        /// commas the reply holds.
        /// </summary>
        private float _MotorCurrentSetting;
        private float _i2t;
        private float _MCS_3;
        private float _MotorRestingCurrent;
        private int _MicroSteps;
        private int _FullStepsPerRev;
        private float _LeadScrewPitch;
        private float _BackEMFConstant;
        private float _LimitRebound;
        /// <summary>
        /// Filled together with _MaxFollowingError_2 and the integer _MaxFollowingError_3 from one
        /// MFE reply of up to three fields.
        /// </summary>
        private float _MaxFollowingError_1;
        private float _MaxFollowingError_2;
        private int _MaxFollowingError_3;
        private int _MotorControlMethod;
        private float _MotorPitch;
        private float _MotorVoltage;
        private float _PWMFrequency;
        private float _PWMFrequency_2;
        private int _Initialization;
        private float _WaveformAmplitude;
        /// <summary>
        /// Declared as float but filled through Convert.ToInt32 in the EDV case, so only
        /// whole-number text is accepted.
        /// </summary>
        private float _EncCounts;

        #endregion

        #region Properties

        public mcMMC100 Host
        {
            set { _Host = value; }
            get { return _Host; }
        }

        public int Axis
        {
            set { _Axis = value; }
            get { return _Axis; }
        }

        public int AddressMode
        {
            set { _AddressMode = value; }
            get { return _AddressMode; }
        }

        public float Acceleration
        {
            set { _Acceleration = value; }
            get { return _Acceleration; }
        }

        public float MaxAcceleration
        {
            set { _MaxAcceleration = value; }
            get { return _MaxAcceleration; }
        }

        public string FirmwareVersion
        {
            set { _FirmwareVersion = value; }
            get { return _FirmwareVersion; }
        }

        public float Deceleration
        {
            set { _Deceleration = value; }
            get { return _Deceleration; }
        }

        /// <summary>
        /// Reads and writes the public _DeadbandCount field, so code using either one sees the same
        /// value.
        /// </summary>
        public int DeadbandCount
        {
            set { _DeadbandCount = value; }
            get { return _DeadbandCount; }
        }

        public float DeadbandTimeout
        {
            set { _DeadbandTimeout = value; }
            get { return _DeadbandTimeout; }
        }

        public float EncoderResolution
        {
            set { _EncoderResolution = value; }
            get { return _EncoderResolution; }
        }

        public int EncoderChannel
        {
            set { _EncoderChannel = value; }
            get { return _EncoderChannel; }
        }

        public int EncoderPolarity
        {
            set { _EncoderPolarity = value; }
            get { return _EncoderPolarity; }
        }

        public int ControlLoopMode
        {
            set { _ControlLoopMode = value; }
            get { return _ControlLoopMode; }
        }

        public float JogAcceleration
        {
            set { _JogAcceleration = value; }
            get { return _JogAcceleration; }
        }

        public int MotorOn
        {
            set { _MotorOn = value; }
            get { return _MotorOn; }
        }

        public int MotorPolarity
        {
            set { _MotorPolarity = value; }
            get { return _MotorPolarity; }
        }

        public float PIDkp
        {
            set { _PIDkp = value; }
            get { return _PIDkp; }
        }

        public float PIDki
        {
            set { _PIDki = value; }
            get { return _PIDki; }
        }

        public float PIDkd
        {
            set { _PIDkd = value; }
            get { return _PIDkd; }
        }

        public double PositionTheoretical
        {
            set { _PositionTheoretical = value; }
            get { return _PositionTheoretical; }
        }

        public double PositionEncoder
        {
            set { _PositionEncoder = value; }
            get { return _PositionEncoder; }
        }

        public float Resolution
        {
            set { _Resolution = value; }
            get { return _Resolution; }
        }

        public float SoftLimitNegative
        {
            set { _SoftLimitNegative = value; }
            get { return _SoftLimitNegative; }
        }

        public float SoftLimitPositive
        {
            set { _SoftLimitPositive = value; }
            get { return _SoftLimitPositive; }
        }

        public int SystemStatusByte
        {
            set { _SystemStatusByte = value; }
            get { return _SystemStatusByte; }
        }

        public float MaxVelocity
        {
            set { _MaxVelocity = value; }
            get { return _MaxVelocity; }
        }

        public int RunProgramAtStartup
        {
            set { _RunProgramAtStartup = value; }
            get { return _RunProgramAtStartup; }
        }

        public float TravelVelocity
        {
            set { _TravelVelocity = value; }
            get { return _TravelVelocity; }
        }

        /// <summary>
        /// updateAttributes clears and refills whatever collection is set here, so a collection
        /// assigned from outside is the one that gets rebuilt.
        /// </summary>
        public ObservableCollection<ucMMCAttribute> DeviceAttributes
        {
            set { _DeviceAttributes = value; }
            get { return _DeviceAttributes; }
        }

        public int LimitPolarity
        {
            set { _LimitPolarity = value; }
            get { return _LimitPolarity; }
        }

        public int LimitDirection
        {
            set { _LimitDirection = value; }
            get { return _LimitDirection; }
        }

        public int LimitConfiguration
        {
            set { _LimitConfiguration = value; }
            get { return _LimitConfiguration; }
        }

        public int HomeConfiguration
        {
            set { _HomeConfiguration = value; }
            get { return _HomeConfiguration; }
        }

        public int HardStopConstant
        {
            set { _HardStopConstant = value; }
            get { return _HardStopConstant; }
        }

        public int EncoderDetectionConstant
        {
            set { _EncoderDetectionConstant = value; }
            get { return _EncoderDetectionConstant; }
        }

        public int TEC_p1
        {
            set { _TEC_p1 = value; }
            get { return _TEC_p1; }
        }

        public int TEC_p2
        {
            set { _TEC_p2 = value; }
            get { return _TEC_p2; }
        }

        public int TEC_p3
        {
            set { _TEC_p3 = value; }
            get { return _TEC_p3; }
        }

        public int WFO_p1
        {
            set { _WFO_p1 = value; }
            get { return _WFO_p1; }
        }

        public int WFO_p2
        {
            set { _WFO_p2 = value; }
            get { return _WFO_p2; }
        }

        public int WFO_p3
        {
            set { _WFO_p3 = value; }
            get { return _WFO_p3; }
        }

        public float CorrectionVelocity
        {
            set { _CorrectionVelocity = value; }
            get { return _CorrectionVelocity; }
        }

        public int EFF_p1
        {
            set { _EFF_p1 = value; }
            get { return _EFF_p1; }
        }

        public int EFF_p2
        {
            set { _EFF_p2 = value; }
            get { return _EFF_p2; }
        }

        public float MaxMotorCurrent
        {
            set { _MaxMotorCurrent = value; }
            get { return _MaxMotorCurrent; }
        }

        public float MotorCurrentSetting
        {
            set { _MotorCurrentSetting = value; }
            get { return _MotorCurrentSetting; }
        }

        public float i2t
        {
            set { _i2t = value; }
            get { return _i2t; }
        }

        public float MCS_3
        {
            set { _MCS_3 = value; }
            get { return _MCS_3; }
        }

        public float MotorRestingCurrent
        {
            set { _MotorRestingCurrent = value; }
            get { return _MotorRestingCurrent; }
        }

        public int MicroSteps
        {
            set { _MicroSteps = value; }
            get { return _MicroSteps; }
        }

        public int FullStepsPerRev
        {
            set { _FullStepsPerRev = value; }
            get { return _FullStepsPerRev; }
        }

        public float LeadScrewPitch
        {
            set { _LeadScrewPitch = value; }
            get { return _LeadScrewPitch; }
        }

        public float BackEMFConstant
        {
            set { _BackEMFConstant = value; }
            get { return _BackEMFConstant; }
        }

        public float LimitRebound
        {
            set { _LimitRebound = value; }
            get { return _LimitRebound; }
        }

        public float MaxFollowingError1
        {
            set { _MaxFollowingError_1 = value; }
            get { return _MaxFollowingError_1; }
        }

        public float MaxFollowingError2
        {
            set { _MaxFollowingError_2 = value; }
            get { return _MaxFollowingError_2; }
        }

        public int MaxFollowingError3
        {
            set { _MaxFollowingError_3 = value; }
            get { return _MaxFollowingError_3; }
        }

        public int MotorControlMethod
        {
            set { _MotorControlMethod = value; }
            get { return _MotorControlMethod; }
        }

        public float MotorPitch
        {
            set { _MotorPitch = value; }
            get { return _MotorPitch; }
        }

        public float MotorVoltage
        {
            set { _MotorVoltage = value; }
            get { return _MotorVoltage; }
        }

        public float PWMFrequency
        {
            set { _PWMFrequency = value; }
            get { return _PWMFrequency; }
        }

        public float PWMFrequency2
        {
            set { _PWMFrequency_2 = value; }
            get { return _PWMFrequency_2; }
        }

        public int Initialization
        {
            set { _Initialization = value; }
            get { return _Initialization; }
        }

        public float WaveformAmplitude
        {
            set { _WaveformAmplitude = value; }
            get { return _WaveformAmplitude; }
        }

        public float EncCounts
        {
            set { _EncCounts = value; }
            get { return _EncCounts; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds an axis bound to an existing host. host must not be null, because the body writes
        /// host.State. The reset to NXX changes the host object itself, not a copy.
        /// </summary>
        public mcMMC101(int axis, mcMMC100 host)
        {
            Axis = axis;
            FirmwareVersion = "?";
            Host = host;
            // no instructions queued, ready for a command
            Host.State = rxState.NXX;
            _DeviceAttributes = new ObservableCollection<ucMMCAttribute>();
        }

        /// <summary>
        /// The parameterless constructor that XmlSerializer requires. Host and FirmwareVersion stay
        /// null, so Host must be assigned before decodeStatus or PaintTerminal is called, and
        /// FirmwareVersion before populateTree.
        /// </summary>
        public mcMMC101()
        {
            // Only this constructor starts the deadband count at 1. The other two leave it at 0
            // until a DBD reply arrives.
            _DeadbandCount = 1;
            _DeviceAttributes = new ObservableCollection<ucMMCAttribute>();
        }

        /// <summary>
        /// Same as the integer constructor, except that the axis number is parsed from text.
        /// </summary>
        public mcMMC101(string axis, mcMMC100 host)
        {
            // Convert.ToInt32 on a string throws FormatException for non-numeric text and
            // OverflowException beyond the int range, so construction stops before Host is set. A
            // null string yields axis 0.
            Axis = Convert.ToInt32(axis);
            FirmwareVersion = "?";
            Host = host;
            // no instructions queued, ready for a command
            Host.State = rxState.NXX;
            _DeviceAttributes = new ObservableCollection<ucMMCAttribute>();
        }      
        #endregion End Constructors

        /// <summary>
        /// Parses one reply for this axis into the property that Host.State selects. msg must not
        /// be null, because the Replace calls run outside any try. Each case catches its own
        /// conversion errors and only writes a line to the console, so a bad value leaves the
        /// target unchanged and parse errors never reach the caller. In multi-field cases, fields
        /// parsed before the failure keep their new values. States with no case here, NXX among
        /// them, change nothing.
        /// </summary>
        public void decodeStatus(string msg)
        {
            msg = msg.Replace("#", "");
            msg = msg.Replace(" ", "");
            // State is only read here. This method does not advance it, so the caller sets it for
            // each reply.
            switch (Host.State)
            {
                case rxState.ACC:
                    try
                    {
                        // Convert.ToSingle throws on empty or non-numeric text. The catch then
                        // leaves Acceleration at its previous value; every single-value case below
                        // works the same way.
                        Acceleration = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine(" Failure to convert Acceleration");
                    }
                    break;
                case rxState.AMX:
                    try
                    {
                        MaxAcceleration = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine(" Failure to convert Max Acceleration");
                    }
                    break;
                case rxState.ANR:
                    try
                    {
                        // The integer cases reject fractional text. For example, "1.0" fails here
                        // and AddressMode keeps its old value.
                        AddressMode = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine(" Failure Address Mode");
                    }
                    break;
                case rxState.DBD:
                    try
                    {
                        int Spot;
                        // Two fields: "5,0.25" gives a count of 5 and a timeout of 0.25. Without a
                        // comma, IndexOf returns -1 and Substring(0, -1) throws, so neither value
                        // changes. If only the timeout fails to parse, the new count stays.
                        Spot = msg.IndexOf(',');
                        DeadbandCount = Convert.ToInt32(msg.Substring(0, Spot));
                        // Removes the count and its comma, so only the timeout text is left for
                        // the next conversion.
                        msg = msg.Remove(0, Spot + 1);
                        DeadbandTimeout = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for DBD");
                    }
                    break;
                case rxState.DEC:
                    try
                    {
                        Deceleration = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for DBD");
                    }
                    break;
                case rxState.EAD:
                    try
                    {
                        EncoderChannel = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for EAD");
                    }
                    break;
                case rxState.ENC:
                    try
                    {
                        EncoderResolution = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for ENC");
                    }
                    break;
                case rxState.EPL:
                    try
                    {
                        EncoderPolarity = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for EPL");
                    }
                    break;
                case rxState.FBK:
                    try
                    {
                        ControlLoopMode = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for FBK");
                    }
                    break;
                case rxState.JAC:
                    try
                    {
                        JogAcceleration = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for JAC");
                    }
                    break;
                case rxState.MPL:
                    try
                    {
                        MotorPolarity = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MPL");
                    }
                    break;
                case rxState.MOT:
                    try
                    {
                        MotorOn = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MOT");
                    }
                    break;
                case rxState.PID:
                    try
                    {
                        // Up to three fields. "2.5,0.1,0.05" gives Kp 2.5, Ki 0.1 and Kd 0.05. Ki
                        // is parsed only when its field is not empty (spot > 0), and Kd only when
                        // the rest is not empty. Otherwise the value is set to 0 without parsing,
                        // so "1,,5" gives Ki 0 and Kd 5.
                        int spot;
                        // A reply with no comma makes spot -1, Substring throws, and all three
                        // gains keep their old values.
                        spot = msg.IndexOf(',');
                        PIDkp = Convert.ToSingle(msg.Substring(0, spot));
                        msg = msg.Remove(0, spot + 1);
                        spot = msg.IndexOf(',');
                        PIDki = (spot > 0) ? Convert.ToSingle(msg.Substring(0, spot)) : 0;
                        // Removes the Ki field and its comma. When the Ki field is empty, spot is
                        // 0 and only the comma is removed.
                        msg = msg.Remove(0, spot + 1);
                        PIDkd = (msg.Length > 0) ? Convert.ToSingle(msg) : 0;
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for PID");
                    }
                    break;
                case rxState.POS:
                    try
                    {
                        // Replies without a comma are ignored. The result is written to this
                        // stage, the one setState picked for the reply's axis.
                        if (msg.Contains(','))
                        {
                            int spot;
                            spot = msg.IndexOf(',');
                            // Example: "12.5,12.4" sets PositionTheoretical to 12.5 and
                            // PositionEncoder to 12.4. If the encoder text fails to parse, the new
                            // theoretical value stays and the catch logs the text that remains.
                            PositionTheoretical = Convert.ToDouble(msg.Substring(0, spot));
                            msg = msg.Remove(0, spot + 1);
                            PositionEncoder = Convert.ToDouble(msg);
                        }
                    }
                    catch
                    {
                        // At this point msg holds only what is left after any Remove, not the full
                        // reply.
                        Console.WriteLine("Failure to convert for POS. msg = " + msg);
                    }
                    break;
                case rxState.REZ:
                    try
                    {
                        Resolution = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for REZ");
                    }
                    break;
                case rxState.STA:
                    try
                    {
                        // A reply containing a comma is skipped without a message. Otherwise the
                        // whole text must be one integer, so "9" gives 9.
                        if (!msg.Contains(','))
                        {
                            SystemStatusByte = Convert.ToInt32(msg);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for STA. msg = " + msg);
                    }
                    break;
                case rxState.TLN:
                    try
                    {
                        SoftLimitNegative = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for TLN");
                    }
                    break;
                case rxState.TLP:
                    try
                    {
                        SoftLimitPositive = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for TLP");
                    }
                    break;
                case rxState.VEL:
                    try
                    {
                        TravelVelocity = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for VEL");
                    }
                    break;
                case rxState.VER:
                    try
                    {
                        // Spaces are already gone, so both words are removed from the joined text.
                        // Replace matches case exactly. Whatever remains, even an empty string,
                        // becomes FirmwareVersion with no further check.
                        msg = msg.Replace("Firmware", "");
                        msg = msg.Replace("Version", "");
                        FirmwareVersion = msg;
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for VER");
                    }
                    break;
                case rxState.VMX:
                    try
                    {
                        MaxVelocity = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for VMX");
                    }
                    break;
                case rxState.LPL:
                    try
                    {
                        LimitPolarity = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for LPL");
                    }
                    break;
                case rxState.LDR:
                    try
                    {
                        LimitDirection = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for LDR");
                    }
                    break;
                case rxState.LCG:
                    try
                    {
                        LimitConfiguration = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for LCG");
                    }
                    break;
                case rxState.HCG:
                    try
                    {
                        HomeConfiguration = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for HCG");
                    }
                    break;
                case rxState.HSC:
                    try
                    {
                        HardStopConstant = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for HSC");
                    }
                    break;
                case rxState.EDC:
                    try
                    {
                        EncoderDetectionConstant = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for EDC");
                    }
                    break;
                case rxState.TEC:
                    try
                    {
                        // Up to three integers. "1,2,3" sets 1, 2 and 3, while "1,,3" sets TEC_p2
                        // to 0 without parsing and TEC_p3 to 3. Text with no comma sets only
                        // TEC_p1 and leaves the other two as they were.
                        if (msg.Contains(','))
                        {
                            int spot;
                            spot = msg.IndexOf(',');
                            TEC_p1 = Convert.ToInt32(msg.Substring(0, spot));
                            msg = msg.Remove(0, spot + 1);
                            spot = msg.IndexOf(',');
                            // spot > 0 is false both for an empty middle field (spot 0) and when
                            // no further comma exists (spot -1); either way TEC_p2 becomes 0.
                            TEC_p2 = (spot > 0) ? Convert.ToInt32(msg.Substring(0, spot)) : 0;
                            msg = msg.Remove(0, spot + 1);
                            TEC_p3 = (msg.Length > 0) ? Convert.ToInt32(msg) : 0;
                        }
                        else
                        {
                            TEC_p1 = Convert.ToInt32(msg);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for TEC");
                    }
                    break;
                case rxState.WFO:
                    try
                    {
                        // Uses the same layout and rules as TEC. "4,0,2" sets 4, 0 and 2, and a
                        // reply without a comma updates only WFO_p1.
                        if (msg.Contains(','))
                        {
                            int spot;
                            spot = msg.IndexOf(',');
                            WFO_p1 = Convert.ToInt32(msg.Substring(0, spot));
                            msg = msg.Remove(0, spot + 1);
                            spot = msg.IndexOf(',');
                            WFO_p2 = (spot > 0) ? Convert.ToInt32(msg.Substring(0, spot)) : 0;
                            msg = msg.Remove(0, spot + 1);
                            WFO_p3 = (msg.Length > 0) ? Convert.ToInt32(msg) : 0;
                        }
                        else
                        {
                            WFO_p1 = Convert.ToInt32(msg);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for WFO");
                    }
                    break;
                case rxState.CVL:
                    try
                    {
                        CorrectionVelocity = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for CVL");
                    }
                    break;
                case rxState.EFF:
                    try
                    {
                        // Exactly two integers: "4,9" sets 4 and 9. With no comma, Substring
                        // throws and nothing changes. A third field, as in "4,9,1", leaves "9,1"
                        // for EFF_p2, which Convert.ToInt32 rejects, so only EFF_p1 changes.
                        int spot;
                        spot = msg.IndexOf(',');
                        EFF_p1 = Convert.ToInt32(msg.Substring(0, spot));
                        msg = msg.Remove(0, spot + 1);
                        EFF_p2 = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for EFF");
                    }
                    break;
                case rxState.MCM:
                    try
                    {
                        // Only the first field is used. "1.2,0.8" stores 1.2 and discards the
                        // rest, and a single value is stored directly.
                        if (msg.Contains(','))
                        {
                            int spot;
                            spot = msg.IndexOf(',');
                            MaxMotorCurrent = Convert.ToSingle(msg.Substring(0, spot));
                        }
                        else
                        {
                            MaxMotorCurrent = Convert.ToSingle(msg);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MCM");
                    }
                    break;
                case rxState.MCS:
                    try
                    {
                        int spot;
                        if (msg.Contains(','))
                        {
                            // Splitting a string that holds n commas yields n + 1 parts, so this
                            // counts the commas. One comma: "0.8,0.4" sets MotorCurrentSetting to
                            // 0.8 and MCS_3 to 0.4 and leaves i2t unchanged. Two commas:
                            // "0.8,5,0.4" sets 0.8, i2t 5 and MCS_3 0.4. Three or more commas
                            // match neither branch, so nothing is stored and nothing is logged.
                            int comma = msg.Split(',').Length - 1;
                            if (comma == 1)
                            {
                                spot = msg.IndexOf(',');
                                MotorCurrentSetting = Convert.ToSingle(msg.Substring(0, spot));
                                msg = msg.Remove(0, spot + 1);
                                // An empty last field, as in "0.8,", stores 0 in MCS_3 instead of
                                // failing.
                                MCS_3 = (msg.Length > 0) ? Convert.ToSingle(msg) : 0;
                            }
                            else if (comma == 2)
                            {
                                spot = msg.IndexOf(',');
                                MotorCurrentSetting = Convert.ToSingle(msg.Substring(0, spot));
                                msg = msg.Remove(0, spot + 1);
                                spot = msg.IndexOf(',');
                                i2t = (spot > 0) ? Convert.ToSingle(msg.Substring(0, spot)) : 0;
                                msg = msg.Remove(0, spot + 1);
                                MCS_3 = (msg.Length > 0) ? Convert.ToSingle(msg) : 0;
                            }
                        }
                        else
                        {
                            // With no comma, only MotorCurrentSetting changes; i2t and MCS_3 keep
                            // their values.
                            MotorCurrentSetting = Convert.ToSingle(msg);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MCS");
                    }
                    break;
                case rxState.MCR:
                    try
                    {
                        MotorRestingCurrent = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MCR");
                    }
                    break;
                case rxState.UST:
                    try
                    {
                        MicroSteps = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for UST");
                    }
                    break;
                case rxState.FSR:
                    try
                    {
                        FullStepsPerRev = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for FSR");
                    }
                    break;
                case rxState.LSP:
                    try
                    {
                        LeadScrewPitch = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for LSP");
                    }
                    break;
                case rxState.EMF:
                    try
                    {
                        BackEMFConstant = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for Back EMF Constant");
                    }
                    break;
                case rxState.LRB:
                    try
                    {
                        LimitRebound = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for Limit Rebound");
                    }
                    break;
                case rxState.MFE:
                    try
                    {
                        int spot;
                        // Walks three fields like the PID case, but the last field is an integer.
                        // "0.5,1.5,20" sets 0.5, 1.5 and 20, and an empty middle field gives
                        // MaxFollowingError2 a value of 0. A fractional third field fails after
                        // the first two values are already stored.
                        spot = msg.IndexOf(',');
                        MaxFollowingError1 = Convert.ToSingle(msg.Substring(0, spot));
                        msg = msg.Remove(0, spot + 1);
                        spot = msg.IndexOf(',');
                        MaxFollowingError2 = (spot > 0) ? Convert.ToSingle(msg.Substring(0, spot)) : 0;
                        msg = msg.Remove(0, spot + 1);
                        MaxFollowingError3 = (msg.Length > 0) ? Convert.ToInt32(msg) : 0;
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MFE");
                    }
                    break;
                case rxState.MTC:
                    try
                    {
                        MotorControlMethod = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for MTC");
                    }
                    break;
                case rxState.MTP:
                    try
                    {
                        MotorPitch = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for Motor Ptich");
                    }
                    break;
                case rxState.MTV:
                    try
                    {
                        MotorVoltage = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine(" Failure to convert for Motor Voltage");
                    }
                    break;
                case rxState.PWM:
                    try
                    {
                        PWMFrequency = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for PWM");
                    }
                    break;
                case rxState.INI:
                    try
                    {
                        Initialization = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for INI");
                    }
                    break;
                case rxState.WFA:
                    try
                    {
                        WaveformAmplitude = Convert.ToSingle(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for WFA");
                    }
                    break;
                case rxState.EDV:
                    try
                    {
                        // The text is parsed as an int and widened to the float EncCounts, so
                        // "120" works but "120.5" throws and is logged.
                        EncCounts = Convert.ToInt32(msg);
                    }
                    catch
                    {
                        Console.WriteLine("Failure to convert for EDV");
                    }
                    break;
                // Replies in these states carry nothing this object stores, so they are accepted
                // and ignored. The switch has no default, so any state not named anywhere in it,
                // NXX included, is ignored the same way.
                case rxState.CER:
                case rxState.DAT:
                case rxState.END:
                case rxState.ERA:
                case rxState.ERR:
                case rxState.EST:
                case rxState.EXC:
                case rxState.FMR:
                case rxState.HLP:
                case rxState.HOM:
                case rxState.JOG:
                case rxState.LST:
                case rxState.MSA:
                case rxState.MSR:
                case rxState.MVA:
                case rxState.MVR:
                case rxState.PGM:
                case rxState.PGS:
                case rxState.RST:
                case rxState.RUN:
                case rxState.SAV:
                case rxState.STP:
                case rxState.SYN:
                case rxState.TRA:
                case rxState.WST:
                case rxState.WSY:
                case rxState.WTM:
                case rxState.ZRO:
                case rxState.ZZZ:
                    break;
            }
        }

        // Units displayed match the stages loaded
        public void updateAttributes(bool isLinear)
        {
            // Clearing first means each call rebuilds the whole list instead of appending to it.
            // Both branches add the same 18 entries in the same order; only the unit text differs.
            // As an ObservableCollection, the list raises a reset on Clear and one notification
            // for each Add.
            DeviceAttributes.Clear();

            // isLinear only picks the unit labels, so Travel Velocity is shown in mm/s or in
            // Deg/s. The numbers are passed unchanged and no conversion happens.
            if (isLinear)
            {
                // This first set of parameters are limited in that they can neither be set nor sent a command to.
                DeviceAttributes.Add(new ucMMCAttribute("Firmware Version", _FirmwareVersion, ""));
                // The arguments are read at this moment, numbers as value types and text as
                // immutable strings. Later decodeStatus updates therefore do not reach the
                // entries; call this method again to show new values.
                DeviceAttributes.Add(new ucMMCAttribute("Acceleration", Acceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Acceleration", MaxAcceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Deceleration", _Deceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Count", _DeadbandCount, "steps"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Timeout", _DeadbandTimeout, "sec"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Resolution", _EncoderResolution, "um/cnt"));
                // Polarity and control values are turned into text here. 0 shows Normal Mode or
                // Open Loop, and any other value shows Reverse Mode or Closed Loop.
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Polarity", (_EncoderPolarity == 0) ? "Normal Mode" : "Reverse Mode", ""));
                DeviceAttributes.Add(new ucMMCAttribute("Motor Polarity", (_MotorPolarity == 0) ? "Normal Mode" : "Reverse Mode", ""));
                DeviceAttributes.Add(new ucMMCAttribute("Control", (_ControlLoopMode == 0) ? "Open Loop" : "Closed Loop", ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Kp", _PIDkp, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Ki", _PIDki, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID kd", _PIDkd, ""));

                // The final few are used in calculations
                DeviceAttributes.Add(new ucMMCAttribute("Resolution", _Resolution, "st/um"));
                DeviceAttributes.Add(new ucMMCAttribute("- Soft Limit Position", _SoftLimitNegative, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("+ Soft Limit Position", _SoftLimitPositive, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("Travel Velocity", _TravelVelocity, "mm/s"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Velocity", _MaxVelocity, "mm/s"));
            }
            else
            {
                // This first set of parameters are limited in that they can neither be set nor sent a command to.
                DeviceAttributes.Add(new ucMMCAttribute("Firmware Version", _FirmwareVersion, ""));
                // Holds the same entries as the linear branch. Keep the two branches in step when
                // adding or reordering entries, because the list keeps this insertion order.
                DeviceAttributes.Add(new ucMMCAttribute("Acceleration", Acceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Acceleration", MaxAcceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Deceleration", _Deceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Count", _DeadbandCount, "steps"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Timeout", _DeadbandTimeout, "sec"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Resolution", _EncoderResolution, "uDeg/cnt"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Polarity", (_EncoderPolarity == 0) ? "Normal Mode" : "Reverse Mode", ""));
                DeviceAttributes.Add(new ucMMCAttribute("Motor Polarity", (_MotorPolarity == 0) ? "Normal Mode" : "Reverse Mode", ""));
                DeviceAttributes.Add(new ucMMCAttribute("Control", (_ControlLoopMode == 0) ? "Open Loop" : "Closed Loop", ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Kp", _PIDkp, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Ki", _PIDki, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID kd", _PIDkd, ""));

                // The final few are used in calculations
                DeviceAttributes.Add(new ucMMCAttribute("Resolution", _Resolution, "st/uDeg"));
                DeviceAttributes.Add(new ucMMCAttribute("- Soft Limit Position", _SoftLimitNegative, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("+ Soft Limit Position", _SoftLimitPositive, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("Travel Velocity", _TravelVelocity, "Deg/s"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Velocity", _MaxVelocity, "Deg/s"));
            }
        }

        /// <summary>
        /// The header uses the first seven characters of FirmwareVersion, or all of it when it is
        /// shorter, such as the default "?".
        /// </summary>
        public TreeViewItem populateTree()
        {
            // A new node without children is built on each call, and the caller decides where it
            // goes.
            TreeViewItem AxisNode = new TreeViewItem();
            // Example: FirmwareVersion "ABCDEFGHIJ" and Axis 3 give "ABCDEFG - Axis: 3". A null
            // FirmwareVersion throws here.
            AxisNode.Header = FirmwareVersion.Substring(0, Math.Min(7, FirmwareVersion.Length)) + " - Axis: " + Axis.ToString();

            AxisNode.IsExpanded = true;

            return AxisNode;
        }

        /// <summary>
        /// Turns a reply into readable text for this axis according to Host.State, the same state
        /// decodeStatus uses; it neither stores values nor changes State. Most cases strip only
        /// '#', and several read the first character or fixed offsets. A reply in an unexpected
        /// shape therefore raises an exception, which the catch turns into a "? Bad Response" line.
        /// The text is returned only while Host.Visible is true; otherwise the result is an empty
        /// string, although the formatting still runs.
        /// </summary>
        public string PaintTerminal(string msg)
        {
            int spot;
            // This is only the starting capacity; the builder grows as needed.
            StringBuilder sb = new StringBuilder(1024);
            string retStr; // string returned to the parent where it will be place in appropriate Controller History Textbox.

            try
            {
                switch (Host.State)
                {
                    case rxState.ACC:
                        // ACC and ERR are the only cases that strip carriage returns and line
                        // feeds. In the other cases they pass through into the displayed text.
                        msg = msg.Replace("\n", "");
                        msg = msg.Replace("\r", "");
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Acceleration: " + msg + " mm/s2");
                        break;
                    case rxState.AMX:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Max Acceleration: " + msg + " mm/s2");
                        break;
                    case rxState.ANR:
                        msg = msg.Replace("#", "");
                        // Only the first character decides: "0" reports auto assign, anything else
                        // manual. An empty reply makes Substring(0, 1) throw, which produces the
                        // Bad Response line; the other first-character checks below behave the
                        // same way.
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " In Auto Assign Axis Mode");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " In Manual Axis Mode");
                        }
                        break;
                    case rxState.CER:
                        // CER text is appended raw, with any '#' and line breaks kept.
                        sb.Append("Axis #" + Axis.ToString() + " Errors:" + msg);
                        break;
                    case rxState.DBD:
                        // msg still has its leading character here, so Substring(1, spot - 1)
                        // skips it. "#5,0.25" gives spot 2, a count of "5", and "0.25" after the
                        // comma, producing "DeadBand: Encoder Count: 5 TimeOut: 0.25". No comma,
                        // or a comma at index 0, gives a negative length and the Bad Response
                        // line.
                        spot = msg.IndexOf(',');
                        sb.Append("Axis #" + Axis.ToString() + " DeadBand: Encoder Count: " + msg.Substring(1, spot - 1));
                        spot = msg.IndexOf(',');
                        msg = msg.Remove(0, spot + 1);
                        sb.Append(" TimeOut: " + msg);
                        break;
                    case rxState.DEC:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Deceleration: " + msg + " mm/s2");
                        break;
                    case rxState.EAD:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Encoder Mode: Digital");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Encoder Mode: Analog");
                        }
                        break;
                    case rxState.ENC:
                        msg = msg.Replace("#", "");
                        msg = msg.Replace(" ", "");
                        sb.Append("Axis #" + Axis.ToString() + " Encoder Resolution: " + msg + " um");
                        break;
                    case rxState.EPL:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Encoder Polarity in Normal Mode");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Encoder Polarity in Reverse Mode");
                        }
                        break;
                    case rxState.ERR:
                        msg = msg.Replace("\n", "");
                        msg = msg.Replace("\r", "");
                        // A fresh, larger builder replaces the one above. Nothing has been
                        // appended yet, so nothing is lost.
                        sb = new StringBuilder(8192);
                        // Splits the reply at each '#' into one line per segment. For "#E1#E2",
                        // the leading '#' is removed and "Axis #n E1" is appended, then msg
                        // becomes "#E2". The next pass appends "Axis #n E2" and the loop ends
                        // because no '#' remains. The else branch drops any text before the first
                        // '#'. A reply with no '#' skips the loop and yields an empty string.
                        spot = msg.IndexOf('#');
                        while (spot != -1)
                        {
                            spot = msg.IndexOf('#');
                            if (spot == 0)
                            {
                                msg = msg.Remove(0, 1);
                                spot = msg.IndexOf('#');
                                if (spot == -1)
                                {
                                    sb.AppendLine("Axis #" + Axis.ToString() + " " + msg);
                                }
                                else
                                {
                                    sb.AppendLine("Axis #" + Axis.ToString() + " " + msg.Substring(0, spot));
                                    // Remove(0, spot) keeps the next '#' at index 0, so the
                                    // following pass takes the if branch again.
                                    msg = msg.Remove(0, spot);
                                }
                            }
                            else
                            {
                                // Drops everything before the next '#', so the next pass starts on
                                // that '#'.
                                msg = msg.Remove(0, spot);
                            }
                        }
                        break;
                    case rxState.FBK:
                        msg = msg.Replace("#", "");
                        // Only the first character is examined. "0", "1" and "2" name the
                        // open-loop variants and any other character means closed loop, so "10"
                        // reads as M1 and "3" as closed loop.
                        switch (msg.Substring(0, 1))
                        {
                            case "0":
                                sb.Append("Axis #" + Axis.ToString() + " In Open Loop Mode");
                                break;
                            case "1":
                                sb.Append("Axis #" + Axis.ToString() + " In Open Loop Mode M1");
                                break;
                            case "2":
                                sb.Append("Axis #" + Axis.ToString() + " In Open Loop Mode M2");
                                break;
                            default:
                                sb.Append("Axis #" + Axis.ToString() + " In Closed Loop Mode");
                                break;
                        }
                        break;
                    case rxState.HOM:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Not calibrated to home position.");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Calibrated to home position.");
                        }
                        break;
                    case rxState.JAC:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Jog Acceleration: " + msg + "mm/s2");
                        break;
                    case rxState.MOT:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Motor current is off");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Motor current is on");
                        }
                        break;
                    case rxState.MPL:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Motor Polarity Normal");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Motor Polarity Reversed");
                        }
                        break;
                    case rxState.PGS:
                        msg = msg.Replace("#", "");
                        // A first character other than "0" prints the whole stripped reply as the
                        // program, so "3" gives "Program 3 set to run @ startup".
                        if (msg.Substring(0, 1) == "0")
                        {
                            sb.Append("Axis #" + Axis.ToString() + " No program set to run @ startup");
                        }
                        else
                        {
                            sb.Append("Axis #" + Axis.ToString() + " Program " + msg + " set to run @ startup");
                        }
                        break;
                    case rxState.PID:
                        // Unlike decodeStatus, this case does not strip '#', so a leading '#'
                        // stays in the Kp text. "2.5,0.1,0.05" prints "PID Kp: 2.5 Ki: 0.1 Kd:
                        // 0.05". A reply with no comma makes Substring(0, -1) throw and gives the
                        // Bad Response line.
                        spot = msg.IndexOf(',');
                        sb.Append("Axis #" + Axis.ToString() + " PID Kp: " + msg.Substring(0, spot));
                        msg = msg.Remove(0, spot + 1);
                        spot = msg.IndexOf(',');
                        if (spot > 1)
                        {
                            sb.Append(" Ki: " + msg.Substring(0, spot));
                        }
                        else
                        {
                            sb.Append(" Ki: 0");
                        }
                        msg = msg.Remove(0, spot + 1);
                        if (msg.Length > 1)
                        {
                            sb.Append(" Kd: " + msg);
                        }
                        else
                        {
                            sb.Append(" Kd: 0");
                        }
                        break;
                    case rxState.POS:
                        msg = msg.Replace("#", "");
                        // Produces two lines separated by "\n". "12.5,12.4" gives "Calculated
                        // Position: 12.5" and "Encoder Position: 12.4", each with the axis prefix.
                        // Without a comma nothing is appended and the result is an empty string.
                        if (msg.Contains(','))
                        {
                            spot = msg.IndexOf(',');
                            sb.Append("Axis #" + Axis.ToString() + " Calculated Position: " + msg.Substring(0, spot));
                            sb.Append("\n");
                            msg = msg.Remove(0, spot + 1);
                            sb.Append("Axis #" + Axis.ToString() + " Encoder Position: " + msg);
                        }
                        break;
                    case rxState.REZ:
                        msg = msg.Replace("#", ""); ;
                        sb.Append("Axis #" + Axis.ToString() + " Stage Resolution: " + msg + " s/u");
                        break;
                    case rxState.STA:
                        msg = msg.Replace("#", ""); ;
                        // The status value is printed as received, even when it contains a comma
                        // that decodeStatus would skip.
                        sb.Append("Axis #" + Axis.ToString() + " Status Byte: " + msg);
                        break;
                    case rxState.TLN:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Negative Travel Limit: " + msg + " mm");
                        break;
                    case rxState.TLP:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Positive Travel Limit: " + msg + " mm");
                        break;
                    case rxState.VEL:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Travel Velocity: " + msg + " mm/s");
                        break;
                    case rxState.VER:
                        msg = msg.Replace("#", "");
                        // Unlike decodeStatus, this case keeps the spaces and the words Firmware
                        // and Version.
                        sb.Append("Axis #" + Axis.ToString() + " Version: " + msg);
                        break;
                    case rxState.VMX:
                        msg = msg.Replace("#", "");
                        sb.Append("Axis #" + Axis.ToString() + " Maximum Velocity: " + msg + " mm/s");
                        break;
                    default:
                        // Every state without its own case above ends here and shows the raw reply
                        // with '#' included. That covers NXX and many states that decodeStatus
                        // parses, such as TEC or MCS.
                        sb.Append("Axis #" + Axis.ToString() + " ? Response: " + msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the cases above lands here. The trace line records msg as it
                // stood at the failure, and the builder is replaced so that partial output, such
                // as an already appended Kp value, is not shown.
                Trace.WriteLine("Bad Response Decoding : " + ex.Message + " " + msg);
                sb = new StringBuilder(1024);
                sb.Append("Axis #" + Axis.ToString() + " ? Bad Response");
            }

            // Visible is read outside the try, after formatting. When it is false, the work above
            // is discarded and the caller gets an empty string, not null.
            if (Host.Visible == true)
            {
                retStr = sb.ToString();

            }
            else
            {
                retStr = "";
            }
            return retStr;
        }
    }
}
