/*
 * Runs a firmware update for the refrigerant instrument. FirmwareDownload opens the file named in
 * the firmware text box, passes the stream to UpdateFirmware and then resets the progress display;
 * its finally always calls StopAllThreads. UpdateFirmware loads addresses and sizes from settings,
 * reads the image, computes its checksum into crcString and asks the instrument into its
 * bootloader. It then waits, hands the buffer to Main_Program, and finally sends reboot and asks
 * for a cable replug. The reader and Main_Program take addresses and the checksum from
 * _m._portableFirmware, so values set here reach them only when this object is that instance.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Automotive_Refrigerant_Config_Pro;
using Automotive_Refrigerant_Config_Pro.Enums;
using Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders;
using Automotive_Refrigerant_Config_Pro.UI;

namespace Automotive_Refrigerant_Config_Pro.Tools.Firmware
{
    public class Firmware
    {
        private MainWindow _m;
        /// <summary>
        /// Opened in FirmwareDownload; the common reader closes it when it closes its StreamReader.
        /// </summary>
        private FileStream fStream;

        public int RUN_BOOT_LOAD_MAGIC_NUMBER;
        public ushort ApplicationDeviceAddress;
        public ushort BootloaderDeviceAddress;

        public uint DescriptorAddress;
        public uint ApplicationStartAddress;
        public uint ApplicationEndAddress;

        public uint BleScriptStartAddress;
        public uint BleScriptEndAddress;
        public uint BleDescriptorAddress;

        /// <summary>
        /// Cleared at the start of each update and filled with the image checksum;
        /// Program_Application sends it in the descriptor.
        /// </summary>
        public StringBuilder crcString = new StringBuilder(100);

        /// <summary>
        /// Shared with Main_Program so both update the same progress counters.
        /// </summary>
        public ToolsHelpers _toolsHelpers;
        private Main_Program _mainProgram;
        

        private ReadCommonHexFile _commonHexReader;
        private ReadRalbevikHexFile _ralbevikHexReader;
             
        public Firmware(MainWindow MainForm)
        {
            _m = MainForm;
            _toolsHelpers = new ToolsHelpers(_m);
            _mainProgram = new Main_Program(_m, _toolsHelpers);

            _commonHexReader = new ReadCommonHexFile(_m);
            _ralbevikHexReader = new ReadRalbevikHexFile(_m);
        }

        /// <summary>
        /// Shaped as an event handler. It puts the UI into the failed state, hides the progress bar
        /// and the timer, and logs rather than throws if any of that fails.
        /// </summary>
        void UpdateFailed(object sender, EventArgs e)
        {
            try
            {
                _m._e_.exhaust_icon(false, "Instrument Programing Failed!");
                _m._guiDelegates.FirmwareProgress(0);
                _m._guiDelegates.ShowProgressbarAtwill(false);
                _m._e_.exhaust_status_pipe("PROGRAMMING FAILED!");
                _m._e_.exhaust_pipe("Programming Failed.");
                _m._guiDelegates.ShowLabel(_m.label_firmware_time, false);
                _m._guiDelegates.SetLabelText(_m.label_firmware_time, "00:00:00");
            }
            catch (Exception x)
            {
                _m._e_.exhaust_pipe_big("MT Exception : ", x);
            }
        }

        public void FirmwareDownload()
        {
            try
            {
                _m._e_.exhaust_pipe("Programming Initiated...");

                // Cleared so a run for another device cannot reuse earlier addresses.
                DescriptorAddress = 0;
                ApplicationStartAddress = 0;
                ApplicationEndAddress = 0;

                _m._guiDelegates.FirmwareProgress(0);
                _m._guiDelegates.ShowProgressbarAtwill(true);

                _m._guiDelegates.SetLabelText(_m.label_firmware_time, "00:00:00");
                _m._guiDelegates.ShowLabel(_m.label_firmware_time, true);

                string hexFile;
                hexFile = _m._guiDelegates.getTexBox(_m._Edit_Firmware_File);                

                // Throws if the path is empty or missing; the catch below then logs and resets the
                // UI.
                fStream = System.IO.File.OpenRead(hexFile);
                _m._e_.exhaust_pipe_colored("Firmware File : " + hexFile, System.Windows.Media.Colors.RoyalBlue);

                string _Device = "";

                if (_m.Selected_Device == MainWindow.DeviceType.Referigerant_Instrument)
                {
                    _Device = _m.Selected_Device.ToString();
                    UpdateFirmware(fStream, _Device, _m._app_settings.Intrument_Com_Port, hexFile);
                }                
                else 
                {
                    // Other devices have no update: the file is closed and the UI reset below runs.
                    fStream.Close();
                }

               _m._guiDelegates.FirmwareProgress(0);

                _m._guiDelegates.ShowLabel(_m.label_firmware_time, false);
                _m._guiDelegates.ShowProgressbarAtwill(false);
                _m._guiDelegates.bringToCaret();

                return;
            }
            catch (Exception x)
            {
                _m._e_.exhaust_status_pipe("Programming Failed.!");
                _m._e_.exhaust_pipe("Programming Failed.");
                _m._e_.exhaust_pipe_big("FirmwareDownload : ", x);

                _m._guiDelegates.FirmwareProgress(0);
                _m._guiDelegates.ShowLabel(_m.label_firmware_time, false);
                _m._guiDelegates.ShowProgressbarAtwill(false);
                _m._guiDelegates.bringToCaret();

                return;
            }
            finally
            {
                // Runs after every path, including the early return and the catch.
                _m.StopAllThreads();
            }
        }

        /// <summary>
        /// Exceptions are caught, logged with the run's state and not rethrown; they and the early
        /// failures show the failed state through UpdateFailed, and the caller's cleanup runs in
        /// every case.
        /// </summary>
        public void UpdateFirmware(Stream firmwareStream, string _Device, string COM, string filename)
        {
            uint appDataIndex = 0;
            short modbusError = 0;
            int PayLoad_Size = 0;
            bool flag = false;

            byte[] payloadData = null;

            uint startAddress = 0;
            uint hexLength = 0;
            // appStartIndex stays zero here, so the checksum and the write both start at buffer
            // index zero.
            uint appStartIndex = 0;
            int appsize = 0;

            // Counters are reset so progress from an earlier run does not carry over.
            _toolsHelpers.iterations = 0;
            _toolsHelpers.curStep = 0;
            _toolsHelpers.maxSteps = 0;
            this.crcString.Clear();
            try
            {
                if (_m.Selected_Device == MainWindow.DeviceType.Referigerant_Instrument)
                {
                    DescriptorAddress = _m._app_settings.Referigerant_App_Descriptor_Address;
                    ApplicationStartAddress = _m._app_settings.Referigerant_App_Start_Address;
                    ApplicationEndAddress = _m._app_settings.Referigerant_App_End_Address;
                    appsize = _m._app_settings.Referigerant_App_Size;
                    PayLoad_Size = _m._app_settings.Referigerant_Payload_Size;
                    payloadData = new byte[PayLoad_Size];
                }
                                

                /* Process Hex File and Validate Doc */
                _m._e_.exhaust_pipe_big("Processing Hex File");
                _toolsHelpers.UpdateProgress(MessageEnums.ProcessingHexFile);


                byte[] appData;
                //process hex file of each device seperately
                {
                    // Returns the buffer, the first in-range address and the span; the reader
                    // closes firmwareStream.
                    appData = _commonHexReader.ReadIntelHexFromFile(firmwareStream, appsize, out startAddress, out hexLength);
                }

                //** Make the Max Steps Take into Account Firmware Packets + 4 Descriptor Attempts + Packet CRC Calculation Progress
                _toolsHelpers.maxSteps = hexLength + 5;

                _m._guiDelegates.updateFirmwareInfo_textbox("Hex Length : " + hexLength.ToString("X") + " Bytes\r\n");


                //CRC Calculation
                _toolsHelpers.UpdateProgress(MessageEnums.CalculatingCrc);
                // getCRC gets the end index hexLength + appStartIndex and the start index
                // appStartIndex, which here means hexLength bytes from index zero.
                this.crcString.Append(_m._engine.getCRC(appData, (int)(hexLength + appStartIndex), (int)appStartIndex));                
                _m._e_.exhaust_pipe("Cumulative Modbus CRC For Main Application Calculated. CRC = " + this.crcString?.ToString());

                _m._e_.exhaust_pipe_big("Connecting to Boot loader");
                _toolsHelpers.UpdateProgress(MessageEnums.ConnectingToInstrument);

                // A result of -1 ends the update in the failed state. On 0 the link is
                // dropped, the user replugs the cable and the link is reopened. Any other value
                // goes straight to the wait.
                modbusError = _m._engine.Send_BootLoader_Command();
                if (modbusError == -1)
                {
                    UpdateFailed(this, EventArgs.Empty);
                    return;
                }
                else if (modbusError == 0)
                {
                    // Disconnect and Connect are each tried once more when the first call returns
                    // false.
                    if (!_m.Disconnect(true))
                    {
                        _m.Disconnect(true);
                    }
                    // Modal, so the update waits here until the user confirms.
                    MessageBox.Show("Please unplug then re-insert the communications cable before continuing.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    if (!_m.Connect())
                    {
                        _m.Connect();
                    }
                }

                _m._e_.exhaust_pipe_big("Application going to sleep for 2000 msec. Allow Bootloader to begin running.");
                // Gives the bootloader 2 seconds to start before the first packet.
                System.Threading.Thread.Sleep(2000);

                _toolsHelpers.iterations = 0;
                appDataIndex = 0;

                {
                    // A false result shows the failed state and returns without the reboot or the
                    // replug prompt.
                    flag = _mainProgram.Program_Application(hexLength, appStartIndex, startAddress, PayLoad_Size, payloadData, appData);
                    if (flag == false)
                    {
                        UpdateFailed(this, EventArgs.Empty);
                        return;
                    }

                    // A half-second pause after completion before the reboot command.
                    System.Threading.Thread.Sleep(500);
                    _toolsHelpers.UpdateProgress(MessageEnums.RebootingInstrument);
                    // Reboot is sent once, and success is reported right after.
                    _m._engine.SendFirmware_RebootCommand();

                    _toolsHelpers.UpdateProgress(MessageEnums.UpdateSuccessful);

                    _m._e_.exhaust_pipe("Instrument Reboot Command Sent.");
                    _m._e_.exhaust_pipe_colored("Instrument Programmed!!!", Colors.White, Colors.RoyalBlue, false, true);
                    _m._e_.exhaust_pipe_big("");
                }


                //Disconnect and Connect
                if (flag == true)
                {
                    // After a good write the link is reopened the same way as after entering the
                    // bootloader.
                    if (!_m.Disconnect(true))
                    {
                        _m.Disconnect(true);
                    }
                    MessageBox.Show("Please unplug then re-insert the communications cable before continuing.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    if (!_m.Connect())
                    {
                        _m.Connect();
                    }
                }
            }
            catch(Exception ex)
            {
                // Logs every local and counter so a failed run can be traced; _Device and COM come
                // from the caller.
                _m._e_.exhaust_pipe_big("\n\n File : " + filename +
                                    "\n\n appDataIndex = " + appDataIndex.ToString() +
                                    "\n\n modbusError = " + modbusError.ToString() +
                                    "\n\n PayLoad_Size = " + PayLoad_Size.ToString() +
                                    "\n\n startAddress = " + startAddress.ToString("X") +
                                    "\n\n hexLength = " + hexLength.ToString() +
                                    "\n\n appStartIndex = " + appStartIndex.ToString() +
                                    "\n\n appsize = " + appsize.ToString() +

                                    "\n\n iterations = " + _toolsHelpers.iterations.ToString() +
                                    "\n\n curStep = " + _toolsHelpers.curStep.ToString() +
                                    "\n\n maxSteps = " + _toolsHelpers.maxSteps.ToString() +
                                    "\n\n crcString = " + this.crcString?.ToString() +
                                    "\n\n UpdateFirmware _Device : " + _Device.ToString() + " , COM : " + COM,
                                    ex);
                UpdateFailed(this, EventArgs.Empty);
            }
        }        
    }
}
