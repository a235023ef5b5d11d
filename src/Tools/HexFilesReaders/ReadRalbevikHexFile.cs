/*
 * Reads an Intel hex stream like the common reader, but anchors the buffer at the first data
 * record at or above the BLE script start and copies only records inside the application range.
 * Addresses come from _m._portableFirmware, and lines go through one HexFileHelper. Besides the
 * buffer, it reports where the application begins in it and how many application bytes were
 * copied. The whisper and BLE script outputs are only ever set to zero.
 */
using System;
using System.IO;
using System.Windows;

namespace Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders
{
    public class ReadRalbevikHexFile
    {
        private MainWindow _m;
        public ReadRalbevikHexFile(MainWindow main)
        {
            _m = main;
        }
        /// <summary>
        /// E.g. take a BLE script start of 0x6000, an application range of 0x8000 to 0xF000 and a
        /// first record at 0x6000. Then startAddress is 0x6000 and the application is copied from
        /// index 0x2000. AppStartIndex becomes 0x2000 if a record begins exactly at 0x8000.
        /// </summary>
        public byte[] ReadIntelHexFromFile(Stream firmwareStream, int appSize, out uint startAddress, out uint hexLength, out uint AppStartIndex, out uint whisperScriptIndex, out uint whisperScriptLength, out uint bleScriptIndex, out uint bleScriptLength)
        {
            uint byteIndex = 0;
            uint address = 0;
            byte length = 0;
            bool firstAddressFlag = false;
            bool dataEndFlag = false;
            uint totalAppLen = 0;
            uint endAddress = 0;
            string hexLine = string.Empty;
            byte[] appData = new byte[appSize];
            byte[] dataByte = new byte[100];

            totalAppLen = 0;
            whisperScriptIndex = 0;
            whisperScriptLength = 0;
            bleScriptIndex = 0;
            bleScriptLength = 0;
            AppStartIndex = 0;
            startAddress = 0;
            hexLength = 0;
            _m._e_.exhaust_pipe(string.Format("Reading Intel Hex From File Processing {0} Bytes", firmwareStream.Length));

            _m._e_.exhaust_pipe_colored("Application Start Address : " + _m._portableFirmware.ApplicationStartAddress.ToString("X"), System.Windows.Media.Colors.Crimson);
            _m._guiDelegates.updateFirmwareInfo_textbox("Start Address : " + _m._portableFirmware.ApplicationStartAddress.ToString("X") + "\r\n");

            _m._e_.exhaust_pipe_colored("Application End Address : " + _m._portableFirmware.ApplicationEndAddress.ToString("X"), System.Windows.Media.Colors.RoyalBlue);
            _m._guiDelegates.updateFirmwareInfo_textbox("End Address : " + _m._portableFirmware.ApplicationEndAddress.ToString("X") + "\r\n");

            _m._e_.exhaust_pipe_colored("Descriptor Address : " + _m._portableFirmware.DescriptorAddress.ToString("X"), System.Windows.Media.Colors.RoyalBlue);
            _m._guiDelegates.updateFirmwareInfo_textbox("Descriptor Address : " + _m._portableFirmware.DescriptorAddress.ToString("X") + "\r\n");

            StreamReader objReader = null;
            HexFileHelper helper = new HexFileHelper();
            try
            {
                objReader = new System.IO.StreamReader(firmwareStream);
                objReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                //Clear extra bytes in the Data Array. We need to write complete bytes to flash memory
                for (byteIndex = 0; (byteIndex) < appData.Length; byteIndex++)
                    appData[byteIndex] = 0xFF;

                firstAddressFlag = true;
                dataEndFlag = false;

                do
                {
                    length = 0;
                    hexLine = objReader.ReadLine();
                    if (hexLine != null)
                    {
                        helper.ParseIntelHexLine(hexLine, out length, out address, dataByte);
                    }
                    else
                    {
                        length = 0;
                        dataEndFlag = true;
                    }

                    if (length > 0)
                    {
                        // The anchor can fall below the application start, so the buffer keeps
                        // room in front of the application for bytes that are never copied and
                        // stay 0xFF.
                        if ((firstAddressFlag == true) && address >= _m._portableFirmware.BleScriptStartAddress)
                        {
                            startAddress = address;
                            firstAddressFlag = false;
                        }
                        //if reached The Invalid Space, The Rest Are All RAM Data Remapped. So skip them
                        if ((firstAddressFlag == false) && (address >= _m._portableFirmware.ApplicationStartAddress && address < _m._portableFirmware.ApplicationEndAddress))
                        {
                            // Set only by a record starting exactly at the application start; if
                            // none does, AppStartIndex stays zero.
                            if (address == _m._portableFirmware.ApplicationStartAddress)
                            {
                                AppStartIndex = address - startAddress;
                            }
                            //Start placing the data to the Starting Base Address instead of to 0
                            byteIndex = (address - startAddress);

                            // Sums copied bytes, so gaps between records are not counted.
                            totalAppLen += length;

                            for (uint i = 0; i < length; i++)
                            {
                                appData[(int)byteIndex++] = dataByte[i];
                            }
                            endAddress = address;
                            endAddress += length;
                            // The span is tracked per record but is replaced by totalAppLen once
                            // the file ends.
                            hexLength = endAddress;
                            hexLength = hexLength - startAddress;
                        }
                    }
                } while (!dataEndFlag);
                _m._e_.exhaust_pipe_big("End address : " + endAddress.ToString("X"));
                // On a normal end hexLength is the count of application bytes copied, not a span;
                // if an exception is thrown, the finally log shows the last span instead.
                hexLength = totalAppLen;
            }
            finally
            {
                if(objReader != null)
                    objReader.Close();

                _m._e_.exhaust_pipe("Read complete.");
                // The script lengths logged here are always zero.
                _m._e_.exhaust_pipe("BLE script length : " + bleScriptLength.ToString("X") + " Bytes]");
                _m._e_.exhaust_pipe("Whisper script length : " + whisperScriptLength.ToString("X") + " Bytes]");
                _m._e_.exhaust_pipe("Main application length : " + hexLength.ToString("X") + " Bytes]");
            }
            return appData;
        }
    }
}
