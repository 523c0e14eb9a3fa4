/*
 * Works through the flash records flagged for upload. iniTransmit resets the indexes, sets OpMode,
 * builds TxList with one marker per flagged record across all pages, and stamps both times.
 * LoadTransmitArray then copies the cells of the record at TxListIndx into TxCells, keeps its
 * address and computes CRC over them. TxList must therefore be built first, and the caller moves
 * TxListIndx between records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNOVIA.Upload.cpuLPC17
{
    /// <summary>
    /// Locates one record by page index, record index within that page, and address.
    /// </summary>
    public class TxMarker
    {
        public int Page { get; set;}
        public int Record { get; set; }
        public int Address { get; set; }

        public TxMarker(int page, int rec, int addr)
        {
            Page = page;
            Record = rec;
            Address = addr;
        }
    }

    public class Upload
    {
        public int OpMode { get; set; }
        public bool ResponseReceived { get; set;}
        public int ResponseStatus { get; set; }
        public int Delay { get; set; }
        public string ResponseCRC { get; set; }
        public int CRC { get; set; }
        public const int START_ADDRESS = 0x0010000;
        public const int FINAL_ADDRESS = 0x007FFFF;
        public const int TRANSMIT_ARRAY_SIZE = 1024; //4 cells times 256 reords 
        public const int TRANSMIT_BYTE_COUNT = 4;
        public DateTime StartTime;
        public DateTime EndTime;

        public List<SELNOVIA.Firmware.cpuLPC17.Cell> TxCells;
        public List<TxMarker> TxList;

        public int State { get; set; }

        public SELNOVIA.Firmware.cpuLPC17.Flash myFlash { get; set; }
        public int TxListIndx { get; set; }
        public int TxIndx { get; set; }
        public int TxStartAddress { get; set; }



        public Upload(SELNOVIA.Firmware.cpuLPC17.Flash flash)
        {
            State = 0;

            myFlash = flash;

            TxCells = new List<SELNOVIA.Firmware.cpuLPC17.Cell>(TRANSMIT_ARRAY_SIZE);
            StartTime = new DateTime();
            EndTime = new DateTime();
        }

        public TimeSpan Duration
        {
            get
            {
                // Reading this sets EndTime to now, so each read returns the time since StartTime
                // and also moves EndTime.
                EndTime = DateTime.Now;
                return EndTime - StartTime;
            }
        }


        public void iniTransmit()
        {
            TxIndx = 0;
            TxListIndx = 0;
            OpMode = 0xff;

            getUploadTxList();

            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
        }

        public void getUploadTxList()
        {
     
            TxList = new List<TxMarker>();


            foreach (SELNOVIA.Firmware.cpuLPC17.Page pg in myFlash.Pages)
            {
                foreach (SELNOVIA.Firmware.cpuLPC17.Record rec in pg.Records)
                {
                    if (rec.Upload)
                        TxList.Add(new TxMarker(pg.Index, rec.Index, rec.Address));
                }
            }
        }

        public void genTxArrayCRC()
        {
            // Each cell's ram text is parsed as hex and only its low eight bits kept; TxCells
            // needs at least 1024 cells or the index throws.
            byte[] msg = new byte[TRANSMIT_ARRAY_SIZE];
            for (int i = 0; i < TRANSMIT_ARRAY_SIZE; i++)
            {
                msg[i] = (byte)Int32.Parse(TxCells[i].ram, System.Globalization.NumberStyles.HexNumber);
            }
            // CRC-16 with polynomial 0x1021 from a start value of 0xFFFF over all 1024 bytes.
            Utils.micCrc16citt crc16 = new Utils.micCrc16citt(InitialCrcValue.NonZero1);
            CRC = crc16.ComputeChecksum(msg);
        }

        public void LoadTransmitArray()
        {
            TxCells.Clear();
            TxStartAddress = TxList[TxListIndx].Address;
            foreach (SELNOVIA.Firmware.cpuLPC17.Cell cel in myFlash.Pages[TxList[TxListIndx].Page].Records[TxList[TxListIndx].Record].Cells)
            {
                TxCells.Add(cel);
            }
            genTxArrayCRC();
        }
    }
}
