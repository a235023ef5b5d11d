/*
 * Writes an image to the instrument through the engine and finishes it with a descriptor and a
 * completion command. Program_Application walks the buffer from appDataIndex for hexLength bytes
 * in chunks of at most PayLoad_Size, sending each chunk to startAddress plus its index. It then
 * sends the descriptor, built from _m._portableFirmware's checksum string and descriptor address
 * plus the first flash address and length, followed by the completion command. Progress and
 * iteration counts live in the shared ToolsHelpers, whose maxSteps the caller must set nonzero
 * first. Any step that exhausts its retries returns false at once, so later steps are skipped.
 */
using Automotive_Refrigerant_Config_Pro.Enums;
using Automotive_Refrigerant_Config_Pro.UI;
using System;
using System.Windows.Media;

namespace Automotive_Refrigerant_Config_Pro.Tools.Firmware
{
    public class Main_Program
    {
        private MainWindow _m;
        private ToolsHelpers _toolsHelpers;

        public Main_Program(MainWindow main, ToolsHelpers _helper)
        {
            _m = main;
            _toolsHelpers = _helper;
        }

        /// <summary>
        /// Engine calls count as success only when they return zero. payloadData must hold
        /// PayLoad_Size bytes. With hexLength zero nothing is sent and the method returns true.
        /// </summary>
        public bool Program_Application(uint hexLength, uint appDataIndex, uint startAddress, int PayLoad_Size, byte[] payloadData, byte[] appData)
        {            
            _toolsHelpers.UpdateProgress(MessageEnums.WritingFirmware);
            _m._e_.exhaust_pipe_colored("Writing firmware...", System.Windows.Media.Colors.Orange);

            uint payloadByte = 0;
            uint address = 0;
            uint total_writen_byte_count = 0;
            uint appStartIndex = appDataIndex;
            uint programAddress = startAddress +  appDataIndex;
            DateTime firmwarestarttime = DateTime.Now;
            
            _m._e_.exhaust_pipe_big("Flash address : " + (startAddress + appDataIndex).ToString("X"));
            uint appEndIndex = hexLength + appStartIndex;
            // E.g. hexLength 0x250 and PayLoad_Size 0x100 give chunks of 0x100, 0x100 and 0x50
            // bytes at offsets 0, 0x100 and 0x200 past the first flash address.
            while (appDataIndex < appEndIndex)
            {
                _toolsHelpers.iterations++;
                if ((appEndIndex - appDataIndex) > PayLoad_Size)
                {
                    payloadByte = (uint)PayLoad_Size;
                }
                else
                {
                    payloadByte = (appEndIndex - appDataIndex);
                }

                address = startAddress;
                address += appDataIndex;

                // The chunk is copied once before the retry loop, so every attempt resends the
                // same bytes, and appDataIndex is already past the chunk when progress is shown.
                for (total_writen_byte_count = 0; total_writen_byte_count < payloadByte; total_writen_byte_count++)
                {
                    //Prepare chunk of the payload data to be sent to the device
                    payloadData[total_writen_byte_count] = appData[appDataIndex++];
                }
                //payload data is ready to give to the instrument. now send

                for (int iCount = 1; iCount <= 5; iCount++)
                {
                    // Progress is curStep plus the bytes copied so far, including this chunk, over
                    // maxSteps; e.g. 0x100 bytes with curStep 0 and maxSteps 597 shows 42.
                    _toolsHelpers.updateFirmwareTime(firmwarestarttime, appDataIndex - appStartIndex, hexLength);
                    //////update  progressbar
                    _m._guiDelegates.FirmwareProgress((int)(((_toolsHelpers.curStep + appDataIndex - appStartIndex) * 100) / _toolsHelpers.maxSteps));
                    //////** Send Firmware Packet

                    byte[] dataArray = new byte[7];

                    if (_m._engine.SendFirmware_Data(address, payloadByte, payloadData, ref dataArray) == 0)
                    {
                        break;
                    }
                    // Five failed sends of one chunk end the whole run with false.
                    _m._e_.exhaust_pipe_colored("Exception at address " + address.ToString("X") + " Write attempt [" + iCount.ToString() + "/" + 5.ToString() + "]", System.Windows.Media.Colors.RoyalBlue);
                    if (iCount == 5)
                    {
                        _m._e_.exhaust_pipe_colored("Failed to program instrument.", System.Windows.Media.Colors.Red);
                        return false;
                    }
                }
            }

            _m._e_.exhaust_pipe("Total iterations : " + _toolsHelpers.iterations.ToString());
            // curStep grows by the bytes written, hexLength.
            _toolsHelpers.curStep += appDataIndex - appStartIndex;

            //Write Descriptor Command
            _toolsHelpers.UpdateProgress(MessageEnums.WritingApplicationDescriptor);

            _m._guiDelegates.updateFirmwareInfo_textbox("CRC : " + _m._portableFirmware.crcString?.ToString() + "\r\n");
            _m._e_.exhaust_pipe_colored("CRC : " + _m._portableFirmware.crcString.ToString() + ", Start Address = " + startAddress.ToString("X") + ", Hex Length = " + hexLength.ToString("X"), System.Windows.Media.Colors.RoyalBlue);


            int CRCRetries = 5;
            // For Main Application
            if (hexLength != 0)
            {
                for (int i = 1; i <= CRCRetries; i++)
                {
                    // Up to five descriptor attempts are made, 100 ms apart; programAddress is the
                    // flash address of the first byte written.
                    if (_m._engine.Send_Descriptor_Command(_m._portableFirmware.crcString.ToString(), _m._portableFirmware.DescriptorAddress, programAddress, hexLength) == 0)
                    {
                        _m._e_.exhaust_pipe_colored("Descriptor Written", Colors.Green);
                        break;
                    }
                    if (i == CRCRetries)
                    {
                        _m._e_.exhaust_pipe_colored("Failed to write descriptor.", Colors.Red);
                        return false;
                    }

                    _m._e_.exhaust_pipe_colored("Descriptor Failed [" + i.ToString() + "/" + CRCRetries.ToString() + "]", System.Windows.Media.Colors.RoyalBlue);
                    System.Threading.Thread.Sleep(100);
                }
            }


            // For Program Completion...
            CRCRetries = 2;
            if (hexLength != 0)
            {
                for (int i = 1; i <= CRCRetries; i++)
                {
                    // The completion command gets two attempts.
                    if (_m._engine.Send_Program_Complete_Command() == 0)
                    {
                        _m._e_.exhaust_pipe_colored("Program completed!", Colors.Green);
                        break;
                    }
                    if (i == CRCRetries)
                    {
                        _m._e_.exhaust_pipe_colored("Program Completion Fails.", Colors.Red);
                        return false;
                    }

                    _m._e_.exhaust_pipe_colored("Failed to complete program [" + i.ToString() + "/" + CRCRetries.ToString() + "]", System.Windows.Media.Colors.RoyalBlue);
                    System.Threading.Thread.Sleep(100);
                }
            }

            return true;            
        }
    }
}
