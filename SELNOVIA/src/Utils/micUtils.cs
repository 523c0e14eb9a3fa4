/*
 * Static helpers for hex text, byte arrays and ASCII: parsing hex into numbers, formatting numbers
 * as fixed-width hex, converting between byte arrays and spaced hex strings, Intel HEX checksums,
 * filling observable collections with counting labels, mapping two-digit codes to characters, and
 * random doubles. Apart from the shared random generator they keep no state.
 */
using System;
using System.Linq;
using System.Text;

namespace SELNOVIA.Utils
{
    public static class micUtils
    {
        public static int HexToInt(string input)
        {
            // Accepts hex digits only, with no "0x" prefix; up to eight digits, and "FFFFFFFF"
            // gives -1.
            return int.Parse(input, System.Globalization.NumberStyles.HexNumber);
        }

        public static int HexToInt16(string input)
        {
            // Parses into a signed 16-bit value, so "8000" to "FFFF" come back negative, "FFFF" as
            // -1.
            return Int16.Parse(input, System.Globalization.NumberStyles.HexNumber);
        }

        public static string IntToHex(int input, int length)
        {
            // Pads with eleven zeros and keeps the rightmost length digits, so longer values lose
            // their high digits: IntToHex(0x12345, 4) gives "2345".
            string _out = "00000000000" + input.ToString("X");
            _out = _out.Substring(_out.Length - length, length);
            return _out;
        }

        public static string IntToHex16(int input)
        {
            // Always four uppercase digits: 0x8000 gives "8000", 0x12345 gives "2345".
            string _out = "0000" + input.ToString("X");
            _out = _out.Substring(_out.Length - 4, 4);
            return _out;
        }

        public static string IntToHex24(int input)
        {
            // Always six digits, the low 24 bits: 0x4000 gives "004000".
            string _out = "000000" + input.ToString("X");
            _out = _out.Substring(_out.Length - 6, 6);
            return _out;
        }


        public static string ByteToHex(byte[] comByte)
        {
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();
        }

        public static byte[] HexToByte(string msg)
        {
            // Spaces are removed first and the rest read in pairs; an odd digit count makes the
            // last Substring throw.
            msg = msg.Replace(" ", "");
            byte[] comBuffer = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
                comBuffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            return comBuffer;
        }

        ///<summary>    
        ///String转Byte[]
        ///</summary>    
        public static byte[] StrToByteArray(string str)
        {
            // Characters outside ASCII become '?'.
            return new System.Text.ASCIIEncoding().GetBytes(str);
        }

        ///Byte[]转十六进制形式的字符串   
        ///调用BitConverter的ToString()是无法实现这个目的，从返回结果中可以看到结果连接的时候包含了"-"，而我想要的是十六进制的字节流连接在一起，如何做到这一点呢？
        public static string ByteArrayToHexString(byte[] data)
        {
            // Same output as ByteToHex, "0A FF " for {0x0A, 0xFF}.
            StringBuilder builder = new StringBuilder(data.Length * 3);
            foreach (byte dat in data)
                builder.Append(Convert.ToString(dat, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();
        }

        public static string ByteArrayToString(byte[] data) //BYTE数组转换为字符串 
        {
            // Bytes above 0x7F decode as '?'.
            return new System.Text.ASCIIEncoding().GetString(data);
        }

        ///<summary>    
        ///十六进制字符串形式转Byte[]  
        ///</summary>    
        public static byte[] HexStringToByteArray(string s)
        {
            // Same pairing as HexToByte: "0A FF" gives {0x0A, 0xFF}.
            s = s.Replace(" ", "");
            byte[] comBuffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                comBuffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return comBuffer;
        }

        ///<summary>    
        ///格式化16进制字符串形式转Byte[]  
        ///</summary> 
        public static byte[] FormattedByteArray(string s)
        {
            // Frames the text as 'g', then each character's code, then a carriage return: "A1"
            // gives {0x67, 0x41, 0x31, 0x0D}. A character above 255 makes Convert.ToByte throw.
            byte[] comBuffer = new byte[s.Length + 2];
            comBuffer[0] = Convert.ToByte('g');
            for (int i = 0; i < s.Length; i++)
                comBuffer[i + 1] = Convert.ToByte(s[i]);
            comBuffer[s.Length + 1] = Convert.ToByte('\r');
            return comBuffer;
        }


        public static byte HexToByte8(string msg)
        {
            // Only the first two characters are read; the rest of msg is ignored.
            return Convert.ToByte(msg.Substring(0, 2), 16);
        }

        public static string Byte8ToHex(byte bIn)
        {
            StringBuilder builder = new StringBuilder(2);
            // Convert.ToString gives lowercase digits, padded to two, so 0x0A becomes "0a".
            builder.Append(Convert.ToString(bIn, 16));
            if (builder.Length < 2)
                builder.Insert(0, "0");
            return builder.ToString();
        }

        public static string HexFileCRC(string s)
        {
            // The first byte is the data count; adding four covers count, two address bytes and
            // type, and that many bytes are summed, so s must hold at least that many digit pairs.
            int length = HexToInt(s.Substring(0, 2)) + 4;
            Byte crc = 0;
            for (int i = 0; i < length; i++)
                crc += HexToByte8(s.Substring(i * 2, 2));
            // Two's complement of the byte sum; for "020000040000" the sum 6 gives "fa".
            crc = (Byte)(~crc + 1);
            return Byte8ToHex(crc);
        }

        public static void populateHexArray(System.Collections.ObjectModel.ObservableCollection<string> hv, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Values 0 to count-1 as two uppercase digits; past 255 the hex has three digits
                // and only the first two are kept, so 256 adds "10".
                string hex = i.ToString("X");
                if (hex.Length < 2)
                    hex = '0' + hex;
                hv.Add(hex.Substring(0, 2));
            }
        }

        public static void populateDecArray(System.Collections.ObjectModel.ObservableCollection<string> hv, int count)
        {
            // Adds 1 through count-1, so count-1 items, and none when count is 1 or less.
            for (int i = 1; i < count; i++)
            {
                hv.Add(i.ToString());
            }
        }

        public static void populateDecArray(System.Collections.ObjectModel.ObservableCollection<string> hv, int count, string name)
        {
            for (int i = 1; i < count; i++)
            {
                // Same range with name in front of each number: name "Ch" and count 3 add "Ch1"
                // and "Ch2".
                hv.Add(name + i.ToString());
            }
        }

        public static string convTwoHexToOneAcii(string input)
        {
            // Maps an uppercase two-digit ASCII code for space, a digit or a capital letter to
            // that character; any other code, lowercase hex such as "4a", or a length other than
            // two gives "@".
            string rtn = "0";
            if (input.Length == 2)
            {
                switch (input.Substring(0, 2))
                {
                    case "20": rtn = " "; break;
                    case "30": rtn = "0"; break;
                    case "31": rtn = "1"; break;
                    case "32": rtn = "2"; break;
                    case "33": rtn = "3"; break;
                    case "34": rtn = "4"; break;
                    case "35": rtn = "5"; break;
                    case "36": rtn = "6"; break;
                    case "37": rtn = "7"; break;
                    case "38": rtn = "8"; break;
                    case "39": rtn = "9"; break;
                    case "41": rtn = "A"; break;
                    case "42": rtn = "B"; break;
                    case "43": rtn = "C"; break;
                    case "44": rtn = "D"; break;
                    case "45": rtn = "E"; break;
                    case "46": rtn = "F"; break;
                    case "47": rtn = "G"; break;
                    case "48": rtn = "H"; break;
                    case "49": rtn = "I"; break;
                    case "4A": rtn = "J"; break;
                    case "4B": rtn = "K"; break;
                    case "4C": rtn = "L"; break;
                    case "4D": rtn = "M"; break;
                    case "4E": rtn = "N"; break;
                    case "4F": rtn = "O"; break;
                    case "50": rtn = "P"; break;
                    case "51": rtn = "Q"; break;
                    case "52": rtn = "R"; break;
                    case "53": rtn = "S"; break;
                    case "54": rtn = "T"; break;
                    case "55": rtn = "U"; break;
                    case "56": rtn = "V"; break;
                    case "57": rtn = "W"; break;
                    case "58": rtn = "X"; break;
                    case "59": rtn = "Y"; break;
                    case "5A": rtn = "Z"; break;
                    default: rtn = "@"; break;
                }
            }
            else
                rtn = "@";
            return rtn;
        }

        public static string convTwoHexToOneAcii2(string input)
        {
            // Same mapping as convTwoHexToOneAcii, also accepting '-', ':' and lowercase letters;
            // anything else gives "@".
            string rtn = "0";
            if (input.Length == 2)
            {
                switch (input.Substring(0, 2))
                {
                    case "20": rtn = " "; break;
                    case "2D": rtn = "-"; break;
                    case "30": rtn = "0"; break;
                    case "31": rtn = "1"; break;
                    case "32": rtn = "2"; break;
                    case "33": rtn = "3"; break;
                    case "34": rtn = "4"; break;
                    case "35": rtn = "5"; break;
                    case "36": rtn = "6"; break;
                    case "37": rtn = "7"; break;
                    case "38": rtn = "8"; break;
                    case "39": rtn = "9"; break;
                    case "3A": rtn = ":"; break;
                    case "41": rtn = "A"; break;
                    case "42": rtn = "B"; break;
                    case "43": rtn = "C"; break;
                    case "44": rtn = "D"; break;
                    case "45": rtn = "E"; break;
                    case "46": rtn = "F"; break;
                    case "47": rtn = "G"; break;
                    case "48": rtn = "H"; break;
                    case "49": rtn = "I"; break;
                    case "4A": rtn = "J"; break;
                    case "4B": rtn = "K"; break;
                    case "4C": rtn = "L"; break;
                    case "4D": rtn = "M"; break;
                    case "4E": rtn = "N"; break;
                    case "4F": rtn = "O"; break;
                    case "50": rtn = "P"; break;
                    case "51": rtn = "Q"; break;
                    case "52": rtn = "R"; break;
                    case "53": rtn = "S"; break;
                    case "54": rtn = "T"; break;
                    case "55": rtn = "U"; break;
                    case "56": rtn = "V"; break;
                    case "57": rtn = "W"; break;
                    case "58": rtn = "X"; break;
                    case "59": rtn = "Y"; break;
                    case "5A": rtn = "Z"; break;
                    case "61": rtn = "a"; break;
                    case "62": rtn = "b"; break;
                    case "63": rtn = "c"; break;
                    case "64": rtn = "d"; break;
                    case "65": rtn = "e"; break;
                    case "66": rtn = "f"; break;
                    case "67": rtn = "g"; break;
                    case "68": rtn = "h"; break;
                    case "69": rtn = "i"; break;
                    case "6A": rtn = "j"; break;
                    case "6B": rtn = "k"; break;
                    case "6C": rtn = "l"; break;
                    case "6D": rtn = "m"; break;
                    case "6E": rtn = "n"; break;
                    case "6F": rtn = "o"; break;
                    case "70": rtn = "p"; break;
                    case "71": rtn = "q"; break;
                    case "72": rtn = "r"; break;
                    case "73": rtn = "s"; break;
                    case "74": rtn = "t"; break;
                    case "75": rtn = "u"; break;
                    case "76": rtn = "v"; break;
                    case "77": rtn = "w"; break;
                    case "78": rtn = "x"; break;
                    case "79": rtn = "y"; break;
                    case "7A": rtn = "z"; break;
                    default: rtn = "@"; break;
                }
            }
            else
                rtn = "@";
            return rtn;
        }

        private static System.Random _prng = new System.Random();

        public static double NextDouble(double min, double max)
        {
            // One shared Random, seeded once from the time, so calls in quick succession give
            // different values. The result lies in [min, max).
            return _prng.NextDouble() * (max - min) + min;
        }
    }
}
