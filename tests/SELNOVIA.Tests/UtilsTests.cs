/*
 * Unit tests that pin the exact outputs of the CRC and string helpers, so any change to their
 * padding, byte order or character mapping fails here.
 */
using System.Collections.ObjectModel;
using SELNOVIA.Utils;
using Xunit;

namespace SELNOVIA.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Crc16CcittGivesTheStandardCheckValue()
        {
            var crc = new micCrc16citt(InitialCrcValue.NonZero1);
            byte[] data = micUtils.StrToByteArray("123456789");
            // The expected values are the standard check for the nine ASCII digits; the byte form
            // puts the low byte first.
            Assert.Equal(0x29B1, crc.ComputeChecksum(data));
            Assert.Equal(new byte[] { 0xB1, 0x29 }, crc.ComputeChecksumBytes(data));
        }

        [Fact]
        public void HexHelpersConvertAndChecksum()
        {
            // The expected value is the Intel HEX record checksum: bytes 02+00+00+04+00+01 sum to
            // 0x07, and its two's complement is 0xF9, in lowercase.
            Assert.Equal("f9", micUtils.HexFileCRC("020000040001"));
            Assert.Equal(0x1F, micUtils.HexToInt("1f"));
            // "FFFF" is read as a signed 16-bit value, so it gives -1.
            Assert.Equal(-1, micUtils.HexToInt16("FFFF"));
            Assert.Equal("00FF", micUtils.IntToHex(255, 4));
            // Only the low 16 bits survive, so 0x12345 becomes "2345", while the 24-bit form pads
            // to six digits.
            Assert.Equal("2345", micUtils.IntToHex16(0x12345));
            Assert.Equal("012345", micUtils.IntToHex24(0x12345));
            // Every byte is followed by a space, including the last one.
            Assert.Equal("0A FF ", micUtils.ByteToHex(micUtils.HexToByte("0A FF")));
        }

        [Fact]
        public void AsciiAndListHelpers()
        {
            // The command is expected to be prefixed with 'g' and terminated with a carriage
            // return.
            Assert.Equal(new byte[] { (byte)'g', (byte)'1', (byte)'V', (byte)'E', (byte)'R', (byte)'?', (byte)'\r' }, micUtils.FormattedByteArray("1VER?"));
            Assert.Equal("VER", micUtils.ByteArrayToString(micUtils.StrToByteArray("VER")));
            // The two converters are expected to map "61" differently: "@" from the first and "a"
            // from the second.
            Assert.Equal(new[] { "A", "@", "a" }, new[] { micUtils.convTwoHexToOneAcii("41"), micUtils.convTwoHexToOneAcii("61"), micUtils.convTwoHexToOneAcii2("61") });

            var axes = new ObservableCollection<string>();
            micUtils.populateDecArray(axes, 4);
            // A count of 4 is expected to yield three entries, starting at "1".
            Assert.Equal(new[] { "1", "2", "3" }, axes);
        }
    }
}
