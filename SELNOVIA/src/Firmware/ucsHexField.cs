/*
 * Holds one row of memory: a 24-bit address as six hex digits, a list of entries each kept as six
 * hex digits, and DispData, the entries joined as display text. The parameterless constructor
 * leaves Data null, so only the address constructor gives a row that can take entries.
 */
using SELNOVIA.Utils;
using System.Collections.Generic;



namespace SELNOVIA.Firmware
{
    // example
    //: 10 4000 84 2270564C6F61645F466C6173680019FF50108E05592D82E58444C09A2800B920
    //: 00 0000 01 FF
    //: 02 4000 04 003F3B

    public class ucsHexField
    {
        private string _Address;
        private string _DispData;
        private List<string> _Data;

        public string Address
        {
            get { return _Address; }
            set 
            { 
                _Address = value;
            }
        }

        public string DoubleAddressLow
        {
            // Takes the low four hex digits of Address, doubles them and keeps four digits, so
            // "004000" gives "8000".
            get { return micUtils.IntToHex16(micUtils.HexToInt16(_Address.Substring(2,4))*2); }
        }

        public string DoubleAddressHigh
        {
            // Same doubling plus 0x10, so "004000" gives "8010".
            get { return micUtils.IntToHex16(micUtils.HexToInt16(_Address.Substring(2, 4))*2+16); }
        }

        public string DispData
        {
            get { return _DispData; }
            set { _DispData = value; }
        }
        public List<string> Data
        {
            get { return _Data;}
            set { _Data = value;}
        }

        public ucsHexField()
        {
        }

        public ucsHexField(string addr)
        {
            this.Address = addr;
            this.DispData = "";
            this.Data = new List<string>();
        }

    }
}
