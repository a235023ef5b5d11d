/*
 * Parses single Intel hex records the same way as the checksum seeder's own parser. It keeps the
 * type 04 base address in the instance, so one helper must serve a whole file in order, and each
 * file needs a new one.
 */
using System;

namespace Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders
{
    public class HexFileHelper
    {
        private uint intelHexBaseAddress;

        public HexFileHelper()
        {
            intelHexBaseAddress = 0;
        }

        /// <summary>
        /// Type 04 records set the base and return zero length. Type 00 records return the count,
        /// base plus offset, and the data in dataByte. Other types and lines too short for a record
        /// return zeros.
        /// </summary>
        public void ParseIntelHexLine(string hexLine, out byte length, out uint address, byte[] dataByte)
        {
            address = 0;
            length = 0;
            if (hexLine.Length < 9)
            {
                return;
            }
            string string_length = hexLine.Substring(1, 2);
            string string_offset = hexLine.Substring(3, 4);
            string string_type = hexLine.Substring(7, 2);

            if (string_type == "04")
            {
                string string_baseaddress = hexLine.Substring(9, 4);
                intelHexBaseAddress = Convert.ToUInt32(string_baseaddress, 16);
                intelHexBaseAddress *= 0x10000;
                length = 0;
            }
            else if (string_type == "00")
            {
                length = Convert.ToByte(string_length, 16);
                address = Convert.ToUInt32(string_offset, 16);
                address = address + intelHexBaseAddress;
                int dataPosition = 9;

                for (int i = 0; i < length; i++)
                {
                    string datapair = hexLine.Substring(dataPosition, 2);
                    dataByte[i] = Convert.ToByte(datapair, 16);
                    dataPosition += 2;
                }
            }
        }
    }
}
