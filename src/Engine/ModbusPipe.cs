/*
 * Runs a text and binary command link to the instrument over one static SerialPort that every
 * ModbusPipe instance shares, so a Connect from any instance replaces the port for all of them.
 * Connect only configures the port; the send and read methods open it on first use, clear its
 * buffers, write, wait a fixed time and then drain whatever has arrived. Reply bytes 0x06 and 0x15
 * become the text "ACK" and "NAK", which callers look for with Contains. The firmware methods
 * build binary frames, write them, then poll the single-byte readers until a reply or a stopwatch
 * limit, returning 0 on success and -1 otherwise. When _m.isVerboseON is set, traffic is echoed to
 * _m.Verbose as hex or text, chosen by Settings.Default.VerboseFormat.
 */
using Automotive_Refrigerant_Config_Pro.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media;
using static Automotive_Refrigerant_Config_Pro.Engine.FUGScanner.NIR_FUGScanner;

namespace Automotive_Refrigerant_Config_Pro.Engine
{
    class ModbusPipe
    {
        Exhaust _e_;
        MainWindow _m;
        /// <summary>
        /// Static, so it is shared by all instances and outlives any one of them; it stays null
        /// until Connect runs, and every other method dereferences it without a null check.
        /// </summary>
        private static SerialPort _serialPort;
        /// <summary>
        /// Holds the text of the last failure recorded by the firmware update methods; it is
        /// overwritten on each failure and never cleared on success.
        /// </summary>
        public string modbusStatus;

        public bool InstrumentConncected;//Coonected to serial port
        private string StatusMessage = "";

        /// <summary>
        /// Leaves _e_ and _m null, so any method that reaches _e_.pc or _m.isVerboseON throws
        /// NullReferenceException on an instance built this way.
        /// </summary>
        public ModbusPipe()
        {

        }
        /// <summary>
        /// Both references are taken from the same MainWindow, and the send, read and firmware
        /// methods all depend on them.
        /// </summary>
        public ModbusPipe(MainWindow main)
        {
            _e_ = main._e_;

            this._m = main;
        }
        ~ModbusPipe()
        {
        }

        /// <summary>
        /// Builds a new port with the given name and baud rate, no handshake and one stop bit, but
        /// does not open it; the first send or read does that. Any exception is swallowed, so a bad
        /// port name shows up later when Open is called.
        /// </summary>
        public void Connect(string port, int baudRate)
        {

            try
            {
                // A port that is already open is closed before the shared field is replaced, so
                // the OS handle is released before a new SerialPort is assigned.
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                _serialPort = new SerialPort();
                _serialPort.PortName = port;
                _serialPort.BaudRate = baudRate;
                _serialPort.Handshake = Handshake.None;
                _serialPort.StopBits = StopBits.One;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns false only when the outer block throws, for example when Connect was never
        /// called and _serialPort is still null; a port that is already closed returns true without
        /// any action.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();

                    // Errors from clearing the buffers or disposing after Close are swallowed
                    // here, so they never change the true result.
                    try
                    {
                        _serialPort.DiscardInBuffer();
                        _serialPort.DiscardOutBuffer();
                        _serialPort.Dispose();
                    }
                    catch (Exception)
                    { }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the reply as text, or "ACK"/"NAK" when those bytes arrive, after at least
        /// delayTime plus 500 ms. Port and I/O exceptions are rethrown to the caller. Setting
        /// showResponseMultipleTimes to true only suppresses the "Command Sent" line.
        /// </summary>
        public string SendMessage(string message, int delayTime, bool showResponseMultipleTimes = false)
        {
            string read = "";
            int bytes = 0;
            int readbyte = 0;
            List<int> values = new List<int>();

            try
            {
                if (!_serialPort.IsOpen)
                {
                    _e_.pc("Opening Port... ", Colors.Black);
                    _serialPort.Open();
                }
                // Clearing both buffers first means stale bytes from an earlier command can't be
                // mistaken for this reply.
                _serialPort.DiscardOutBuffer();
                _serialPort.DiscardInBuffer();
                if (showResponseMultipleTimes == false)
                {

                    _e_.pc("Command Sent : " + message, Colors.Blue);
                }

                // The header line is written before the command goes out, and the received bytes
                // are added to the same line after both read phases.
                if (_m.isVerboseON)
                {
                    if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                    {
                        _m.Verbose.Write("Write -> " + Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(message) + " \rReceived -> ", Colors.Blue, true);
                    }
                    else    //ASCII
                    {
                        _m.Verbose.Write("Write -> " + message + " \rReceived -> ", Colors.Blue, true);
                    }
                }

                _serialPort.Write(message);

                // Fixed wait: the device has delayTime milliseconds to answer before the first
                // snapshot of BytesToRead is taken.
                Thread.Sleep(delayTime);
                bytes = _serialPort.BytesToRead;
                // Reads exactly the number of bytes that were counted, so bytes arriving during
                // this loop wait for the second phase.
                while (bytes > 0)
                {
                    readbyte = _serialPort.ReadByte();
                    values.Add(readbyte);
                    read = read + Convert.ToChar(readbyte);

                    // An ACK or NAK byte throws away everything read so far and later bytes are
                    // appended to the marker. For example, reply bytes 'O','K',0x06,'X' give
                    // "ACKX", and 0x15 alone gives "NAK".
                    if (readbyte == 0x06)
                    {
                        read = "ACK";
                    }
                    else if (readbyte == 0x15)
                    {
                        read = "NAK";
                    }

                    bytes--;
                }

                // A second pass 500 ms later picks up late bytes; here only 0x06 is mapped, so a
                // NAK byte arriving this late stays in the string as a raw control character.
                Thread.Sleep(500);
                bytes = _serialPort.BytesToRead;

                while (bytes > 0)
                {
                    readbyte = _serialPort.ReadByte();
                    values.Add(readbyte);
                    read = read + Convert.ToChar(readbyte);

                    if (readbyte == 0x06)
                    {
                        read = "ACK";
                    }

                    bytes--;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Raw byte values are shown in hex mode, while ASCII mode shows the mapped string,
            // which may already read "ACK" or "NAK".
            if (_m.isVerboseON)
            {
                if (values.Count > 0)
                {
                    if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                    {
                        _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(values), Colors.Gray, false);
                    }
                    else    //ASCII
                    {
                        _m.Verbose.Write(read, Colors.Gray, false);
                    }
                }
            }

            return read;
        }
        /// <summary>
        /// Like SendMessage but with a fixed 1000 ms wait, no verbose echo and no rethrow. Any
        /// failure, including a read error, is reported as a COM port problem, and whatever text
        /// was read until then is returned.
        /// </summary>
        public string SendMessageForConfiguration(string message)
        {
            string read = "";
            int bytes = 0;
            int readbyte = 0;

            try
            {
                if (!_serialPort.IsOpen)
                {
                    _e_.pc("Opening Port... ", Colors.Black);
                    _serialPort.Open();
                }
                _serialPort.DiscardOutBuffer();
                _serialPort.DiscardInBuffer();
                _e_.pc("Command Sent : " + message, Colors.Blue);
                _serialPort.Write(message);

                // In this first phase 0x06 and 0x15 are kept as raw characters; only the second
                // phase below turns 0x06 into "ACK".
                Thread.Sleep(1000);
                bytes = _serialPort.BytesToRead;
                while (bytes > 0)
                {
                    readbyte = _serialPort.ReadByte();
                    read = read + Convert.ToChar(readbyte);

                    bytes--;
                }

                Thread.Sleep(500);
                bytes = _serialPort.BytesToRead;

                // An ACK byte in this late phase replaces the whole reply, including text read in
                // the first phase.
                while (bytes > 0)
                {
                    readbyte = _serialPort.ReadByte();
                    read = read + Convert.ToChar(readbyte);

                    if (readbyte == 0x06)
                    {
                        read = "ACK";
                    }

                    bytes--;
                }
            }
            catch (Exception)
            {
                // Every exception from Open, Write or ReadByte arrives here, so the message can
                // name a port problem even when the port was open.
                _e_.pc("Could not open the COM port.  Most likely it is already in use, has been removed, or is unavailable.", Colors.Red);
            }

            return read;
        }

        // 
        // Write/Read port operations
        // 
        /*This method sends requested command to instrument and return response from instrument */
        public string Write_Serial_Port_Data(string command, bool haveResponse = true, int timeout = 500, bool showResponseMultipleTimes = false)
        {
            // With haveResponse false the method returns an empty string straight after writing
            // and does not wait. Otherwise it sleeps for timeout milliseconds and returns all text
            // decoded by ReadExisting, which may be empty or only part of a longer reply.
            string data = string.Empty;
            try
            {
                if (!_serialPort.IsOpen)
                {
                    _e_.pc("Opening Port... ", Colors.Black);
                    _serialPort.Open();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
           
            // Open either succeeded or threw above, so the else branch is reached only if Open
            // returned without opening the port.
            if (_serialPort.IsOpen)
            {
                _serialPort.DiscardOutBuffer();
                _serialPort.DiscardInBuffer();

                try
                {
                    if (showResponseMultipleTimes == false)
                    {

                        _e_.pc("Command Sent : " + command, Colors.Blue);
                    }

                    _serialPort.Write(command);

                    if (_m.isVerboseON)
                    {
                        if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                        {
                            _m.Verbose.Write("Write -> " + Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(command) + " \rReceived -> ", Colors.Blue, true);
                        }
                        else    //ASCII
                        {
                            _m.Verbose.Write("Write -> " + command + " \rReceived -> ", Colors.Blue, true);
                        }
                    }

                    // No byte is mapped to ACK or NAK here; control bytes stay in the returned
                    // string as characters.
                    if (haveResponse == true)
                    {

                        Thread.Sleep(timeout);
                        data = _serialPort.ReadExisting();

                    }
                    else
                    {
                        data = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // The echo is skipped when nothing came back, so a silent device leaves the header
                // line with nothing after it.
                if (_m.isVerboseON)
                {
                    if (data != string.Empty)
                    {
                        if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                        {
                            _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(data) + " ", Colors.Gray, false);
                        }
                        else    //ASCII
                        {
                            _m.Verbose.Write(data, Colors.Gray, false);
                        }
                    }
                }

                return data;
            }
            else
            {
                StatusMessage = "Failed to open serial port to communicate with instrument";
            }

            return string.Empty;
        }

        /*This method sends reads existing data from serial port*/
        public string Read_Serial_Port_By_ExistingData()
        {
            // Does not open the port or wait; it returns only what is already buffered, and an
            // empty string when nothing is waiting or the port is closed.
            string data = string.Empty;

            // A closed port is recorded in StatusMessage rather than thrown, so callers see the
            // same empty result as a silent device.
            if (_serialPort.IsOpen)
            {
                try
                {
                    data = _serialPort.ReadExisting();

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                if (_m.isVerboseON)
                {
                    if (_m.isVerboseON)
                    {
                        if (data != string.Empty)
                        {
                            if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                            {
                                _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(data) + " ", Colors.Gray, false);
                            }
                            else    //ASCII
                            {
                                _m.Verbose.Write(data, Colors.Gray, false);
                            }
                        }
                    }
                }

                return data;
            }
            else
            {
                StatusMessage = "Failed to open serial port to communicate with instrument";
            }

            return string.Empty;
        }

        /*This method sends reads existing data one by one byte to serial port*/
        public string Read_Serial_Port_By_ExistingData_Bytes()
        {
            // Drains the bytes counted on entry, one at a time, so ACK and NAK can be spotted
            // while the reply is built; it is polled by Send_FirmwarePacket.
            string read = "";
            int bytes = 0;
            int readbyte = 0;
            List<int> values = new List<int>();

            try
            {
                if (_serialPort.IsOpen)
                {
                    // With the port closed, BytesToRead is never read and the method returns an
                    // empty string without an error.
                    bytes = _serialPort.BytesToRead;
                    while (bytes > 0)
                    {
                        readbyte = _serialPort.ReadByte();
                        values.Add(readbyte);
                        read = read + Convert.ToChar(readbyte);

                        if (readbyte == 0x06)
                        {
                            read = "ACK";
                        }
                        else if (readbyte == 0x15)
                        {
                            read = read + "NAK";                       
                        }

                        bytes--;
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (_m.isVerboseON)
            {
                if (values.Count > 0)
                {
                    if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                    {
                        _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(values) + " ", Colors.Gray, false);
                    }
                    else    //ASCII
                    {
                        _m.Verbose.Write(read, Colors.Gray, false);
                    }
                }
            }

            return read;
        }


        /*This method sends reads existing data one by one byte to serial port*/
        public string Read_Serial_Port_By_Byte()
        {
            // Reads at most one byte per call, so callers poll it in a loop; an empty string means
            // nothing was waiting.
            string data = string.Empty;
            int readbyte = 0;
           
            List<int> values = new List<int>();

            if (_serialPort.IsOpen)
            {
                try
                {

                    // Checking BytesToRead first keeps ReadByte from blocking until the port's
                    // read timeout when the buffer is empty.
                    if (_serialPort.BytesToRead > 0)
                    {
                        readbyte = _serialPort.ReadByte();
                        values.Add(readbyte);
                        data = data + Char.ConvertFromUtf32(readbyte);
                        if (readbyte == 0x06)
                        {
                            data = data + "ACK";
                        }
                        else if (readbyte == 0x15)
                        {
                            data = data + "NAK";
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                if (_m.isVerboseON)
                {
                    if (values.Count > 0)
                    {
                        if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                        {
                            _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(values) + " ", Colors.Gray, false);
                        }
                        else    //ASCII
                        {
                            _m.Verbose.Write(data, Colors.Gray, false);
                        }
                    }
                }

                return data;
            }
            else
            {
                StatusMessage = "Failed to open serial port to communicate with instrument";
            }
            return string.Empty;
        }

        /*This method sends reads existing data one by one byte to serial port*/
        public int Read_Serial_Port_By_Byte_Decimal()
        {
            // -1 is the sentinel for both "no byte waiting" and "port closed"; otherwise the
            // return value is the byte as 0–255.
            int readbyte = -1;

            if (_serialPort.IsOpen)
            {
                try
                {

                    // Like Read_Serial_Port_By_Byte, it never blocks: it reads only when a byte is
                    // already buffered.
                    if (_serialPort.BytesToRead > 0)
                    {
                        readbyte = _serialPort.ReadByte();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                if (_m.isVerboseON)
                {
                    if (readbyte != -1)
                    {
                        if (Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.VerboseFormat == 1)  //Hex
                        {
                            _m.Verbose.Write(Automotive_Refrigerant_Config_Pro.Common.Conversions.ToHex(readbyte) + " ", Colors.Gray, false);
                        }
                        else    //ASCII
                        {
                            _m.Verbose.Write(Char.ConvertFromUtf32(readbyte), Colors.Gray, false);
                        }
                    }
                }

                return readbyte;
            }
            else
            {
                StatusMessage = "Failed to open serial port to communicate with instrument";
            }
            return readbyte;
        }

        /*This method use to calculate cummulative CRC for request data*/
        public void GetCRC(byte[] message, ref byte[] CRC, int length, int start)
        {
            // Computes the Modbus CRC-16 (initial 0xFFFF, reflected polynomial 0xA001) over
            // message and writes it into CRC, which must hold at least two bytes.
            ushort CRCFull = 0xFFFF;

            // length is an end index, not a count: start 2 and length 10 cover message[2] to
            // message[9], and start equal to length leaves the result 0xFFFF.
            for (int i = start; i < length; i++)
            {
                Byte CRCLSB = message[i];
                // Each byte is folded into the low eight bits, then shifted out bit by bit below.
                CRCFull = (ushort)(CRCFull ^ CRCLSB);

                // For each of the eight bits, the register is shifted right and XORed with 0xA001
                // whenever the bit shifted out was 1.
                for (int j = 0; j < 8; j++)
                {
                    ushort lsb = (ushort)(CRCFull & 0x0001);
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (lsb == 1)
                    {
                        CRCFull = (ushort)(CRCFull ^ 0xA001);

                    }
                }
            }

            // The low byte goes into CRC[0] and the high byte into CRC[1], the order in which
            // Modbus frames send it.
            CRC[1] = (Byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = (Byte)(CRCFull & 0xFF);
        }

        public short Send_FirmwarePacket(uint flashAddress, uint payloadLength, byte[] payloadData, ref byte[] response)
        {
            // Returns 0 only when the device sends ACK; NAK, the two-second limit, a write error
            // or a closed port give -1. Exceptions thrown while writing or polling are reported
            // and turned into -1, but a fault while building the frame happens before the try
            // block and reaches the caller.
            short error_code = -1;
            bool flag = false;
            string readByte = string.Empty;
            Stopwatch sw = new Stopwatch();

            if (_serialPort.IsOpen)
            {
                // The frame is always 38 bytes: 2 command bytes, a 4-byte address and up to 32
                // payload bytes, with unused payload bytes left at zero and still sent.
                byte[] message = new byte[38];

                BuildMessage_FirmwareData(flashAddress, payloadLength, payloadData, ref message);
                _e_.writeFormattedPacketString(message, "Sent : ");

                // Timing starts just before the write, so the two-second limit covers both sending
                // the frame and waiting for the reply.
                sw.Start();

                try
                {
                    _serialPort.Write(message, 0, message.Length);

                    // Busy-polls the buffered bytes with no sleep until ACK, NAK or the limit ends
                    // the loop.
                    while (!flag)
                    {
                        readByte = Read_Serial_Port_By_ExistingData_Bytes();
                        // Removes control characters, so the raw 0x06 and 0x15 bytes disappear and
                        // only the added "ACK" or "NAK" text is left to match.
                        readByte = Regex.Replace(readByte, @"[^\u0020-\u007F]", string.Empty);

                        if (readByte != string.Empty)
                        {
                            // ACK is tested first, so a poll that produced both markers counts as
                            // success.
                            if (readByte.Contains("ACK"))
                            {
                                flag = true;
                                sw.Stop();
                                error_code = 0;
                            }
                            else if (readByte.Contains("NAK"))
                            {
                                _e_.pc("Device Response: NAK", Colors.Red);
                                flag = true;
                                sw.Stop();
                            }
                        }

                        // This reads the Seconds part of Elapsed; the loop stops once it reaches
                        // 2, roughly two seconds after the write.
                        if (sw.Elapsed.Seconds >= 2)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            flag = true;
                            sw.Stop();
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    // Each exception type gets its own prefix in modbusStatus, and error_code
                    // stays -1.
                    modbusStatus = "Timeout Exception : " + ex.Message;
                    _e_.exhaust_pipe_colored(modbusStatus, Colors.Red);
                }
                catch (UnauthorizedAccessException ex)
                {
                    modbusStatus = "Exception Port Access Denied : " + ex.Message;
                    _e_.exhaust_pipe_colored(modbusStatus, Colors.Red);
                }
                catch (Exception ex)
                {
                    modbusStatus = "Exception Firmware Update : " + ex.Message;
                    _e_.exhaust_pipe_colored(modbusStatus, Colors.Red);
                    _e_.exhaust_exception_pipe(modbusStatus);
                }
                finally
                {
                    sw.Stop();
                }
            }
            else
            {
                // A closed port returns -1 without trying to open it, unlike the text send
                // methods.
                modbusStatus = "Serial port not open";
                return -1;
            }

            return error_code;
        }

        public void BuildMessage_FirmwareData(uint flashAddress, uint payloadLength, byte[] payloadData, ref byte[] message)
        {
            // Fills message with the WriteProgram command's first two ASCII bytes, flashAddress in
            // big-endian order, then payloadLength bytes from payloadData starting at index 6.
            // message must hold payloadLength + 6 bytes; with the 38-byte frame from
            // Send_FirmwarePacket, that means at most 32 bytes.

            // Only the first two bytes of the command string are used, so CommandSet.WriteProgram
            // must be at least two ASCII characters long.
            byte[] commandBytes = System.Text.Encoding.ASCII.GetBytes(CommandSet.WriteProgram);

            message[0] = commandBytes[0];
            message[1] = commandBytes[1];
            // Most significant byte first: address 0x00012340 is written as 00 01 23 40.
            message[2] = (byte)(flashAddress >> 24);
            message[3] = (byte)(flashAddress >> 16);
            message[4] = (byte)(flashAddress >> 8);
            message[5] = (byte)(flashAddress);

            
            // payloadData must contain at least payloadLength bytes, or the copy throws
            // IndexOutOfRangeException.
            for (long i = 0; i < payloadLength; i++)
                message[(6 + i)] = payloadData[i];

        }

        public void BuildApplicationDescriptorCommand(string crc16, uint DescriptorAddress, uint appStart, uint appLength, ref byte[] message)
        {
            // Builds a 30-byte descriptor frame: 2 command bytes, then the big-endian descriptor
            // address, then six 32-bit words in little-endian order, namely the constant, the
            // length, its bitwise inverse, the CRC, its inverse and the start address. message
            // must hold at least 30 bytes.
            uint fixedValue = 2880154539;
            byte[] m = new byte[30];
            // The inverse lets a receiver check the length word: appLength 0x00000100 gives
            // 0xFFFFFEFF, which is stored as FF FE FF FF.
            uint inverseLength = ~appLength;
            // crc16 is read as hexadecimal text; "1A2B" gives 0x1A2B and its inverse 0xE5D4. Text
            // that isn't hex, or that exceeds FFFF, throws before anything is written.
            ushort _crc16 = Convert.ToUInt16(crc16, 16);
            ushort inverseCRC = (ushort) (~_crc16);

            byte[] commandBytes = System.Text.Encoding.ASCII.GetBytes(CommandSet.WriteDescriptor);

            m[0] = commandBytes[0];
            m[1] = commandBytes[1];
            // Only the address is big-endian; every word from index 6 on is stored low byte first.
            m[2] = (byte)(DescriptorAddress >> 24);
            m[3] = (byte)(DescriptorAddress >> 16);
            m[4] = (byte)(DescriptorAddress >> 8);
            m[5] = (byte)(DescriptorAddress & 0xFF);

            // The constant is stored low byte first, like the words after it.
            m[9] = (byte)(fixedValue >> 24);
            m[8] = (byte)(fixedValue >> 16);
            m[7] = (byte)(fixedValue >> 8);
            m[6] = (byte)(fixedValue & 0xFF);

            // The length is stored low byte first: appLength 0x00000100 gives 00 01 00 00.
            m[13] = (byte)(appLength >> 24);
            m[12] = (byte)(appLength >> 16);
            m[11] = (byte)(appLength >> 8);
            m[10] = (byte)(appLength & 0xFF);

            m[17] = (byte)(inverseLength >> 24);
            m[16] = (byte)(inverseLength >> 16);
            m[15] = (byte)(inverseLength >> 8);
            m[14] = (byte)(inverseLength & 0xFF);

            m[21] = 0;
            m[20] = 0;
            // The 16-bit CRC is padded to a 32-bit little-endian word, so 0x1A2B is stored as 2B
            // 1A 00 00.
            m[19] = (byte)(_crc16 >> 8);
            m[18] = (byte)(_crc16 & 0xFF);

            m[25] = 0;
            m[24] = 0;
            m[23] = (byte)(inverseCRC >> 8);
            // The inverted CRC uses the same padding: 0xE5D4 is stored as D4 E5 00 00.
            m[22] = (byte)(inverseCRC & 0xFF);

            // The application start address is the last word in the frame, again low byte first.
            m[29] = (byte)(appStart >> 24);
            m[28] = (byte)(appStart >> 16);
            m[27] = (byte)(appStart >> 8);
            m[26] = (byte)(appStart & 0xFF);


            // The frame is built in a local buffer and copied, so only indices 0–29 of message
            // change.
            for (int i = 0; i < m.Length; i++)
                message[i] = m[i];

        }

        public short SendRebootCommand()
        {

            return 0;
        }

        public short Send_Descriptor_Command(string crc16, uint DescriptorAddress, uint appStart, uint appLength)
        {
            // Returns 0 once ACK arrives within five seconds, otherwise -1. A NAK does not end the
            // wait early, and a crc16 that can't be parsed throws out of this method because the
            // frame is built outside the try block.
            short error_code = -1;
            bool flag = false;
            string readByte = string.Empty;
            Stopwatch sw = new Stopwatch();
            // Timing starts before the frame is built and sent, so that work counts toward the
            // five-second limit.
            sw.Start();
            if (_serialPort.IsOpen)
            {
                byte[] message = new byte[30];

                // Writes all 30 bytes at once; the returned frame has no CRC of its own appended.
                BuildApplicationDescriptorCommand(crc16, DescriptorAddress, appStart, appLength, ref message);
                _e_.writeFormattedPacketString_small(message, ">" + " : " );

                try
                {
                    _serialPort.Write(message, 0, message.Length);
                    while (!flag)
                    {
                        // Polls one byte per pass, so an ACK is caught on the pass that reads it.
                        readByte = Read_Serial_Port_By_Byte();
                        readByte = Regex.Replace(readByte, @"[^\u0020-\u007F]", string.Empty);

                        // Any other bytes are ignored; the loop keeps polling until ACK or the
                        // limit.
                        if (readByte != string.Empty && readByte.Contains("ACK"))
                        {
                            flag = true;
                            sw.Stop();
                            error_code = 0;
                            _e_.pc("Descriptor command successfully executed.", Colors.Black);
                        }

                        // Reads the Seconds part of Elapsed; this command is allowed five seconds,
                        // longer than the two for a program packet.
                        if (sw.Elapsed.Seconds >= 5)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Failed to write descriptor command", Colors.Black);
                            flag = true;
                            sw.Stop();
                        }
                    }

                }
                catch (TimeoutException ex)
                {
                    modbusStatus = "Timeout Exception : " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write descriptor command: " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                _e_.pc(modbusStatus, Colors.Red);
            }

            return error_code;
        }


        public short Send_BootLoader_Command()
        {
            // Returns 0 when the device answers 'a', 1 when it answers 'b', and -1 on the
            // three-second limit, an exception or a closed port. Both letters log the same success
            // message.
            short error_code = -1;
            bool flag = false;
            string readByte = string.Empty;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            if (_serialPort.IsOpen)
            {
                try
                {
                    // The command is sent as a string through the port's text encoding, unlike the
                    // binary frames, which are sent as byte arrays.
                    _serialPort.Write(CommandSet.BootLoader_Start);
                    while (!flag)
                    {
                        // The buffers are not cleared before this command, so a byte left over
                        // from earlier traffic is the first one checked.
                        readByte = Read_Serial_Port_By_Byte();
                        readByte = Regex.Replace(readByte, @"[^\u0020-\u007F]", string.Empty);
                        if (readByte != string.Empty)
                        {
                            // The match is case-sensitive, so the uppercase "ACK" or "NAK" markers
                            // added by the reader never match 'a' or 'b'.
                            if (readByte.Contains("a"))
                            {
                                flag = true;
                                sw.Stop();
                                error_code = 0;
                                _e_.pc("Jump to bootloader Successfully.", Colors.Black);
                            }
                            else if (readByte.Contains("b"))
                            {
                                // Callers can use the value 1 to tell the 'b' reply apart from
                                // 'a', since both are logged the same way.
                                flag = true;
                                sw.Stop();
                                error_code = 1;
                                _e_.pc("Jump to bootloader Successfully.", Colors.Black);
                            }
                        }

                        // After three seconds with no 'a' or 'b', error_code stays -1.
                        if (sw.Elapsed.Seconds >= 3)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Failed to start bootloader.", Colors.Black);
                            flag = true;
                            sw.Stop();
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    modbusStatus = "Timeout Exception : " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write descriptor command: " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                _e_.pc(modbusStatus, Colors.Red);
            }

            return error_code;
        }

        public short Send_Program_Complete_Command()
        {
            // Returns 0 when ACK arrives within three seconds and -1 otherwise; like the
            // descriptor command, it keeps waiting through a NAK.
            short error_code = -1;
            bool flag = false;
            string readByte = string.Empty;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            if (_serialPort.IsOpen)
            {
                try
                {
                    // The command goes out as text, and the reply is then polled one byte at a
                    // time.
                    _serialPort.Write(CommandSet.ProgramComplete);
                    while (!flag)
                    {
                        readByte = Read_Serial_Port_By_Byte();
                        readByte = Regex.Replace(readByte, @"[^\u0020-\u007F]", string.Empty);

                        // The control character was removed by the regex, so the "ACK" marker
                        // added by Read_Serial_Port_By_Byte is what marks success.
                        if (readByte != string.Empty && readByte.Contains("ACK"))
                        {
                            flag = true;
                            sw.Stop();
                            error_code = 0;
                            _e_.pc("Complete program command successfully executed.", Colors.Black);
                        }

                        // Reads the Seconds part of Elapsed, giving a three-second limit measured
                        // from before the write.
                        if (sw.Elapsed.Seconds >= 3)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Complete program command failed.", Colors.Black);
                            flag = true;
                            sw.Stop();
                        }
                    }

                }
                catch (TimeoutException ex)
                {
                    modbusStatus = "Timeout Exception : " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in complete program command: " + ex.Message;
                    _e_.pc(modbusStatus, Colors.Red);
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                _e_.pc(modbusStatus, Colors.Red);
            }

            return error_code;
        }

    }
}
