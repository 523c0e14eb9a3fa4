/*
 * Loads, normalizes and compares firmware hex images, parses Intel HEX lines, builds a memory
 * model of LPC17 flash, and holds motor-controller test points and messages. ucsHexFolder keeps a
 * raw disk image, a normalized disk image, a chip image and a comparison image, along with two
 * status lists that put the newest entry first. Folder.Record checks and rebuilds single Intel HEX
 * lines. cpuLPC17.Flash reads a hex file into those records and writes the data bytes into a model
 * of 16 pages × 32 records × 1024 cells, then computes each record's blank flag, CRC and upload
 * flag in that order. mcMessage splits controller message text into axis, three-character command
 * and data, and records whether each part passed its check.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using SELNOVIA.Utils;

namespace SELNOVIA.Firmware
{
public class ucsHexFolder {

    /// <summary>
    /// Holds the result of the most recent compare call; each compare replaces it with a new
    /// ucsHexFile instead of clearing the old one.
    /// </summary>
    private ucsHexFile   _CompareFile;
    private ucsHexFile   _DiskFile;
    private ucsHexFile   _ChipFile;
    private ucsHexFile   _RawDiskFile;
    /// <summary>
    /// Both status lists are filled by inserting at index 0, so index 0 is always the newest entry.
    /// </summary>
    private ObservableCollection<ucsHexStatus> _BootStatus;
    private ObservableCollection<ucsHexStatus> _UploadStatus;

    // Sizes
    private const int PAGE_COUNT = 86;

    public ucsHexFile CompareFile {
        get { return _CompareFile;   }
        set { _CompareFile = value ; }
    } 

    public ucsHexFile DiskFile {
        get { return _DiskFile;   }
        set { _DiskFile = value ; }
    } 

    public ucsHexFile ChipFile {
        get { return _ChipFile;   }
        set { _ChipFile = value ; }
    }

    public ucsHexFile RawDiskFile {
        get { return _RawDiskFile;   }
        set { _RawDiskFile = value ; }
    }

    public ObservableCollection<ucsHexStatus> BootStatus {
        get { return _BootStatus;    }
        set { _BootStatus = value;   }
    }
    public ObservableCollection<ucsHexStatus> UploadStatus {
        get { return _UploadStatus;    }
        set { _UploadStatus = value;   }
    }

    /// <summary>
    /// Every image and list is created here, so callers can load into them without checking for
    /// null first.
    /// </summary>
    public ucsHexFolder() {

      CompareFile   = new ucsHexFile();      // For Comparing Chip to Disk
      DiskFile      = new ucsHexFile();      // To Be Uploaded
      ChipFile      = new ucsHexFile();      // From the Chip
      RawDiskFile   = new ucsHexFile();      // As Found on the Disk
      BootStatus    = new ObservableCollection<ucsHexStatus>();
      UploadStatus  = new ObservableCollection<ucsHexStatus>();
    }

    /// <summary>
    /// The raw file is loaded as it is, then each of its program records and then each
    /// configuration record is merged, in file order, into a freshly generated blank DiskFile. The
    /// display field is synced once after all merges. This method has no path that returns false;
    /// any failure comes from the calls it makes.
    /// </summary>
    public bool LoadNormalizedDiskFile(string filename) {

      RawDiskFile.loadFromFile(filename);
      DiskFile.generateBlankFile();

      foreach (ucsHexField frec in RawDiskFile.Record) {
        DiskFile.MergeProgramMemory(frec);
      }

      foreach (ucsHexField frec in RawDiskFile.Config) {
        DiskFile.MergeConfigMemory(frec);
      }

      DiskFile.syncDispField();

      return true;
    }

    public void NewUploadStatus(string state, string progress) {
      UploadStatus.Insert(0, new ucsHexStatus(state, progress));
    }
    public void UpdateUloadStatus(string progress) {
      // This takes the newest entry, at the front of the list, and reinserts it there with new
      // progress. An empty UploadStatus throws here.
      string swap = UploadStatus[0].State;
      UploadStatus.RemoveAt(0);
      // Only the progress text changes. The state of the entry that was removed is carried over,
      // and the list count stays the same.
      NewUploadStatus(swap, progress);
    }

    public void NewStatus(string state, string progress) {
      BootStatus.Insert(0, new ucsHexStatus(state, progress));
    }

    /// <summary>
    /// Builds a new CompareFile from the first 11008 program records. Each record takes four data
    /// words. A word that matches the chip word, ignoring case, is copied from the disk. A mismatch
    /// becomes "zzzzzz" when the disk word is "xxxxxx" and "------" otherwise. For example, disk
    /// "00ab12" against chip "00AB12" keeps "00ab12". Both DiskFile and ChipFile must hold at least
    /// 11008 records, each with at least four words, or indexing throws.
    /// </summary>
    public void CompareChipToFile() {

      CompareFile = new ucsHexFile();

      for (int i = 0; i < 11008; i++) {
        // Instantiate Compare File Using Record Address
        ucsHexField chip = new ucsHexField(DiskFile.Record[i].Address);

        for (int j = 0; j < 4; j++) {
          if (DiskFile.Record[i].Data[j].ToUpper() == ChipFile.Record[i].Data[j].ToUpper()) {
            chip.Data.Add(DiskFile.Record[i].Data[j]);
          }
          else {
                    if (DiskFile.Record[i].Data[j] == "xxxxxx") {
              chip.Data.Add("zzzzzz");
            }
            else {
              chip.Data.Add("------");
            }
          }
        }
        CompareFile.Record.Add(chip);
      }
      CompareFile.syncDispField();
    }

    /// <summary>
    /// Compares the six configuration entries in the same way as CompareChipToFile, starting the
    /// new image at CurrentAddress 0xF80000. A match keeps the disk word. When the disk word is
    /// "xxxxxx", the chip word is taken in upper case. Any other mismatch keeps the disk word, so
    /// no mismatch marker appears in this output.
    /// </summary>
    public void CompareChipToFileConfiguration() {

      CompareFile = new ucsHexFile();

      CompareFile.CurrentAddress = 0xF80000;
      for (int i = 0; i < 6; i++) {
        // Instantiate Compare File Using Record Address
        ucsHexField chip = new ucsHexField(DiskFile.Config[i].Address);
        
        for (int j = 0; j < 4; j++) {
          if (DiskFile.Config[i].Data[j].ToUpper() == ChipFile.Config[i].Data[j].ToUpper()) {
            chip.Data.Add(DiskFile.Config[i].Data[j]);
          }
          else {
                    if (DiskFile.Config[i].Data[j] == "xxxxxx") {
              chip.Data.Add(ChipFile.Config[i].Data[j].ToUpper());
            }
            else {
              chip.Data.Add(DiskFile.Config[i].Data[j]);
            }
          }
        }
        CompareFile.Config.Add(chip);
      }
      CompareFile.syncDispField();
    }

  }

  /// <summary>
  /// One status-list entry pairing a state text with its progress text.
  /// </summary>
  public class ucsHexStatus {
    private string _State;
    private string _Progress;
    public string State {
      get { return _State; }
      set { _State = value; }
    }
    public string Progress {
      get { return _Progress; }
      set { _Progress = value; }
    }
    public ucsHexStatus(string state, string progress) {
      State    = state;
      Progress = progress;
    }
  }

} // End of Namespace


namespace SELNOVIA.Firmware.Folder {

  /// <summary>
  /// Holds the parsed lines of one hex file in the order they were read; Count mirrors the list
  /// size.
  /// </summary>
  public class File {
    public List<Record> Entry { get; set; }
    public Int32 Count { get { return Entry.Count;  } }
    public File() {
      Entry = new List<Record>();
    }
  }
  /// <summary>
  /// One Intel HEX line. Valid is true only when the leading colon, the exact line length and the
  /// checksum all check.
  /// </summary>
  public class Record {

    public const int RECORD_LENGTH = 1024;

    public Int32 Length  { get; set; }
    public Int32 Address { get; set; }
    public Int32 Type    { get; set; }
    public string  Data    { get; set; }
    public bool    Valid   { get; set; }

    // Empty Constructor
    public Record() {
      Length  = 0;
      Address = 0;
      Type    = 0;
      Data    = "";
      Valid   = false;   
    }

    /// <summary>
    /// Reads ':' LL AAAA TT data CC. Length and address are parsed as hex, and the type is parsed
    /// as a decimal number. Example ":0300300002337A1E" gives length 3, address 0x0030, type 0,
    /// data "02337A", and a required length of 11 + 3 × 2 = 17 characters. A line that is too short
    /// or has no colon leaves Data null. A line starting with ':' that contains non-hex characters
    /// throws instead of returning Valid false.
    /// </summary>
    public Record(string line) {

      Valid = false;

      if (line.Length >= 11) {
        if (line.Substring(0, 1) == ":") {
          Length  = int.Parse(   line.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
          Address = int.Parse(   line.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
          Type    = int.Parse(   line.Substring(7, 2));
          if (line.Length == (11 + Length * 2)) {
            Data    = line.Substring(9, 2 * Length);
            // This is an exact string comparison with hexCRC's upper-case output, so a correct
            // checksum written in lower case leaves Valid false.
            if (hexCRC(line.Substring(1, 8 + Length * 2), Length) == line.Substring(9 + (Length * 2), 2)) {
              Valid = true;
            }
          }
        }
      }
    }
    /// <summary>
    /// Rebuilds the line from the stored fields and computes a fresh checksum; an invalid record
    /// produces an empty string.
    /// </summary>
    public string GenerateLine() {
      if (Valid) {
        string line = IntToHex(Length, 2) + IntToHex(Address, 4) + IntToHex(Type, 2) + Data;
        return ":" + line + hexCRC(line, Length);
      }
      else {
        return "";
      }
    }
    /// <summary>
    /// Sums length + 4 bytes from a colon-free line, in byte arithmetic so the sum wraps mod 256,
    /// then takes the two's complement. For "0300300002337A": 03+00+30+00+02+33+7A = 0xE2, XOR 0xFF
    /// = 0x1D, plus 1 = 0x1E.
    /// </summary>
    private string hexCRC(string line, int length) {

      byte sum = 0;

      for (int i = 0; i < length + 4; i++) {
        sum += byte.Parse(line.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
      }
      sum ^= 0xFF;
      sum++;

      return IntToHex(sum, 2);
    }

    /// <summary>
    /// Pads the upper-case hex text with five zeros and keeps the rightmost length characters. So
    /// 0x1E with length 2 gives "1E", and 0x12345 with length 4 keeps only "2345".
    /// </summary>
    public static string IntToHex(byte input, int length) {
      string pad = "00000" + input.ToString("X");
      return pad.Substring(pad.Length - length, length);
    }

    public static string IntToHex(Int32 input, int length) {
      string pad = "00000" + input.ToString("X");
      return pad.Substring(pad.Length - length, length);
    }
  }
}

namespace SELNOVIA.Firmware.cpuLPC17 {


 

/// <summary>
/// Definition of Flash 
/// 
/// Consists of Pages
/// 
/// Pages Consist of Array of Records
/// 
/// Records have Cells That are 8-Bit Read From Hex File
/// 
/// 
/// Flash -->   PageCount Pages
/// Page  -->   "SECTOR_SIZE" Records
/// Record  -->   1024 Cells
/// Cell    -->   1 Byte of Memory
/// 
/// LPC17 Specific Details
/// ----------------------
/// 
///  Flash is 16 Pages of 32x Records of 1K each
/// 
/// </summary>
public class Cell {
    /// <summary>
    /// One byte of flash stored as two hex characters; "FF" is the blank value that BlankCheck
    /// tests for.
    /// </summary>
    public string ram { get; set; }
    public Cell() {
      ram = "FF";
    }
    public Cell(string val) {
      ram = val;
    }
  }

  /// <summary>
  /// Page Contains an Array of Records
  /// </summary>
public class Page {



    /// <summary>
    /// 32 records of 1024 cells make each page 32768 bytes.
    /// </summary>
    public const int SECTOR_SIZE  = 32;

    public List<Record> Records { get; set; }
    public int          PageLength { get; set; }
    public int          StartAddress { get; set; }
    // LPC17 Specific
    public int          Index { get; set; }
    public bool         Blank { get; set; }


    /// <summary>
    /// Record i starts at startaddr + i × 1024. For page 1 (start 32768), record 5 starts at 37888.
    /// Blank stays false until RecordBlankTest runs.
    /// </summary>
    public Page(int startaddr, int indx /*Page id*/) {

      Index        = indx;
      StartAddress = startaddr;
      Records      = new List<Record>();

      for (int i = 0; i < SECTOR_SIZE; i++) {
        Records.Add(new Record(StartAddress + (i * Record.RECORD_LENGTH)));
        Records[i].Index = i;
      }
    }

    /// <summary>
    /// Addr is an offset within this page, not an absolute address. For example, 2050 gives record
    /// 2, cell 2. An offset of 32768 or more throws.
    /// </summary>
    public string getMemory(int Addr) {
      int page   = Addr / Record.RECORD_LENGTH;
      int cell   = Addr % Record.RECORD_LENGTH;
      return Records[page].Cells[cell].ram;
    }

    /// <summary>
    /// Every record is checked, with no early exit, so each record's own Blank flag is refreshed;
    /// MarkIfUploadRequired reads those flags later.
    /// </summary>
    public void RecordBlankTest() {

      Blank = true;
      foreach(Record rec in Records) {
        if (!rec.BlankCheck()) {
          Blank = false;
        }
      }
    }

    /// <summary>
    /// Computes a CRC for every record, including blank ones.
    /// </summary>
    public void RecordCrcTest() {
      foreach (Record rec in Records) {
        rec.GenerateCrc();
      }
    }

    public void MarkIfBootloadRegion() {
    }

    /// <summary>
    /// Walks from record 31 down to record 0 and clears Upload for the run of blank records at the
    /// top of the page. The first non-blank record ends that run, and every record below it is
    /// marked for upload, even blank ones. If only record 10 holds data, records 31–11 get false
    /// and records 10–0 get true. Records below the boot size are then cleared, which covers all of
    /// pages 0 and 1.
    /// </summary>
    public void MarkIfUploadRequired() {

      bool FindNonBlank = false;

      for (int page = 0; page < SECTOR_SIZE; page++) {

        Records[SECTOR_SIZE - 1 - page].Upload = true;

        if (!FindNonBlank) {
          if (Records[SECTOR_SIZE - 1 - page].Blank) {
            Records[SECTOR_SIZE - 1 - page].Upload = false;
          } else {
            FindNonBlank = true;
          }
        }
      }

      // Mark Records Boot Region for Non-Upload
      foreach (Record erec in Records) {
        if (erec.Address < Flash.LPC1769_BOOT_SIZE) {
          erec.Upload = false;
        }
      }
    }

    /// <summary>
    /// Works like Folder.Record's checksum but takes the full line with its colon, reading the
    /// length from characters 1–2 and starting the byte sum at index 1.
    /// </summary>
    public string IntelCRC(string line) {

      byte sum = 0;

      int length = Int32.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);

      for (int i = 0; i < length + 4; i++) {
        sum += Byte.Parse(line.Substring(1 + i * 2, 2), System.Globalization.NumberStyles.HexNumber);
      }
      sum ^= 0xFF;
      sum++;

      return micUtils.IntToHex(sum, 2);
    }
    




  }
  /// <summary>
  /// Records Contains 1024 Cells
  /// </summary>
  public class Record {

    public const int RECORD_LENGTH = 1024;

    public int Address { get; set; }
    public int Index   { get; set; }
    public bool  Blank   { get; set;  }

    public List<Cell> Cells  { get; set; }

    public ushort     Crc    { get; set; }
      
    public bool    Upload { get; set; }
    public bool    BootRegion { get; set;  }

  /// <summary>
  /// Every cell starts as "FF" and Upload starts true; Page sets Index after construction.
  /// </summary>
  public Record(int addr) {
      Address = addr;
      Crc         = 0;
      Upload      = true;
      Cells       = new List<Cell>();
      for(int cell = 0; cell < RECORD_LENGTH; cell++) {
        Cells.Add(new Cell("FF"));
      }
    }

    /// <summary>
    /// The comparison is case-sensitive, so a cell holding "ff" from the hex file counts as
    /// non-blank.
    /// </summary>
    public bool BlankCheck() {
      Blank = true;
      for (int cell = 0; cell < RECORD_LENGTH; cell++) {
        if (Cells[cell].ram != "FF") {
          Blank = false;
        }
      }
        return Blank;
    }

    /// <summary>
    /// Each two-character cell is parsed to one byte, and the CRC is computed over all 1024 bytes.
    /// A cell with non-hex text throws here.
    /// </summary>
    public void GenerateCrc() {

      byte[] buff = new byte[RECORD_LENGTH];

      for (int cell = 0; cell < RECORD_LENGTH; cell++) {
        buff[cell] = (byte)(int.Parse(Cells[cell].ram, System.Globalization.NumberStyles.HexNumber));
      }
      var crccalc = new micCrc16citt(InitialCrcValue.NonZero1);
      Crc = crccalc.ComputeChecksum(buff);
    }

  }

  /// <summary>
  /// Description of Flash Memory
  /// </summary>
  public class Flash {
    public const int LPC1769_FLASH_SIZE = 524288;    // 512k Bytes of Flash
    /// <summary>
    /// Records whose address is below this value are excluded from upload by MarkIfUploadRequired.
    /// </summary>
    public const int LPC1769_BOOT_SIZE  = 65536;     // Boot Region Top
    public Folder.File              HexFile;        // Initial Hex File
    public List<Page>               Pages { get; set; }
    public int        FlashSize { get; set; }
    public int        PageCount { get; set; }
    public int        PageSize { get; set; }
    public int        RecordCount { get; set; }
    public int        ErrorArrayLength { get; set; }
    public int        ErrorArrayFormat { get; set; }    // Not Intel Standard Format
    public int        ErrorRecordType  { get; set; }    // Does not Recognize
    public int        ErrorDataLength { get; set; }    // Datanot Equal to Length
    public int        ErrorUpperMem { get; set; }    // Points to > 1Meg Mem

    protected StreamReader    myStream { get; set; }

    /// <summary>
    /// The page count is 524288 / 32768 = 16. Every line is read into HexFile first, and the stream
    /// is closed in finally even if reading throws. Invalid records are then skipped without
    /// notice. Type 00 writes bytes, and type 02 sets an offset that applies to all following
    /// records until the next type 02. Other types, including 04, are only traced. A data byte
    /// whose address reaches 524288 or more throws on Pages.
    /// </summary>
    public Flash(string fileloc) {

      string line = null;

      FlashSize = LPC1769_FLASH_SIZE;
      PageSize  = Record.RECORD_LENGTH * Page.SECTOR_SIZE;
      PageCount = FlashSize / PageSize;
      Pages     = new List<Page>();

      for (int index = 0; index < PageCount; index++) {
        Pages.Add(new Page(index * PageSize, index));
      }
  
      myStream = new StreamReader(fileloc);
      HexFile  = new Folder.File();

      try {
        while ((line = myStream.ReadLine()) != null) {
          HexFile.Entry.Add(new Folder.Record(line));
        }
      }
      finally {
        myStream.Close();
      }

      int UpperMemory = 0;        // Used in Type Band for Page Extra
      int page;                   // Page Index
      int recprt;                 // Record Index Used in Calculation: mem/1024
      int memprt;                 // Memory Index Used in Hex Record: mem%1024 

      foreach (Folder.Record rec in HexFile.Entry) {
        if (rec.Valid) {
          int reclen;
          switch (rec.Type) {
            case 0x00:
              reclen = rec.Length;
              for(int i = 0; i < reclen; i++) {
                // PageSize always 32768
                page   = (UpperMemory + rec.Address + i) / PageSize;
                // Subtracting the page base gives an offset within the page; dividing by 1024
                // gives the record and the remainder gives the cell. After ":020000021000EC" sets
                // the offset to 65536, byte 0 at address 0x0010 lands at 65552: page 2, record 0,
                // cell 16.
                recprt = (UpperMemory + rec.Address + i - (page * PageSize)) / Record.RECORD_LENGTH;
                memprt = (UpperMemory + rec.Address + i - (page * PageSize)) % Record.RECORD_LENGTH;

                Pages[page].Records[recprt].Cells[memprt].ram = rec.Data.Substring(2 * i, 2);

              }
              break;
            case 0x01:
              Trace.WriteLine("End of Intel Hex File");
              break;
            case 0x02:
              // The four data digits form a segment, and multiplying by 16 turns it into a byte
              // offset, so 0x1000 becomes 65536.
              UpperMemory = 16 * int.Parse(rec.Data.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
              Trace.WriteLine("Extended Address Changed to: " + rec.Data.Substring(0, 4) + "0");
              break;
            case 0x03:
              Trace.WriteLine("Start Segment Address Record: " + rec.Data.Substring(0, 4) + "0");
              break;
            default:
              Trace.WriteLine("Unexpected Type: " + rec.Type.ToString() + " Processed In Intel Hex File");
              break;
          }
        }
      }
      // Order matters: the blank test must run before MarkIfUploadRequired, which reads each
      // record's Blank flag.
      foreach (Page newpage in Pages) {
        newpage.RecordBlankTest();
        newpage.RecordCrcTest();
        newpage.MarkIfUploadRequired();
      }
      RecordCount = CalculateRecordCount();
      Trace.WriteLine("Total Records: " + RecordCount);
      Trace.WriteLine("The End: ");
    }

    public bool loadFirmware() {

      bool finished = false; ;    // use this as a return type value used by parent class

      String line = null;
      int len;

      // The Flash constructor has already read this stream to its end and closed it, so this loop
      // finds no lines and returns false.
      while (myStream.BaseStream != null && (line = myStream.ReadLine()) != null) {
        if (line.Length > 9) {
          if (line.Substring(0, 1) == ":") {
            switch (line.Substring(7, 2)) {
              case "00":
                // an 32 Bit Address is expected at this point
                len = Int32.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                if (line.Length > (10 + (len * 2))) {
                  // extended address should not be in use for now to cpu fw
                }
                break;
              case "02":
                string narrowfive = line.Substring(9, 1);
                break;
              case "04":
                string bigtwo = line.Substring(12, 1);
                break;
            }
          }
        }
      }
      myStream.Close();

      return finished;
    }

    /// <summary>
    /// Counts records flagged for upload across all pages. After the constructor's marking, pages 0
    /// and 1 contribute nothing, so the result is at most 14 × 32 = 448.
    /// </summary>
    public Int32 CalculateRecordCount() {
      int count = 0;
      foreach (Page page in Pages) {
        foreach (Record rec in page.Records) {
          if (rec.Upload) {
            count++;
          }
        }
      }
      return count;
    }

  }





}

namespace SELNOVIA.Controller.MMC100 {

    //  Test Point To Track Destination, TimeStamp and Position
    public class mcTestPoint {
    
    private Int32  _Count;
    private string _Position;
    private string _Destination;
    private string _StartTime;

    public Int32 Count {
      get { return _Count;  }
      set {  _Count = value;  }
    }
    public string Position {
      get { return _Position; }
      set { _Position = value; }
    }
    public string Destination {
      get { return _Destination; }
      set { _Destination = value; }
    }
    public string StartTime {
      get { return _StartTime; }
      set { _StartTime = value; }
    }

    public mcTestPoint(int count, string pos, string dest, string start) {
      Count       = count;
      Position    = pos;
      Destination = dest;
      StartTime   = start;
    }

    /// <summary>
    /// Stamps the current local time as hours, minutes, seconds and hundredths.
    /// </summary>
    public mcTestPoint(int count, string pos, string dest) {
      Count       = count;
      Position    = pos;
      Destination = dest;
      StartTime = DateTime.Now.ToString("HH:mm:ss.ff");

    }
  }

  
  /// <summary>
  /// MMC110PC Motor Encoder Controller Messages
  /// </summary>
  public class mcMessage {

    private string _Axis;
    private string _Command;
    private string _Data;
    private string _MMC110PC;
    private Int32  _Delay;
    private bool   _Visible;
    private bool   _valid;

    public string Axis {
      get { return _Axis;    }
      set { _Axis = value;   }
    }

    public string Command {
      get { return _Command;  }
      set { _Command = value; }
    }

    public string Data {
      get { return _Data;    }
      set { _Data = value;   }
    }

    public string MMC110PC {
      get { return _MMC110PC;  }
      set { _MMC110PC = value; }
    }

    public Int32 Delay {
      get { return _Delay;    }
      set { _Delay = value;   }
    }

    public bool Visible {
      get { return _Visible;    }
      set { _Visible = value;   }
    }

    public bool Valid {
      get { return _valid; }
      set { _valid = value; }
    }

    public mcMessage() { }

    /// <summary>
    /// Each part that fails its check clears Valid and leaves its own field unset. The axis must be
    /// non-empty and all digits, of any length. The command must be exactly three characters. The
    /// data must not be null. A null axis throws at the length check. Visible stays false and
    /// MMC110PC stays null here.
    /// </summary>
    public mcMessage(string axis, string cmd, string data) {
      Valid = true;
      // Axis Field

      bool validaxis = true;
      if (axis.Length > 0) {
        foreach (var c in axis) {
          if (!char.IsDigit(c)) {
            validaxis = false;
          }
        }
        if (validaxis) {
          Axis = axis;
        } else {
          Valid = false;
        }
      } else {
        Valid = false;
      }

      if (cmd != null) {
        if (cmd.Length == 3) {
          Command = cmd;
        }else {
          Valid = false;
        }
      }else {
        Valid = false;
      }

      if (data != null) {
        Data = data;
      }else {
        Valid = false;
      }

      Delay = 0;
    }

    /// <summary>
    /// Parses raw text. A leading '%' is stored in MMC110PC and stripped. One or two leading digits
    /// form the axis, the next three characters form the command, and the rest is data. For
    /// example, "%12MVA100" gives axis "12", command "MVA" and data "100". A third axis digit
    /// becomes part of the command. An empty string, or a single digit, throws on indexing.
    /// </summary>
    public mcMessage(string msg, bool visible) {

      int AxisLength = 0;
      Visible = visible;
      Valid = true;

      if (msg[0] == '%') {
        MMC110PC = "%";
        msg = msg.Substring(1);
      } else {
        MMC110PC = string.Empty;
      }

      if (char.IsDigit(msg[0])) {        // Axis Field
        if (char.IsDigit(msg[1])) {
          AxisLength = 2;
        } else {
          AxisLength = 1;
        }
        Axis = msg.Substring(0, AxisLength);
      } else {
        Valid     = false;
      }

      if (msg.Length >= (3 + AxisLength)) {
        Command = msg.Substring(AxisLength, 3); 
      } else {
        Valid    = false;
      }

      if (msg.Length > (3 + AxisLength)) {
        Data = msg.Substring(3 + AxisLength, msg.Length - (3 + AxisLength));
      } else {
        Data = "" ;
      }

      Delay = 0;
    }
  }
}
