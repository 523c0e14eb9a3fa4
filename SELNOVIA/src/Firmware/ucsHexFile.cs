/*
 * Holds a device image as rows of four 24-bit entries: Record for program memory from address 0
 * and Config for the block at 0xF80000, each row covering eight address units and each entry two.
 * generateBlankFile fills both with "xxxxxx", which marks an unwritten entry, while loadFromFile
 * parses Intel HEX lines and appends rows. MergeProgramMemory and MergeConfigMemory overwrite
 * entries in rows that must already exist. CurrentAddress is the cursor shared by pageBlank,
 * TransmitData, TransmitConfigData and the address properties. storeToFile writes Record back as
 * Intel HEX at byte addresses twice the row addresses.
 */
using SELNOVIA.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace SELNOVIA.Firmware
    {
    // example
    //: 10 4000 84 2270564C6F61645F466C6173680019FF50108E05592D82E58444C09A2800B920
    //: 00 0000 01 FF
    //: 02 4000 04 003F3B


    public class ucsHexFile
    {
        /// <summary>
        /// Cursor in address units (two per entry, eight per row); read by the transmit and
        /// blank-check methods and reset to zero by Clear.
        /// </summary>
        private int _CurrentAddress;
        private ObservableCollection<ucsHexField> _Record;
        private ObservableCollection<ucsHexField> _Config;
        private string _UpperAddress;
        private string _FileName;
        private string _File;
        private string _Ext;
        private string _Version;
        private StreamReader _Stream;
        /// <summary>
        /// Counters set by loadFromFile and reset at its start: short or wrong-length lines, lines
        /// without a leading colon, unknown record types, data lengths not a multiple of four, and
        /// type 04 records whose byte count is not two.
        /// </summary>
        private int _ErrorArrayLength;
        private int _ErrorArrayFormat;
        private int _ErrorRecordType;
        private int _ErrorDataLenght;
        private int _ErrorUpperMem;

        private const int PAGE_COUNT = 86;
        
        public int CurrentAddress
        {
            get { return _CurrentAddress; }
            set { _CurrentAddress = value; }
        }

        public ObservableCollection<ucsHexField> Record
        {
            get { return _Record; }
            set { _Record = value; }
        }

        public ObservableCollection<ucsHexField> Config
        {
            get { return _Config; }
            set { _Config = value; }
        }

        public string UpperAddress
        {
            get { return _UpperAddress; }
            set { _UpperAddress = value; }
        }

        public string FileName
        {
            get { return _FileName; }
            set
            {
                _FileName = value;
            }
        }

        public string File
        {
            get { return _File; }
            set { _File = value; }
        }

        public string Ext
        {
            get { return _Ext; }
            set { _Ext = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private StreamReader Stream
        {
            get { return _Stream; }
            set { _Stream = value; }
        }

        public int ErrorArrayLength
        {
            get { return _ErrorArrayLength; }
            set { _ErrorArrayLength = value; }
        }

        public int ErrorArrayFormat
        {
            get { return _ErrorArrayFormat; }
            set { _ErrorArrayFormat = value; }

        }
        public int ErrorRecordType
        {
            get { return _ErrorRecordType; }
            set { _ErrorRecordType = value; }

        }
        public int ErrorDataLenght
        {
            get { return _ErrorDataLenght; }
            set { _ErrorDataLenght = value; }

        }
        public int ErrorUpperMem
        {
            get { return _ErrorUpperMem; }
            set { _ErrorUpperMem = value; }

        }

        //for lpc17xx

        public string BigEndianCurrentAddress
        {
            // Six hex digits of the cursor with byte order reversed: 0x012345 gives "452301".
            get { return micUtils.IntToHex24(_CurrentAddress).Substring(4, 2) + micUtils.IntToHex24(_CurrentAddress).Substring(2,2) + micUtils.IntToHex24(_CurrentAddress).Substring(0, 2); }
        }

        public string TransmitAddress
        {
            // Same byte-reversed form as BigEndianCurrentAddress: 0x000102 gives "020100".
            get { return micUtils.IntToHex24(_CurrentAddress).Substring(4, 2) + micUtils.IntToHex24(_CurrentAddress).Substring(2, 2) + micUtils.IntToHex24(_CurrentAddress).Substring(0, 2); }
        }

        public string LittleEndianCurrentAddress
        {
            // The cursor as six hex digits in normal order.
            get { return micUtils.IntToHex24(_CurrentAddress); }
        }

        public ucsHexFile()
        {
            // Both collections start empty; rows appear only through generateBlankFile or
            // loadFromFile, and the index-based methods throw until then.
            Record = new ObservableCollection<ucsHexField>();
            Config = new ObservableCollection<ucsHexField>();
        }
        
        /// <summary>
        /// Empties both images and puts the cursor back to zero; loadFromFile only appends, so
        /// calling this first keeps two files from mixing.
        /// </summary>
        public void Clear()
        {
            Record.Clear();
            Config.Clear();
            
            _CurrentAddress = 0x000;

        }

        //currentAddress must be on a page boundary
        // start address 0x00000000 divisible by 0x0400
        public bool pageBlank()
        {
            int addr = _CurrentAddress;
            int indx;
            bool res = true;

            // Scans 128 rows of eight units each, 1024 units from the cursor; with the cursor at
            // 0x400 it checks rows 128 to 255. Returns true only when every entry there is still
            // "xxxxxx", and those rows must exist or the index throws.
            for (int i = 0; i < 128; i++)
            {
                indx = addr / 8;
                foreach (string dat in Record[indx].Data)
                {
                    if (dat != "xxxxxx")
                        res = false;
                }
                addr += 8;
            }
           return res;
        }

        public String TransmitData()
        {
            String rtn;

            // Row is cursor/8 and entry is (cursor%8)/2, since each entry spans two units; cursor
            // 0x0A picks row 1, entry 1.
            rtn = Record[_CurrentAddress/8].Data[_CurrentAddress%8/2];
            switch (rtn)
            {
                // An unwritten entry goes out as erased flash, all ones.
                case "xxxxxx":
                    rtn = "FFFFFF";
                    break;
                default:
                    // Written entries go out with byte order reversed: "123456" becomes "563412".
                    rtn = rtn.Substring(4, 2) + rtn.Substring(2, 2) + rtn.Substring(0, 2);
                    break;
            }
            return rtn;
        }


        public String TransmitConfigData()
        {
            String rtn;
            // Only the low 16 bits index Config, so 0xF80012 becomes 0x12, row 2, entry 1;
            // generateBlankFile makes six rows, so this offset must stay below 48.
            int cfg = _CurrentAddress & 0xffff;

            rtn = Config[cfg / 8].Data[(cfg % 8) / 2];
            switch (rtn)
            {
                case "xxxxxx":
                    rtn = "FFFFFF";
                    break;
                default:
                    rtn = rtn.Substring(4, 2) + rtn.Substring(2, 2) + rtn.Substring(0, 2);
                    break;
            }
            return rtn;
        }


        public void storeToFile(string filename)
        {
            // File.CreateText replaces any existing file. Output is an extended linear address
            // record whenever the upper 16 bits of the byte address change, one 16-byte data
            // record per row, then the end-of-file record.
            using (StreamWriter sw = System.IO.File.CreateText(filename))
            {
                // Starts as "----", which no four hex digits equal, so the first row always emits
                // an extended address record.
                StringBuilder page = new StringBuilder(4);
                page.Append("----");

                foreach (ucsHexField hexF in Record)
                {
                    StringBuilder line = new StringBuilder(43);
                    StringBuilder uAdd = new StringBuilder(8);

                    int address;
                    address = micUtils.HexToInt(hexF.Address);
                    // Rows count two units per entry while the file stores four bytes per entry,
                    // hence the doubling; row 0x004000 becomes byte 0x8000, whose upper four
                    // digits "0000" remain after the low four are removed.
                    address *= 2;
                    uAdd.Append(micUtils.IntToHex(address,8));
                    uAdd.Remove(4, 4);
                    if (uAdd.ToString() != page.ToString() )
                    {
                        line.Append(":02000004" + uAdd.ToString());
                        // Checksum covers the six bytes after the colon, from count through upper
                        // address; "020000040000" gives "fa", in lowercase because Byte8ToHex
                        // produces lowercase digits.
                        line.Append(micUtils.HexFileCRC(line.ToString().Substring(1, 12)));
                        sw.WriteLine(line.ToString());
                        page.Clear();
                        page.Append(uAdd.ToString());
                    }
                    line.Clear();

                    

                    // Each row becomes one 16-byte data record. Every 24-bit entry is
                    // byte-reversed and padded with "00" to four bytes. Unwritten "xxxxxx"
                    // entries are stored as erased flash, as TransmitData sends them. A row needs
                    // all four entries or data[i] throws.
                    string[] data = hexF.Data.Select(d => d == "xxxxxx" ? "FFFFFF" : d).ToArray();
                    line.Append(":10");
                    // Data record of 0x10 bytes, type 00, at the low 16 bits of the doubled
                    // address.
                    line.Append(hexF.DoubleAddressLow);
                    line.Append("00");
                    line.Append(data[0].Substring(4, 2) + data[0].Substring(2, 2) + data[0].Substring(0, 2) + "00");
                    line.Append(data[1].Substring(4, 2) + data[1].Substring(2, 2) + data[1].Substring(0, 2) + "00");
                    line.Append(data[2].Substring(4, 2) + data[2].Substring(2, 2) + data[2].Substring(0, 2) + "00");
                    line.Append(data[3].Substring(4, 2) + data[3].Substring(2, 2) + data[3].Substring(0, 2) + "00");
                    // Checksum over the 20 bytes after the colon: count, two address bytes, type
                    // and 16 data bytes.
                    line.Append(micUtils.HexFileCRC(line.ToString().Substring(1, 40)));
                    sw.WriteLine(line.ToString());
                }
                // End-of-file record, written once after all rows.
                sw.WriteLine(":00000001FF");
            }
        }

        public void MergeProgramMemory(ucsHexField hf)
        {
            // Entries fill consecutive two-unit cells from hf.Address, each in row add/8, slot
            // (add%8)/2; a field at 0x000006 with three entries fills row 0 slot 3, then row 1
            // slots 0 and 1. Rows must already exist, as after generateBlankFile, or the index
            // throws.
            int add = micUtils.HexToInt(hf.Address);
            int rIndx;
            int dIndx;
            
            foreach (String data in hf.Data)
            {
                rIndx = add / 8;
                dIndx = add % 8;
                dIndx = dIndx/2;
                Record[rIndx].Data[dIndx] = data;
                add += 2;
            }
        }

        public void MergeConfigMemory(ucsHexField hf)
        {
            int add = micUtils.HexToInt(hf.Address);
            // Config rows are numbered from 0xF80000, so the address is rebased first; 0xF80008
            // lands in row 1.
            add -= 0xF80000;
            int rIndx;
            int dIndx;

            foreach (String data in hf.Data)
            {
                rIndx = add / 8;
                dIndx = add % 8;
                dIndx = dIndx / 2;
                Config[rIndx].Data[dIndx] = data;
                add += 2;
            }
        }

        public void syncDispField()
        {
            // Rebuilds DispData for every row of both images as its entries separated by single
            // spaces, such as "xxxxxx xxxxxx xxxxxx xxxxxx"; a row with no entries gets an empty
            // string.
            StringBuilder temp = new StringBuilder(60);

            foreach (ucsHexField line in Record)
            {
                temp.Clear();
                for (int i = 0; i < line.Data.Count; i++)
                {
                    temp.Append(line.Data[i]);
                    if (i != line.Data.Count - 1)
                        temp.Append(" ");
                }
                line.DispData = temp.ToString();
            }
            foreach (ucsHexField line in Config)
            {
                temp.Clear();
                for (int i = 0; i < line.Data.Count; i++)
                {
                    temp.Append(line.Data[i]);
                    if (i != line.Data.Count - 1)
                        temp.Append(" ");
                }
                line.DispData = temp.ToString();
            }
        }

        public void generateBlankFile()
        {
            int addr = 0;

            Record.Clear();
            Config.Clear();
            // 11008 rows of four unwritten entries at addresses 0 to 0x157F8 in steps of 8,
            // covering units 0 through 0x157FF.
            for (int j = 0; j < 1376 * 8; j++)
            {
                ucsHexField hexF = new ucsHexField(micUtils.IntToHex24(addr));
                for (int i = 0; i < 4; i++)
                    hexF.Data.Add("xxxxxx");

                Record.Add(hexF);
                addr += 8;
            }

            // Six config rows, 0xF80000 up to 0xF80028, matching the base used by
            // MergeConfigMemory and loadFromFile.
            addr = 0xF80000;
            for (int j = 0; j < 6; j++)
            {
                ucsHexField hexF = new ucsHexField(micUtils.IntToHex24(addr));
                for (int i = 0; i < 4; i++)
                    hexF.Data.Add("xxxxxx");

                Config.Add(hexF);
                addr += 8;
            }

            // Refreshes the display text so the blank rows show their entries.
            syncDispField();
        }

        /// <summary>
        /// Reads an Intel HEX file line by line and appends rows to Record or Config without
        /// clearing them; a malformed number throws, and the finally block still closes the reader.
        /// </summary>
        public void loadFromFile(string filename)
        {
            int numBytes = 0;
            bool valid;
            String line = null;
            int addr = 0;
            // Upper address from the last type 04 record, already in address units; zero until one
            // appears.
            int uAddr = 0;

            // Error counters restart for each file.
            ErrorArrayLength = 0;
            ErrorArrayFormat = 0;
            ErrorRecordType = 0;
            ErrorDataLenght = 0;
            ErrorUpperMem = 0;

            _FileName = filename;
            _File = Path.GetFileName(filename);
            _Ext = Path.GetExtension(filename);
            _Version = Path.GetFileNameWithoutExtension(filename);

            Stream = new StreamReader(filename);

            try
            {
                while ((line = Stream.ReadLine()) != null)
                {
                    valid = true;

                    // A record needs at least colon, count, address, type and checksum, 11
                    // characters; short or colon-less lines are counted and skipped.
                    if (line.Length < 11)
                    {
                        valid = false;
                        ErrorArrayLength++;
                    }

                    if (!line.StartsWith(":"))
                    {
                        valid = false;
                        ++ErrorArrayFormat;
                    }

                    // Record type is characters 7 and 8, after the colon, count and four address
                    // digits.
                    String rt = valid ? line.Substring(7, 2) : null;
                    if (valid)
                    {
                        switch (rt)
                        {
                            case "00":
                                numBytes = int.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                                addr = micUtils.HexToInt(line.Substring(3, 4));
                                // File addresses are bytes; halving gives address units, so byte
                                // 0x8000 becomes 0x4000.
                                addr /= 2;
                                // Rows at or above 0xF80000 go to Config, the rest to Record.
                                if (addr + uAddr < 0xf80000)
                                {
                                    ucsHexField hexF = new ucsHexField(micUtils.IntToHex24(addr + uAddr));

                                    // The line must be exactly 11 characters plus two per data
                                    // byte, and the data must come in whole four-byte groups;
                                    // otherwise the row is dropped and counted.
                                    if (line.Length == (11 + (numBytes * 2)))
                                    {
                                        if (numBytes % 4 == 0)
                                        {
                                            addr = int.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            addr /= 2;

                                            StringBuilder data = new StringBuilder(numBytes * 2);
                                            data.Append(line.Substring(9, numBytes * 2));

                                            for (int i = 0; i < (numBytes / 4); i++)
                                            {
                                                // Each four-byte group becomes one entry: the first
                                                // three bytes reversed, the fourth dropped, so
                                                // "56341200" becomes "123456".
                                                hexF.Data.Add(data.ToString().Substring(4, 2) + data.ToString().Substring(2, 2) + data.ToString().Substring(0, 2));
                                                data.Remove(0, 8);
                                                addr += 2;
                                            }
                                            Record.Add(hexF);
                                        }
                                        else
                                            ErrorDataLenght++;
                                    }
                                    else
                                        ErrorArrayLength++;

                                }
                                else
                                {
                                    // Parsed exactly like the program rows above, but stored in
                                    // Config.
                                    ucsHexField hexF = new ucsHexField(micUtils.IntToHex24(addr + uAddr));

                                    if (line.Length == (11 + (numBytes * 2)))
                                    {
                                        if (numBytes % 4 == 0)
                                        {
                                            addr = int.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            addr /= 2;

                                            StringBuilder data = new StringBuilder(numBytes * 2);
                                            data.Append(line.Substring(9, numBytes * 2));

                                            for (int i = 0; i < (numBytes / 4); i++)
                                            {
                                                hexF.Data.Add(data.ToString().Substring(4, 2) + data.ToString().Substring(2, 2) + data.ToString().Substring(0, 2));
                                                data.Remove(0, 8);
                                                addr += 2;
                                            }
                                            Config.Add(hexF);
                                        }
                                        else
                                            ErrorDataLenght++;
                                    }
                                    else
                                        ErrorArrayLength++;

                                }
                                break;

                            case "01":
                                // The end-of-file record refreshes DispData, but reading continues
                                // with any lines after it.
                                syncDispField();
                               break;

                            case "04":
                                numBytes = int.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                                if (numBytes == 2)
                                {
                                    // Upper 16 bits of the byte address, shifted into place and
                                    // halved into units: "0001" gives 0x10000, then 0x8000.
                                    uAddr = int.Parse(line.Substring(9, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                    uAddr <<= 16;
                                    uAddr /= 2;
                                }
                                else
                                    ErrorUpperMem++;
                                break;


                            default:
                                // Any other record type is counted and ignored.
                                ErrorRecordType++;
                                break;

                        }
                    }
                }
            }
            finally
            {
                // Closing here also covers lines that threw while parsing.
                Stream.Close();
            }

        }


    }


}
