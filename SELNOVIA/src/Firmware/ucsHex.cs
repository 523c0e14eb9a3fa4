/*
 * Holds one address and one data value as plain strings, set together through the two-argument
 * constructor or one at a time through the properties, with no parsing or checking.
 */
using SELNOVIA.Utils;


namespace SELNOVIA.Firmware
	{
        // example
            //: 10 4000 84 2270564C6F61645F466C6173680019FF50108E05592D82E58444C09A2800B920
            //: 00 0000 01 FF
            //: 02 4000 04 003F3B

    public class ucsHex
    {
        private string _Address;
        private string _Data;

        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        public ucsHex()
        {
        }

        public ucsHex(string addr, string data)
        {
            this.Address = addr;
            this.Data = data;
        }

    }
}
