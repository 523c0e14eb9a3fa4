/*
 * Checks firmware file handling on files written to a fresh temporary folder. It covers loading,
 * normalizing, sending and comparing 24-bit Intel HEX images with ucsHexFolder and ucsHexFile. It
 * also covers the record checks and upload list of the LPC17 path, and the upload history file.
 * Each test writes its input with Write, and Dispose removes it together with the whole folder.
 * Expected hex text, counts and CRC values are fixed results that the code under test must
 * reproduce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELNOVIA.Firmware;
using SELNOVIA.Upload;
using Xunit;

namespace SELNOVIA.Tests
{
    public class FirmwareTests : IDisposable
    {
        // Byte address 0x10 = word address 8 (row 1): words 123456, ABCDEF, 000001, 000000.
        private const string DATA_ROW = ":1000100056341200EFCDAB000100000000000000DC";

        /// <summary>
        /// Each test instance gets its own random folder, so tests never share files.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            // A file still open would stop the delete on Windows.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// params lets a test pass each hex record as its own line.
        /// </summary>
        private string Write(string name, params string[] lines)
        {
            string file = Path.Combine(_dir, name);
            File.WriteAllLines(file, lines);
            return file;
        }

        #region 24-bit Intel-HEX image
        [Fact]
        public void DiskFileIsNormalizedTransmittedAndComparedToTheChip()
        {
            // ":0200000401F0.." moves the next row to config word address 0xF80000.
            var folder = new ucsHexFolder();
            folder.LoadNormalizedDiskFile(Write("fw.hex", DATA_ROW, ":0200000401F009", ":040000007F8E0000EF", ":00000001FF"));
            ucsHexFile disk = folder.DiskFile;
            // Normalizing fills in rows the file never listed, so the count is far above the rows
            // given.
            Assert.Equal(11008, disk.Record.Count);
            Assert.Equal("123456 ABCDEF 000001 000000", disk.Record[1].DispData);

            // TransmitData reads the word at CurrentAddress, so the address is set before each
            // call.
            disk.CurrentAddress = 0x0A;
            Assert.Equal("EFCDAB", disk.TransmitData());
            disk.CurrentAddress = 0;
            // Address 0 was never written and reads as erased flash.
            Assert.Equal("FFFFFF", disk.TransmitData());
            // pageBlank looks at the page holding CurrentAddress: the first page holds the data
            // row, the later one holds none.
            Assert.False(disk.pageBlank());
            disk.CurrentAddress = 0x400;
            Assert.True(disk.pageBlank());
            disk.CurrentAddress = 0xF80000;
            // Config words are read with TransmitConfigData at the address the extended address
            // line moved the row to.
            Assert.Equal("7F8E00", disk.TransmitConfigData());

            // The chip image starts blank and takes the words read back from a device, given as
            // ucsHexField rows keyed by word address.
            folder.ChipFile.generateBlankFile();
            folder.ChipFile.MergeProgramMemory(new ucsHexField("000000") { Data = { "FFFFFF" } });
            // Lower-case abcdef must still match ABCDEF, while 000002 differs from the file's
            // 000001.
            folder.ChipFile.MergeProgramMemory(new ucsHexField("000008") { Data = { "123456", "abcdef", "000002", "000000" } });
            folder.CompareChipToFile();
            Assert.Equal("zzzzzz xxxxxx xxxxxx xxxxxx", folder.CompareFile.Record[0].DispData);
            // Matching words show their value in upper case, and the differing third word shows as
            // dashes.
            Assert.Equal("123456 ABCDEF ------ 000000", folder.CompareFile.Record[1].DispData);
        }

        [Fact]
        public void StoredImageHasAnAddressLineTheRowsAndAnEndLine()
        {
            var hex = new ucsHexFile();
            hex.loadFromFile(Write("in.hex", DATA_ROW, ":00000001FF"));
            string stored = Path.Combine(_dir, "out.hex");
            hex.storeToFile(stored);
            // The stored file begins with an address line and ends with the end-of-file record;
            // hex digits are compared without regard to case.
            Assert.Equal(new[] { ":020000040000FA", DATA_ROW, ":00000001FF" }, File.ReadAllLines(stored), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void UnwrittenEntriesAreStoredAsErasedFlash()
        {
            var hex = new ucsHexFile();
            hex.generateBlankFile();
            // Only two words of row 1 get data, so the rest keep the value generateBlankFile gave
            // them.
            hex.MergeProgramMemory(new ucsHexField("000008") { Data = { "123456", "ABCDEF" } });
            string stored = Path.Combine(_dir, "blank.hex");
            hex.storeToFile(stored);
            string[] lines = File.ReadAllLines(stored);
            // lines[0] is the address line, so lines[1] is row 0, which was never merged and holds
            // only erased words.
            Assert.Equal(":10000000FFFFFF00FFFFFF00FFFFFF00FFFFFF00FC", lines[1], StringComparer.OrdinalIgnoreCase);
            // The two merged words are followed by erased words in the same row.
            Assert.Equal(":1000100056341200EFCDAB00FFFFFF00FFFFFF00E3", lines[2], StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void MalformedHexLinesAreCountedAndSkipped()
        {
            var hex = new ucsHexFile();
            // Each bad line fails a different check, and the valid DATA_ROW after them must still
            // load.
            hex.loadFromFile(Write("bad.hex", "no colon here", ":0000", ":0300000011223397", ":00000005FB", ":0400000400000000F8", DATA_ROW));
            // Every counter is expected to be 1, so each bad line is counted by exactly one check.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { hex.ErrorArrayFormat, hex.ErrorArrayLength, hex.ErrorDataLenght, hex.ErrorRecordType, hex.ErrorUpperMem });
            // Only DATA_ROW survives, stored at its word address.
            Assert.Equal("000008", Assert.Single(hex.Record).Address);
        }
        #endregion

        #region LPC17 upload
        [Fact]
        public void IntelHexRecordChecksItsLengthAndChecksum()
        {
            var rec = new Firmware.Folder.Record(":020000021000EC");
            Assert.True(rec.Valid);
            Assert.Equal(new[] { 2, 0, 2 }, new[] { rec.Length, rec.Address, rec.Type });
            Assert.Equal(":020000021000EC", rec.GenerateLine());

            // Changing only the checksum digits makes the record invalid.
            Assert.False(new Firmware.Folder.Record(":020000021000ED").Valid);   // bad checksum
            Assert.False(new Firmware.Folder.Record(":0200000210EC").Valid);     // data shorter than its count
            // A line without the leading colon gives back no text.
            Assert.Equal("", new Firmware.Folder.Record("020000021000EC").GenerateLine());
        }

        [Fact]
        public void FlashImageGivesTheRecordsToUploadWithTheirCrc()
        {
            // One record in the boot region, then segment 0x1000 (address 0x10000) with 16 bytes.
            string file = Write("lpc.hex", ":04000000DEADBEEFC4", ":020000021000EC", ":10000000000102030405060708090A0B0C0D0E0F78", ":00000001FF");

            var flash = new Firmware.cpuLPC17.Flash(file);
            var upload = new Upload.cpuLPC17.Upload(flash);
            // iniTransmit builds TxList before the loop walks it.
            upload.iniTransmit();
            var sent = new List<string>();
            // TxListIndx selects the record that LoadTransmitArray fills, so the loop drives it
            // directly instead of a local index.
            for (upload.TxListIndx = 0; upload.TxListIndx < upload.TxList.Count; upload.TxListIndx++)
            {
                upload.LoadTransmitArray();     // 1024 cells of one record and their CRC
                sent.Add(upload.TxStartAddress.ToString("X6") + " " + upload.CRC.ToString("X4"));
            }

            // A single entry means only the record in segment 0x1000 is queued for sending.
            Assert.Equal(new[] { "010000 C9E1" }, sent);
            Assert.Equal(1, flash.RecordCount);
            Assert.Equal("DE", flash.Pages[0].getMemory(0));   // loaded, but the boot region is not uploaded
            // The 16 data bytes fill the first cells, and cell 16, just past the data, holds FF.
            Assert.Equal(new[] { "0F", "FF" }, new[] { upload.TxCells[15].ram, upload.TxCells[16].ram });
        }
        #endregion

        #region Upload history
        [Fact]
        public void UploadHistoryIsWrittenAndReadBack()
        {
            string file = Path.Combine(_dir, "history.xml");
            var log = new ucUploadLog();
            // Each field gets a distinct value, so a swapped or dropped field shows up when the
            // file is read back.
            log.myHistory.Uploads.Add(new ucUpload { CurrentVersion = "1.0", UpdatedVersion = "1.1", Date = "2024-01-02", Time = "10:00", User = "tester", Mode = "Serial" });
            log.SerializeActiveStageToFile(file);

            var read = new ucUploadLog();
            read.DeserializeFileToActiveStage(file);
            // Assert.Single also checks that reading neither duplicated nor dropped the entry.
            ucUpload entry = Assert.Single(read.myHistory.Uploads);
            Assert.Equal(new[] { "1.0", "1.1", "2024-01-02", "10:00", "tester", "Serial" },
                new[] { entry.CurrentVersion, entry.UpdatedVersion, entry.Date, entry.Time, entry.User, entry.Mode });
        }
        #endregion
    }
}
