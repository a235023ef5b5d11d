/*
 * Turns an Intel hex stream into the byte image that is flashed. ReadIntelHexFromFile logs the
 * application start, end and descriptor addresses taken from _m._portableFirmware and pre-fills a
 * buffer of appSize bytes with 0xFF. It feeds each line through one HexFileHelper, so type 04
 * bases carry across records. Data records from the first one at or above the application start up
 * to, but not including, the application end are copied at their address minus that first address.
 */
using System;
using System.IO;
using System.Windows;

namespace Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders
{
    public class ReadCommonHexFile
    {
        private MainWindow _m;
        public ReadCommonHexFile(MainWindow main)
        {
            _m = main;
        }
        /// <summary>
        /// Returns the filled buffer. startAddress is the first in-range record address, and
        /// hexLength is the distance from it to the end of the last copied record; e.g. 16-byte
        /// records at 0x8000 and 0x8100 give hexLength 0x110.
        /// </summary>
        public byte[] ReadIntelHexFromFile(Stream firmwareStream, int appSize, out uint startAddress, out uint hexLength)
        {
            uint byteIndex = 0;
            uint address = 0;
            byte length = 0;
            bool firstAddressFlag = false;
            bool dataEndFlag = false;
            uint endAddress = 0;
            string hexLine = string.Empty;
            byte[] appData = new byte[appSize];
            byte[] dataByte = new byte[100];
            startAddress = 0;
            hexLength = 0;
            _m._e_.exhaust_pipe(string.Format("Reading Intel Hex From File Processing {0} Bytes", firmwareStream.Length));

            _m._e_.exhaust_pipe_colored("Application Start Address : " + _m._portableFirmware.ApplicationStartAddress.ToString("X"), System.Windows.Media.Colors.RoyalBlue);
            _m._guiDelegates.updateFirmwareInfo_textbox("Start Address : " + _m._portableFirmware.ApplicationStartAddress.ToString("X") + "\r\n\r\n");
            _m._e_.exhaust_pipe_colored("Application End Address : " + _m._portableFirmware.ApplicationEndAddress.ToString("X"), System.Windows.Media.Colors.RoyalBlue);
            _m._guiDelegates.updateFirmwareInfo_textbox("End Address : " + _m._portableFirmware.ApplicationEndAddress.ToString("X") + "\r\n");

            _m._e_.exhaust_pipe_colored("Descriptor Address : " + _m._portableFirmware.DescriptorAddress.ToString("X"), System.Windows.Media.Colors.RoyalBlue);
            _m._guiDelegates.updateFirmwareInfo_textbox("Descriptor Address : " + _m._portableFirmware.DescriptorAddress.ToString("X") + "\r\n");

            StreamReader objReader = null;
            HexFileHelper helper = new HexFileHelper();
            try
            {
                objReader = new System.IO.StreamReader(firmwareStream);
                // The stream is read from its start whatever its position. Closing the reader in
                // finally also closes the caller's stream.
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
                        // Data records before the application start are skipped entirely until
                        // this fixes startAddress.
                        if ((firstAddressFlag == true) && address >= _m._portableFirmware.ApplicationStartAddress)
                        {
                            startAddress = address;
                            firstAddressFlag = false;
                        }
                        //if reached The Invalid Space, The Rest Are All RAM Data Remapped. So skip them
                        if ((firstAddressFlag == false) && (address < _m._portableFirmware.ApplicationEndAddress))
                        {
                            //Start placing the data to the Starting Base Address instead of to 0
                            byteIndex = (address - startAddress);

                            // After startAddress is fixed only the application end is checked, so
                            // the index address - startAddress assumes later records sit at or
                            // above startAddress.
                            for (uint i = 0; i < length; i++)
                            {
                                appData[(int)byteIndex++] = dataByte[i];
                            }
                            endAddress = address;
                            endAddress += length;
                        }
                    }
                } while (!dataEndFlag);
                // On an exception this is never reached and hexLength stays zero; the finally
                // block still closes the reader and logs before the exception reaches the caller.
                hexLength = endAddress;
                hexLength = hexLength - startAddress;
            }
            finally
            {
                if(objReader != null)
                    objReader.Close();

                _m._e_.exhaust_pipe("Read Complete.");
                _m._e_.exhaust_pipe("Main Application Length : " + hexLength.ToString("X") + " Bytes]");
            }
            return appData;
        }
    }
}
