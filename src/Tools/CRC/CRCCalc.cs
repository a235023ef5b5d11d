/*
 * Loads the Intel hex image named in the seeder text box into a flat buffer that spans the
 * configured application range, then stamps three two-byte values into the last six bytes of that
 * buffer and shows the checksums. CRC() drives the run: it resets hexlength2, then calls
 * ReadIntelHexFromFile, which feeds each line through ParseIntelHexLine. It then calls
 * _m._engine.getCRC three times over growing prefixes of the buffer. The reader and the parser
 * share intelHexBaseAddress, which a type 04 record sets and later data records add to their
 * offsets. Only the buffer in memory changes; the file is read and never written.
 */
using Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders;
using System;
using System.Text;

namespace Automotive_Refrigerant_Config_Pro.Tools.CRC
{
    public class CRCCalc
    {
        private MainWindow _m;
        /// <summary>
        /// Next write position in the buffer while reading; it is kept as a field so the reader's
        /// catch block can report where it stopped.
        /// </summary>
        private uint appDataIndex;
        private uint DescriptorAddress;
        private uint ApplicationStartAddress;
        private uint ApplicationEndAddress;
        private uint WhisperScriptStartAddress;
        private uint WhisperScriptEndAddress;
        private uint WhisperDescriptorAddress;
        private uint BleScriptStartAddress;
        private uint BleScriptEndAddress;
        private uint BleDescriptorAddress;        

        /// <summary>
        /// Upper address bits from the last type 04 record, already multiplied by 0x10000; it is
        /// reset to zero at the start of each read and added to every following data record's
        /// 16-bit offset.
        /// </summary>
        private uint intelHexBaseAddress;
        /// <summary>
        /// Count of data bytes actually copied into the buffer, summed over records, so gaps
        /// between records are not counted. It is reset in CRC(), not by the reader.
        /// </summary>
        public uint hexlength2;

        public CRCCalc(MainWindow MainForm)
        {
            _m = MainForm;
        }

        /// <summary>
        /// Every exception from reading, parsing or checksum work ends in the catch below, which
        /// logs it and reports the failure instead of rethrowing.
        /// </summary>
        public void CRC()
        {
            try
            {
                StringBuilder crcString1 = new StringBuilder(100);

                int appsize = 0;
                hexlength2 = 0;

                byte[] AppData = new byte[appsize];

                uint fileStartAddress = 0;
                uint fileHexLength = 0;

                string ValidCRC2 = string.Empty;
                string NullingCRC = string.Empty;
                string FinalCRC = string.Empty;


                // These fields are set only for the refrigerant instrument; for any other device
                // they keep whatever an earlier call left.
                if (_m.Selected_Device == MainWindow.DeviceType.Referigerant_Instrument)
                {
                    DescriptorAddress = _m._app_settings.Referigerant_App_Descriptor_Address;
                    ApplicationStartAddress = _m._app_settings.Referigerant_App_Start_Address;
                    ApplicationEndAddress = _m._app_settings.Referigerant_App_End_Address;
                }
               

                // An empty path turns the file label red and logs a prompt, and nothing is read.
                string FileName = _m._guiDelegates.getTexBox(_m._Edit_HexFile_CRCSeeder);
                if (FileName != string.Empty)
                {
                    _m._e_.exhaust_pipe_colored("Reading Hex File From Location : " + FileName, System.Windows.Media.Colors.RoyalBlue);
                    _m._guiDelegates.SetLabelForeColor(_m._Label_File_CRCSeeder_, System.Windows.Media.Colors.Black);

                    System.IO.File.OpenRead(FileName).Dispose();

                    // The reader takes the path from the same text box again rather than from
                    // FileName. It fills AppData, the first in-range address and the span length.
                    ReadIntelHexFromFile(out AppData, out fileStartAddress, out fileHexLength);
                    // Logs the last 23 bytes of the span, highest index first; e.g. with
                    // fileHexLength 0x100 it prints indices 255 down to 233. A span shorter than 24
                    // bytes prints nothing.
                    for (uint i = fileHexLength - 1; i < fileHexLength && i > fileHexLength - 24; i--)
                    {
                        _m._e_.exhaust_pipe_big("[" + i.ToString() + "]=" + AppData[i].ToString("X"));
                    }

                    _m._e_.exhaust_pipe("Calculating CRC...");

                    if (_m.Selected_Device == MainWindow.DeviceType.Referigerant_Instrument)
                    {
                        // For the instrument the first checksum length is hexlength2, the count of
                        // bytes read, not the span, less the six bytes written below. With gaps
                        // between records it covers the first hexlength2 - 6 buffer positions,
                        // which include 0xFF gap filler and stop short of the span's end.
                        _m._guiDelegates.updateCRCrichtext(" Hex Length : " + hexlength2.ToString() + "[" + hexlength2.ToString("X") + "]" + "\r\n");

                        crcString1.Append(_m._engine.getCRC(AppData, (int)(hexlength2 - 6), 0));
                    }
                    else
                    {
                        // For other devices the first checksum stops six bytes before the end of
                        // the span, leaving out the three two-byte values written below.
                        _m._guiDelegates.updateCRCrichtext(" Hex Length : " + (fileHexLength - 6).ToString("X") + " " + "\r\n");

                        crcString1.Append(_m._engine.getCRC(AppData, (int)(fileHexLength - 6), 0));
                    }

                    ValidCRC2 = crcString1.ToString();
                    // getCRC returns hexadecimal text; parsing it to ushort and formatting with X4
                    // pads it to four digits, e.g. "3A7" becomes "03A7".
                    ushort crc = Convert.ToUInt16(ValidCRC2, 16);
                    ValidCRC2 = crc.ToString("X4");
                    // The value is stored high byte first: the high byte at length-6 and the low
                    // byte at length-5. For example, 0x12AB puts 0x12 then 0xAB.
                    AppData[fileHexLength - 5] = (byte)((crc) & 0xFF);
                    crc >>= 8;
                    AppData[fileHexLength - 6] = (byte)((crc) & 0xFF);
                    // After the shift crc holds only the high byte, so this yields the low byte
                    // above the high byte, 0xAB12 in that example.
                    crc = (ushort)((AppData[fileHexLength - 5] << 8) | (crc));

                    _m._e_.exhaust_pipe("ValidCRC2 = " + ValidCRC2);

                    crcString1.Clear();
                    // The second checksum runs up to length-4, so it covers the first value just
                    // written. It is stored low byte first, the low byte at length-4 and the high
                    // byte at length-3, which brings the checksum up to length-2 to zero.
                    crcString1.Append(_m._engine.getCRC(AppData, (int)(fileHexLength - 4), 0));
                    NullingCRC = crcString1.ToString();
                    ushort _ncrc = Convert.ToUInt16(NullingCRC, 16);
                    NullingCRC = _ncrc.ToString("X");
                    AppData[fileHexLength - 4] = (byte)((_ncrc) & 0xFF);
                    _ncrc >>= 8;
                    AppData[fileHexLength - 3] = (byte)((_ncrc) & 0xFF);
                    _ncrc = (ushort)((AppData[fileHexLength - 4] << 8) | (AppData[fileHexLength - 3]));

                    _m._e_.exhaust_pipe("NullingCRC = " + NullingCRC);

                    // A fixed value written high byte first into the last two bytes: 0xCF at
                    // length-1 minus one, that is length-2, and 0xD8 at length-1.
                    var CalcCRC = 0xCFD8;
                    AppData[fileHexLength - 1] = (byte)((CalcCRC) & 0xFF);
                    CalcCRC >>= 8;
                    AppData[fileHexLength - 2] = (byte)((CalcCRC) & 0xFF);

                    crcString1.Clear();
                    // The final checksum covers the whole span, including all three stored values,
                    // and is shown exactly as getCRC returned it.
                    crcString1.Append(_m._engine.getCRC(AppData, (int)(fileHexLength), 0));
                    FinalCRC = crcString1.ToString();
                    _m._e_.exhaust_pipe("Final CRC = " + FinalCRC);

                    _m._guiDelegates.SetTextBox(_m._Edit_validCRC2_CRCSeeder, ValidCRC2);
                    _m._guiDelegates.updateCRCrichtext(" CRC : " + ValidCRC2 + " " + "\r\n");

                    _m._guiDelegates.SetTextBox(_m._Edit_nullingCRC_CRCSeeder, _ncrc.ToString("X4"));
                    _m._guiDelegates.SetTextBox(_m._Edit_finalCRC_CRCSeeder, FinalCRC);
                    _m._e_.exhaust_pipe("Done.");
                }
                else
                {
                    _m._guiDelegates.SetLabelForeColor(_m._Label_File_CRCSeeder_, System.Windows.Media.Colors.Red);
                    _m._e_.exhaust_pipe("Please Specify Hex File.");
                }
            }
            catch (Exception x) { _m._e_.exhaust_pipe_big(ENG_US_Strings.EXCEPTION_OCCURRED, x); _m._e_.exhaust_pipe("CRC Calculation Failed"); }
        }

        /// <summary>
        /// Copies every data record whose address lies in [application start, application end) into
        /// a buffer of Referigerant_App_Size bytes pre-filled with 0xFF, at index address minus
        /// startAddress. startAddress is the first data record at or above the start, and hexLength
        /// is the end of the last copied record minus startAddress. E.g. with start 0x8000, a
        /// 16-byte record at 0x8010 fills indices 0x10 to 0x1F and gives endAddress 0x8020.
        /// </summary>
        private void ReadIntelHexFromFile(out byte[] appData, out uint startAddress, out uint hexLength)
        {
            uint byteIndex = 0;
            uint address = 0;
            byte length = 0;
            int appdatalen = 0;
            bool firstAddressFlag = true;
            bool dataEndFlag = false;
            uint endAddress = 0;
            string hexLine = string.Empty;

            intelHexBaseAddress = 0;
            uint appstartaddress = 0;
            uint invalidspace = 0;
            // For any other device the start, end and size all stay zero, so no record passes the
            // range test and both startAddress and hexLength come back as zero.
            if (_m.Selected_Device == MainWindow.DeviceType.Referigerant_Instrument)
            {                
                appstartaddress = _m._app_settings.Referigerant_App_Start_Address;
                _m._guiDelegates.updateCRCrichtext(" Start Address : " + appstartaddress.ToString("X") + " " + "\r\n\r\n");
                invalidspace = _m._app_settings.Referigerant_App_End_Address;
                _m._guiDelegates.updateCRCrichtext(" End Address : " + invalidspace.ToString("X") + " " + "\r\n");
                appdatalen = _m._app_settings.Referigerant_App_Size;
            }
            _m._e_.exhaust_pipe("ReadIntelHexFromFile Start Address = " + appstartaddress.ToString("X") + ", Invalid Space = " + invalidspace.ToString("X"));

            byte[] hexData = new byte[appdatalen];
            byte[] dataByte = new byte[100];
            startAddress = 0;
            hexLength = 0;

            System.IO.StreamReader objReader = null;
            string filePath = _m._guiDelegates.getTexBox(_m._Edit_HexFile_CRCSeeder);
            try
            {
                objReader = new System.IO.StreamReader(filePath, Encoding.ASCII);
                objReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                //Clear extra bytes in the Data Array. We need to write complete bytes to flash memory
                appDataIndex = 0;
                while ((appDataIndex) < appdatalen)
                    hexData[appDataIndex++] = 0xFF;

                firstAddressFlag = true;
                dataEndFlag = false;

                // Runs until ReadLine returns null. Records other than type 00, including the
                // end-of-file record, come back with length zero and are skipped.
                do
                {
                    length = 0;
                    hexLine = objReader.ReadLine();
                    if (hexLine != null)
                    {
                        ParseIntelHexLine(hexLine, out length, out address, dataByte);
                    }
                    else
                    {
                        length = 0;
                        dataEndFlag = true;
                    }

                    if (length > 0)
                    {
                        // Records below the application start are ignored until the first one at
                        // or above it fixes startAddress, the base that every later index is
                        // measured from.
                        if ((firstAddressFlag == true) && address >= appstartaddress)
                        {
                            startAddress = address;
                            firstAddressFlag = false;
                        }
                        if(firstAddressFlag == false && address >= appstartaddress && address < invalidspace)
                        {
                            //for calculating CRC
                            if (hexLine.Contains("72004000907440222046F"))
                            {
                                appDataIndex = address - startAddress;
                            }
                            appDataIndex = address - startAddress;

                            hexlength2 += length;

                            for (byteIndex = 0; byteIndex < length; byteIndex++ )
                            {
                                // A record that lands past the buffer's end throws here; the catch
                                // logs the state and rethrows, so the run fails.
                                hexData[(int)appDataIndex++] = dataByte[(int)byteIndex];
                            }

                            endAddress = address;
                            endAddress += length;                            
                        }
                    }
                } while (!dataEndFlag);
                // endAddress comes from the last copied record in file order, so hexLength is the
                // span to that record's end even if an earlier record reached higher.
                hexLength = endAddress;
                hexLength = hexLength - startAddress;
            }
            catch (Exception e)
            {
                _m._e_.exhaust_pipe("Error Occurred While Reading the Hex File!");
                _m._e_.exhaust_pipe_big(" Exception \n byteIndex = " + byteIndex.ToString() +
                                    "\n address = " + address.ToString("X") +
                                    "\n start address = " + startAddress.ToString("X") +
                                    "\n length = " + length.ToString() +
                                    "\n hexlength2 = " + hexlength2.ToString() +
                                    "\n hexdatalen = " + appdatalen.ToString() +
                                    "\n firstAddressFlag = " + firstAddressFlag.ToString() +
                                    "\n dataEndFlag = " + dataEndFlag.ToString() +
                                    "\n endAddress = " + endAddress.ToString("X") +
                                    "\n hexLine = " + hexLine +
                                    "\n appdataindex = " + appDataIndex.ToString() +
                                    "\n appStartAddress = " + appstartaddress.ToString("X") +
                                    "\n invalidSpace = " + invalidspace.ToString("X") +
                                    "\n intelHexBaseAddress = " + intelHexBaseAddress.ToString("X") +"\n",
                                    e);
                throw;
            }
            finally
            {
                objReader?.Close();
            }

            appData = hexData;
        }

        /// <summary>
        /// Splits one record. After the leading character come two hex digits of byte count, four
        /// of address offset and two of type, then the data from character 9. Type 04 sets the base
        /// from the next four digits times 0x10000, e.g. "0001" gives 0x10000. Type 00 returns the
        /// count, the offset plus the base, and the decoded bytes in dataByte, which must hold at
        /// least count bytes. Other types and lines too short for a record return zero length and
        /// address, and the trailing checksum digits are never read.
        /// </summary>
        protected void ParseIntelHexLine(string hexLine, out byte length, out uint address, byte[] dataByte)
        {
            string string_length, string_offset, string_type, string_baseaddress;            
            int i = 0;
            int dataPosition = 0;
            string datapair;

            address = 0;
            length = 0;
            if (hexLine.Length < 9)
            {
                return;
            }
            string_length = hexLine.Substring(1, 2);
            string_offset = hexLine.Substring(3, 4);
            string_type = hexLine.Substring(7, 2);

            if (string_type == "04")
            {
                string_baseaddress = hexLine.Substring(9, 4);
                intelHexBaseAddress = Convert.ToUInt32(string_baseaddress, 16);
                intelHexBaseAddress *= 0x10000;
                length = 0;
                return;
            }
            else if (string_type == "00")
            {
                length = Convert.ToByte(string_length, 16);
                address = Convert.ToUInt32(string_offset, 16);
                address = address + intelHexBaseAddress;
                dataPosition = 9;

                for (i = 0; i < length; i++)
                {
                    datapair = hexLine.Substring(dataPosition, 2);
                    dataByte[i] = Convert.ToByte(datapair, 16);
                    dataPosition += 2;
                }
                return;
            }
        }
    }
}
