using Automotive_Refrigerant_Config_Pro.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media;
using static Automotive_Refrigerant_Config_Pro.Engine.FUGScanner.NIR_FUGScanner;

namespace Automotive_Refrigerant_Config_Pro.Engine
{
    /// <summary>
    /// One instance owns the single ModbusPipe for the window, so every command here talks over the
    /// same port. The commands coordinate only through the fields below: the busy flag, the running
    /// process name, the shared stopwatch and the raw configuration time strings. Nothing else
    /// serialises access to the pipe.
    /// </summary>
    public class CommandsEvents
    {
        #region Properties

        /// <summary>
        /// Taken from MainWindow in the constructor; every status line in this class goes through
        /// its pc method together with a colour, and no other member of it is used here.
        /// </summary>
        private Exhaust _e_;
        /// <summary>
        /// Created once in the constructor and shared by the handshake, every command and
        /// Disconnect. Only one exchange should be in flight at a time, and the busy flag is what
        /// the looping commands check and set to keep to that.
        /// </summary>
        private ModbusPipe _modbusPipe;
        /// <summary>
        /// Supplies the UI controls, the _guiDelegates helper and the InstrumentConncected flag.
        /// The page refreshes, configuration methods and diagnostic commands write into its
        /// controls only through _guiDelegates and never set the controls directly.
        /// </summary>
        private MainWindow _main;

        /// <summary>
        /// Set by each command just before it marks the instrument busy. InstrumentBusy puts this
        /// text into its refusal message, so the name can still describe the last command after
        /// that command has ended.
        /// </summary>
        string _sRunningProcess = "";
        /// <summary>
        /// Copied from MainWindow in the constructor. AnalyseSample and RequestLast5Tests call its
        /// DecryptCBCCipher only when the type they are given is SAEON or VDAON; every other type
        /// is decoded as plain UTF-8 instead.
        /// </summary>
        public AESDecryption aesDecryption;
        /// <summary>
        /// Kept in step with Properties.Settings.Default.Encryption: Connect loads it by casting
        /// the parsed setting, and UpdateEncryptionProtocol remaps it and stores its numeric value
        /// back into the same setting.
        /// </summary>
        public Automotive_Refrigerant_Config_Pro.Enums.EncryptionType encryptionType;

        /// <summary>
        /// specifies whetther instrument is connected or not
        /// </summary>
        public bool _InstrumentConnected;

        /// <summary>
        /// specifies whetther instrument is busy in another process
        /// </summary>
        private bool InstrumentBusyInAnotherProcess;

        /// <summary>
        /// specifies whether to continue reading till error message is  receieved
        /// </summary>
        public bool showResponseMultipleTimes;

        /// <summary>
        /// Cleared by StopDiagnostic when the instrument acknowledges the stop or reports low
        /// battery, and set to true again when the stop request times out, so after a failed stop
        /// it still reads as running.
        /// </summary>
        public bool diagnosticStarted;

        public bool RefreshingDiagnosticPage;


        /// <summary>
        /// One stopwatch shared by all commands. Each command replaces it with a new started
        /// instance before it writes, so a timeout never counts time spent by an earlier command.
        /// RestStopWatch restarts it when a calibration or analysis step reports progress, so those
        /// limits count from the last sign of life rather than from the command.
        /// </summary>
        Stopwatch watch;

        /// <summary>
        /// Raw time values exactly as GetConfigurations received them. The window shows only
        /// converted text built from these, so SetConfigurations sends these originals back instead
        /// of reading the text boxes. They stay empty strings until GetConfigurations has parsed a
        /// record with enough fields.
        /// </summary>
        public string s_1234yf_Calibration_Time = "";
        public string s_R134a_Calibration_Time = "";
        public string s_Last_Startup_Time = "";
        public string s_Calibration_Period = "";

        #endregion

        #region Public Methods       

        /// <summary>
        /// Copies _e_ and aesDecryption from MainWindow when constructed, so MainWindow must
        /// already have set both; the pipe is built from the same window and is kept for the
        /// lifetime of this object.
        /// </summary>
        public CommandsEvents(MainWindow main)
        {
            _main = main;
            _e_ = main._e_;
            _modbusPipe = new ModbusPipe(main);
            aesDecryption = main.aesDecryption;
        }

        /// <summary>
        /// connect the instrument and assigns the Encryption type and protocol type to instrument
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baudRate"></param>
        /// <returns></returns>
        public bool Connect(string port, int baudRate)
        {
            // Only this local is returned. It becomes true only when the handshake reply contains
            // some text; every failure path, including an exception, leaves it false.
            bool InstrumentConnected = false;
            try
            {
                // The port is opened before anything else. If opening throws, the catch clears the
                // pipe's connected flag and the busy flag, and the method returns false without
                // sending the handshake.
                _modbusPipe.Connect(port, baudRate);

                // Protocol is sent as the stored text. Encryption is parsed as an int; a missing
                // or non-numeric setting leaves it at 0, and that same number is cast to
                // encryptionType and sent in the handshake.
                string protocol = Properties.Settings.Default.Protocol;
                int encryption = 0;
                int.TryParse(Properties.Settings.Default.Encryption, out encryption);
                encryptionType = (EncryptionType)encryption;
                _e_.pc("Testing Connection... ", Colors.Black);
                showResponseMultipleTimes = false;

                // The handshake is "#P" followed by the protocol text and the encryption number;
                // for protocol "1" and encryption 3 it sends "#P13". Any non-empty reply is taken
                // as a live instrument, whatever the reply says.
                string sLastMsg = _modbusPipe.SendMessage("#P" + protocol + encryption.ToString(), 500, false);
                if (sLastMsg != string.Empty)
                {
                    // A low-battery reply still counts as a successful connection; only the first
                    // message differs from the plain-reply branch, and both branches set the same
                    // flags.
                    if (sLastMsg.Contains("Low BAT"))
                    {
                        _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        _e_.pc("Instrument successfully Connected ", Colors.Black);
                        _e_.pc("Ready... ", Colors.Black);
                        InstrumentConnected = true;
                        // The pipe keeps its own connected flag next to the returned value; both
                        // are set together here so the pipe and the caller agree on the
                        // connection.
                        _modbusPipe.InstrumentConncected = true;
                        InstrumentBusyInAnotherProcess = false;
                    }
                    else
                    {
                        _e_.pc("Instrument Reply : " + sLastMsg, Colors.DarkCyan);
                        _e_.pc("Instrument successfully Connected ", Colors.Black);
                        _e_.pc("Ready... ", Colors.Black);
                        InstrumentConnected = true;
                        _modbusPipe.InstrumentConncected = true;
                        InstrumentBusyInAnotherProcess = false;
                    }
                }
                else
                {
                    // An empty reply means the handshake failed. The pipe is marked not connected
                    // and the busy flag is cleared, so later commands are not refused with a stale
                    // process name.
                    _modbusPipe.InstrumentConncected = false;
                    InstrumentBusyInAnotherProcess = false;
                    _e_.pc("Fail to connect Instrument ", Colors.Black);
                    _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, Colors.Black);
                }
            }
            catch (Exception exp)
            {
                // Same clean-up as the empty-reply branch, with the exception text shown first;
                // the method still returns false because the local was never set.
                _modbusPipe.InstrumentConncected = false;
                InstrumentBusyInAnotherProcess = false;
                _e_.pc("Exception: " + exp.Message, Colors.Red); _e_.pc("Fail to connect Instrument ", Colors.Black);
                _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, Colors.Black);
            }

            return InstrumentConnected;
        }

        /// <summary>
        /// Opens the port without the #P handshake, so encryptionType and the pipe's connected flag
        /// are left as they were. Any exception from the pipe becomes a false result and is not
        /// reported.
        /// </summary>
        public bool OpenPort(string port, int baudRate)
        {
            try
            {
                _modbusPipe.Connect(port, baudRate);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whatever the pipe reports; the busy flag, encryptionType and the stored
        /// configuration strings are left untouched.
        /// </summary>
        public bool Disconnect()
        {
            return _modbusPipe.Disconnect();
        }

        /// <summary>
        ///  Updating Encryption type and protocol type
        /// </summary>
        /// <param name="protocolIndex"></param>
        public void UpdateEncryptionProtocol(int protocolIndex)
        {
            // Index 0 picks the SAE family and index 1 the VDA family while keeping the current on
            // or off half; VDAON with index 0 becomes SAEON, and SAEOFF with index 1 becomes
            // VDAOFF. Any other index, or an encryptionType outside these four values, leaves it
            // as it was.
            if (protocolIndex == 0)
            {
                if (encryptionType == EncryptionType.SAEOFF || encryptionType == EncryptionType.VDAOFF)
                {
                    encryptionType = EncryptionType.SAEOFF;
                }
                else if (encryptionType == EncryptionType.SAEON || encryptionType == EncryptionType.VDAON)
                {
                    encryptionType = EncryptionType.SAEON;
                }
            }
            else if (protocolIndex == 1)
            {
                // Mirror of the index 0 branch: both OFF values collapse to VDAOFF and both ON
                // values to VDAON, so the on/off state survives a change of family.
                if (encryptionType == EncryptionType.SAEOFF || encryptionType == EncryptionType.VDAOFF)
                {
                    encryptionType = EncryptionType.VDAOFF;
                }
                else if (encryptionType == EncryptionType.SAEON || encryptionType == EncryptionType.VDAON)
                {
                    encryptionType = EncryptionType.VDAON;
                }
            }
            // The setting is rewritten with the numeric enum value even when nothing changed;
            // Connect later parses this same number, casts it back and sends it in the #P
            // handshake.
            Properties.Settings.Default.Encryption = ((int)encryptionType).ToString();
        }

        /// <summary>
        /// Aknowledge Air Sensor Warning
        /// </summary>
        public void AckAirSens()
        {
            try
            {
                // When another command holds the busy flag the whole command is skipped;
                // InstrumentBusy has already shown which process is running, so nothing more is
                // reported here.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Acknowledge Air Sensor Warning operation";
                    // Seconds, checked against Elapsed.Seconds, the seconds part only, so the wait
                    // ends once that part exceeds 10, about 11 seconds after the write.
                    int processTimeOut = 10;

                    // A fresh stopwatch replaces the shared one, so the timeout here counts only
                    // from this command's start.
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    // Set before the write, so any command started while this loop runs is refused
                    // by InstrumentBusy until one of the exits below clears it.
                    InstrumentBusyInAnotherProcess = true;
                    // The value returned by the write is overwritten by the first read in the
                    // loop; the reply that is shown always comes from polling.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Acknowledge_Air_Sensor_Warning, false, 500, false);
                    while (InExecution)
                    {
                        // Each pass waits 50 ms and then takes whatever is buffered. The first
                        // non-empty chunk ends the loop, so a reply that arrives in pieces is
                        // shown only as far as it had arrived by then.
                        Thread.Sleep(50);
                        returnString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                        // Removes every character outside U+0020..U+007F, such as carriage returns
                        // or ACK and NAK control bytes, so a chunk made only of control bytes
                        // counts as empty and polling goes on.
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // A reply containing "Low BAT" is replaced by a fixed message; any
                            // other reply is shown as received. Both branches end the command and
                            // clear the busy flag.
                            if (returnString.Contains("Low BAT"))
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Checked on every pass even after a reply, but with InExecution already
                        // false the loop ends anyway; the message only appears when no printable
                        // reply arrived in time.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Acknowledge Air Sensor Warning Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception, including one thrown by the pipe, still clears the busy flag so
                // later commands are not refused forever.
                _e_.pc("Exception occured during Acknowledge Air Sensor Warning: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Analysing the recovered refrigerant
        /// </summary>
        public void AnalyseSample(int outputLen, EncryptionType type)
        {
            try
            {
                // outputLen is the least number of payload bytes to gather before the reply is
                // decoded; type chooses between decryption through aesDecryption and plain UTF-8
                // decoding.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    string decryptedString = string.Empty;
                    // retData holds the latest byte value and x counts loop passes since the last
                    // payload byte was stored; the result is only decoded after more than 10000
                    // such idle passes.
                    int retData = 0, x = 0;
                    string readData = string.Empty;
                    _sRunningProcess = "Analyse Sample operation";
                    // Collects payload bytes only; the start marker, carriage returns and ACK
                    // bytes never enter this list.
                    List<byte> readBytes = new List<byte>();
                    // Starts at 120 seconds for the instrument to begin and becomes 300 once the
                    // 'a' start marker arrives. Both are compared with minutes*60+seconds, so 2
                    // min 1 s gives 121, which exceeds 120 and ends the wait.
                    int processTimeout = 120;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    bool started = false;
                    // Stays false until the first payload byte is stored, so idle passes before
                    // any data arrives cannot trigger decoding.
                    bool readByte = false;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;

                    // Written with the same arguments as the other looping commands; its return
                    // value is not used, since the reply is read byte by byte below.
                    _modbusPipe.Write_Serial_Port_Data(CommandSet.Analyse_Sample, false, 500, false);
                    while (InExecution)
                    {
                        // Each call yields one byte value, with -1 meaning nothing was read. The
                        // loop has no sleep, so x rises on every pass whether or not data arrives.
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            // The byte value becomes a one-character string for the start-marker
                            // comparison and for building the text that is searched for the
                            // battery warning.
                            readData = char.ConvertFromUtf32(retData);
                            // Only the first 'a' is taken as the start marker; any later 'a' is
                            // treated as payload and stored like other characters.
                            if (readData == "a" && !started)
                            {
                                started = true;
                                processTimeout = 300;
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Analyse Process Started...", Colors.Black);
                                _e_.pc("Instrument Reply : Analysing...", Colors.DarkCyan);
                                // Restarting the watch makes the 300-second limit count from the
                                // start marker rather than from the write.
                                RestStopWatch(watch);
                            }
                            else
                            {
                                // 21 is the ASCII NAK control byte. It ends the analysis at once,
                                // before or after the start marker and whether or not payload has
                                // already been stored.
                                if (retData == 21)
                                {
                                    _e_.pc("Instrument Reply : NAK", Colors.DarkCyan);
                                    _e_.pc("Analyse Sample Failed.", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    return;
                                }
                                // Carriage return (0x0D) and ACK (0x06) are skipped, so only
                                // payload characters are kept and the decoded text carries no
                                // framing bytes.
                                if (retData != 0x0D && retData != 0x06)
                                {
                                    readBytes.Add((byte)retData);
                                    readByte = true;

                                    returnString += readData;
                                    // Resetting x here means decoding waits for a quiet spell
                                    // after the last stored byte, not after the first one.
                                    x = 0;
                                    // The whole accumulated text is searched case-insensitively,
                                    // so "Low BAT" arriving one byte at a time is found as soon as
                                    // its last letter is stored.
                                    if (returnString.ToLower().Contains("low bat"))
                                    {
                                        _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                        InExecution = false;
                                        InstrumentBusyInAnotherProcess = false;
                                        watch.Stop();
                                        return;
                                    }
                                }
                            }
                        }
                        x++;
                        // All three conditions must hold: some payload was stored, at least
                        // outputLen bytes exist, and more than 10000 passes went by without a new
                        // byte. With outputLen 64, the 64th stored byte arms the check and
                        // decoding happens on the 10001st pass after the last stored byte.
                        if (readByte && readBytes.Count >= outputLen && x > 10000)
                        {
                            // The stored bytes are read back as UTF-8 text and handed to
                            // HexAsciiToByteBuffer; its buffer is what gets decrypted or decoded.
                            returnString = System.Text.Encoding.UTF8.GetString(readBytes.ToArray());
                            byte[] retBuff = Common.Conversions.HexAsciiToByteBuffer(returnString);
                            // Only the ON variants are decrypted; SAEOFF, VDAOFF or any other
                            // value of type is decoded directly as UTF-8.
                            if (type == EncryptionType.SAEON || type == EncryptionType.VDAON)
                            {
                                decryptedString = aesDecryption.DecryptCBCCipher(retBuff);
                            }
                            else
                            {
                                decryptedString = Encoding.UTF8.GetString(retBuff);
                            }
                            _e_.pc("Instrument Reply : " + decryptedString, Colors.DarkCyan);
                            _e_.pc("Analyse Sample Finished.", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                        else if (watch.Elapsed.Minutes * 60 + watch.Elapsed.Seconds > processTimeout)
                        {
                            // This timeout branch is only tried when the decode condition fails on
                            // this pass, so a complete result wins over a timeout that falls on
                            // the same pass.
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Analyse Sample Failed.", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions from decoding or decryption land here as well as those from the pipe;
                // the busy flag is cleared either way.
                _e_.pc("Analyse Sample Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Air Sensor Replaced Command
        /// </summary>
        public void AirSensorReplaced()
        {
            try
            {
                // The exchange is the same byte-polling pattern used by the zeroing commands, with
                // 's' as the start marker for this command.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Air Sensor Replaced operation";
                    // 10 seconds for the instrument to answer; the 's' start marker raises the
                    // limit to 300, both measured as minutes*60+seconds. The watch is not
                    // restarted at the marker, so the 300 seconds count from the write.
                    int processTimeOut = 10;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The write's return value is discarded by the first read in the loop.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Air_Sensor_Replaced, false, 500, false);
                    while (InExecution)
                    {
                        // Polls without sleeping. After control characters are stripped, only text
                        // containing the words "ACK" or "NAK" matches the ending branches; raw ACK
                        // or NAK bytes alone leave an empty string.
                        returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // The checks run in this order, so a read holding both an 's' and
                            // "ACK", such as "sACK", is treated only as the start marker and the
                            // loop keeps waiting.
                            if (returnString.Contains("s"))
                            {
                                processTimeOut = 300;
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Air Sensor Replaced Process Started...", Colors.Black);
                            }
                            else if (returnString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Air Sensor Replaced Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString.Contains("ACK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Air Sensor Replaced...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString == "L")
                            {
                                // Low battery is recognised only when a read is exactly "L"; an
                                // "L" inside longer text matches none of the branches and the loop
                                // carries on.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Minutes*60+seconds handles the 300-second limit correctly past the first
                        // minute; with the 10-second limit this fires about 11 seconds after the
                        // write if no 's' came.
                        if (watch.Elapsed.Minutes * 60 + watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Air Sensor Replaced Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Clears the busy flag for any exception so the instrument is not left marked as
                // busy.
                _e_.pc("Air Sensor Replaced Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Calibrating the sensor with Zero gas
        /// </summary>
        public void CalibrationProcessYFZeroing()
        {
            try
            {
                // Same byte-polling exchange as AirSensorReplaced, with the R1234yf zeroing
                // command and 'c' as the start marker.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Calibration R1234yf Zeroing operation";
                    // 15 seconds to see the 'c' start marker, then 300 seconds in total from the
                    // write, because the watch is not restarted when the marker arrives.
                    int processTimeOut = 15;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The value returned by the write is replaced by the first read below and is
                    // never shown.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R1234yf_Zeroing, false, 500, false);
                    while (InExecution)
                    {
                        // Each read is stripped of control characters before the checks, so raw
                        // control bytes never match and only printable text decides the outcome.
                        returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // Unlike the R134a zeroing, any read containing an "L" counts as low
                            // battery and is tested first, ahead of the 'c' start marker and the
                            // ACK and NAK words.
                            if (returnString.Contains("L"))
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString.Contains("c"))
                            {
                                // The start marker only lengthens the limit and shows progress;
                                // the loop continues until ACK, NAK, low battery or the timeout.
                                processTimeOut = 300;
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Process Started...", Colors.Black);
                                _e_.pc("Instrument Reply : Zeroing...", Colors.DarkCyan);
                            }
                            else if (returnString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString.Contains("ACK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Minutes*60+seconds is compared with 15 before the marker and 300 after
                        // it, e.g. 16 seconds without a 'c' ends the command as failed.
                        if (watch.Elapsed.Minutes * 60 + watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception clears the busy flag so the next command is not refused.
                _e_.pc("Zeroing Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Calibrating the sensor with Zero gas
        /// </summary>
        public void Calibration4aZeroing()
        {
            try
            {
                // Same exchange as CalibrationProcessYFZeroing but with the R134a zeroing command
                // and a different order of checks.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Calibration R134a Zeroing operation";
                    // 15 seconds until the 'c' marker, then 300 seconds counted from the write,
                    // measured as minutes*60+seconds.
                    int processTimeOut = 15;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R134a_Zeroing, false, 500, false);
                    while (InExecution)
                    {
                        // Byte reads without sleeping, stripped of control characters before the
                        // checks.
                        returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // 'c' is tested first, so a read holding both a 'c' and "ACK", such as
                            // "cACK", counts only as the start and the loop keeps waiting.
                            if (returnString.Contains("c"))
                            {
                                processTimeOut = 300;
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Process Started...", Colors.Black);
                                _e_.pc("Instrument Reply : Zeroing...", Colors.DarkCyan);
                            }
                            else if (returnString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString.Contains("ACK"))
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("Calibration Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (returnString == "L")
                            {
                                // Low battery here needs a read that is exactly "L" and is tested
                                // last, so an "L" inside longer text is ignored.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // With no marker, more than 15 elapsed seconds ends the command; after the
                        // marker the limit becomes 300 seconds from the write.
                        if (watch.Elapsed.Minutes * 60 + watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Zeroing Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Filter Was Replaced Command
        /// </summary>
        public void FilterReplacedCMD()
        {
            try
            {
                // Same pattern as AckAirSens, sending the Filter_Was_Replaced command instead.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Filter Replace operation";
                    // Seconds, checked against Elapsed.Seconds, so the command gives up once the
                    // seconds part exceeds 10, about 11 seconds in.
                    int processTimeOut = 10;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Filter_Was_Replaced, false, 500, false);
                    while (InExecution)
                    {
                        Thread.Sleep(50);
                        // The first non-empty chunk after stripping ends the command, whether it
                        // is an acknowledgement or any other text.
                        returnString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // "Low BAT" anywhere in the chunk replaces the reply with a fixed
                            // message; any other text is shown as received.
                            if (returnString.Contains("Low BAT"))
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Only the seconds part of the elapsed time is compared, which suffices
                        // for a 10-second limit.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Filter Replaced Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // The busy flag is cleared here too, so a failed exchange does not lock out later
                // commands.
                _e_.pc("Exception occured during Filter Replaced: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Instrument Identifier Name
        /// </summary>
        public void GetDeviceName()
        {
            try
            {
                // A single write-and-return exchange with no polling loop and no stopwatch; the
                // busy flag is held only for the duration of this block.
                if (!InstrumentBusy())
                {
                    // Set before the write so a command started from elsewhere during the write is
                    // refused.
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "Get Identifier Name operation";
                    showResponseMultipleTimes = false;
                    // Unlike the looping commands, the reply is taken from this write's return
                    // value and then stripped of control characters.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Get_Device_Name, true, 500, false);
                    returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                    if (returnString != string.Empty)
                    {
                        // A reply containing "Low BAT" is replaced by a fixed message; anything
                        // else is shown as the device name.
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                        }
                    }
                    else
                    {
                        // If the write returned nothing printable, one more read is tried before a
                        // timeout is reported; GetSoftwareRev and GetSerielNumber make no second
                        // attempt.
                        returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                        }
                        else
                        {
                            // Reached only when both the write and the extra read produced nothing
                            // printable.
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                        }
                    }
                    // Cleared whatever branch ran above; the catch clears it on exceptions.
                    InstrumentBusyInAnotherProcess = false;
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during Get Device Name: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Instrument Software Version
        /// </summary>
        public void GetSoftwareRev()
        {
            try
            {
                // Same one-shot exchange as GetDeviceName, sending Get_Software_Revision, but
                // without the fallback read.
                if (!InstrumentBusy())
                {
                    // Held only while the single write runs; cleared at the end of the block or in
                    // the catch.
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "Get Software Version operation";
                    showResponseMultipleTimes = false;
                    // The reply comes from this call's return value, stripped of control
                    // characters.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Get_Software_Revision, true, 500, false);
                    returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                        }
                    }
                    else
                    {
                        // An empty reply, after stripping, is reported as a timeout; nothing else
                        // is retried.
                        _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                    }
                    InstrumentBusyInAnotherProcess = false;
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during get Sofware Revision: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Instrument Serial Number
        /// </summary>
        public void GetSerielNumber()
        {
            try
            {
                // One-shot exchange sending Get_Serial_Number; the reply handling matches
                // GetSoftwareRev.
                if (!InstrumentBusy())
                {
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "Get Serial Number operation";
                    showResponseMultipleTimes = false;
                    // Reply text is the write's return value with control characters removed.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Get_Serial_Number, true, 500, false);
                    returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                        }
                    }
                    else
                    {
                        // Empty text after stripping means no usable reply and is reported as a
                        // timeout.
                        _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                    }
                    InstrumentBusyInAnotherProcess = false;
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during get Serial Number: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// System Check Command
        /// </summary>
        public void SystemCheckCMD()
        {
            try
            {
                // Polls for one reply to the System_Check command with a 10-second limit.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "System Check operation";
                    int processTimeOut = 10;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    // The return of the write is replaced on the first pass of the loop below.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.System_Check, false, 500, false);
                    while (InExecution)
                    {
                        // Sleeps 50 ms per pass and reads by byte; the first printable text ends
                        // the command.
                        Thread.Sleep(50);
                        returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // Only a read that is exactly "L" is reported as low battery; any
                            // other printable text is shown as the check result.
                            if (returnString == "L")
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Uses only the seconds part of the elapsed time, enough for the 10-second
                        // limit, about 11 seconds in practice.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("System Check Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during System Check: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Reading last 5 test results
        /// </summary>
        public void RequestLast5Tests(EncryptionType type)
        {
            try
            {
                // Collects up to five result records after the Request_Last_5_Tests command and
                // shows each one decrypted or decoded according to type.
                if (!InstrumentBusy())
                {
                    // The 'l' marker is shown only once, even though the growing text is
                    // re-examined on every pass.
                    bool needToPrintLOnce = true;
                    // Records whether the loop ended by break; the code after the loop uses it to
                    // tell a result or low battery from the time running out.
                    bool finished = false;
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "Request Last 5 Tests operation";
                    showResponseMultipleTimes = false;
                    // Seconds, compared with the seconds part of the elapsed time in the loop
                    // condition.
                    int processTimeOut = 15;
                    string returnString = string.Empty;
                    watch = new Stopwatch();
                    watch.Start();

                    // The write's return value seeds the accumulator, so any text it returned
                    // stays in front of the later reads.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Request_Last_5_Tests, false, 500, false);
                    // Runs at least once and repeats every 100 ms while the seconds part of the
                    // elapsed time is at most 15, so about 16 seconds at most.
                    do
                    {
                        Thread.Sleep(100);
                        // Appends rather than replaces, so the record set is built up across
                        // passes until the end condition is met.
                        returnString += _modbusPipe.Read_Serial_Port_By_ExistingData();
                        if (returnString != string.Empty)
                        {
                            // Text containing a lowercase 'l' takes this branch; "Low BAT" has no
                            // lowercase 'l', so the battery check is reached only while no 'l' has
                            // arrived.
                            if (returnString.Contains('l'))
                            {
                                if (needToPrintLOnce)
                                {
                                    _e_.pc("Instrument Reply : l", Colors.DarkCyan);
                                    needToPrintLOnce = false;
                                }
                                // Five carriage returns are taken as five complete records; until
                                // then the loop keeps collecting.
                                if (Regex.Matches(returnString, @"\r").Count >= 5)
                                {
                                    // Trim removes 'l' characters only at the two ends of the
                                    // whole text, e.g. "lAB\rCD\r" becomes "AB\rCD\r"; an 'l'
                                    // inside a record stays.
                                    returnString = returnString.Trim(new char[] { 'l' });
                                    // Each CR-terminated record becomes one piece. The empty piece
                                    // after a final CR is skipped, while any text already received
                                    // after the fifth CR forms one more piece and is handled like
                                    // the rest.
                                    string[] split = Regex.Split(returnString, @"\r");

                                    byte[] retBuff = null;
                                    for (int i = 0; i < split.Length; i++)
                                    {
                                        if (split[i] != "")
                                        {
                                            // Each piece goes through HexAsciiToByteBuffer on its
                                            // own, so one record's content cannot run into the
                                            // next.
                                            retBuff = Common.Conversions.HexAsciiToByteBuffer(split[i]);
                                            // Only the ON variants are decrypted; any other type
                                            // is decoded as UTF-8 text.
                                            if (type == EncryptionType.SAEON || type == EncryptionType.VDAON)
                                            {
                                                returnString = aesDecryption.DecryptCBCCipher(retBuff);
                                            }
                                            else
                                            {
                                                returnString = Encoding.UTF8.GetString(retBuff);
                                            }

                                            _e_.pc(returnString, Colors.DarkCyan);
                                        }
                                    }
                                    finished = true;
                                    // Leaves the do-while at once, so the timeout condition is not
                                    // evaluated again.
                                    break;
                                }
                            }
                            else if (returnString.Contains("Low BAT"))
                            {
                                // Ends the request without any records; finished is set so no
                                // timeout message follows.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                finished = true;
                                break;
                            }
                        }
                    } while (watch.Elapsed.Seconds <= processTimeOut);

                    // Reached without a break only when time ran out with neither five records nor
                    // a low-battery reply.
                    if (!finished)
                    {
                        _e_.pc("Exception : Timeout expired.", Colors.Red);
                        _e_.pc("Last 5 Test Failed...", Colors.Black);
                    }
                    // The flag and watch are cleared after the loop whatever the outcome, which is
                    // why the branches inside only set finished.
                    InstrumentBusyInAnotherProcess = false;
                    watch.Stop();
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during get Last 5 Test: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Instrument XOFF Hand Shake
        /// </summary>
        public void XOFFHandShake()
        {
            try
            {
                // One-shot exchange like GetSoftwareRev, but any printable reply is shown as
                // received with no low-battery check.
                if (!InstrumentBusy())
                {
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "XOF Hand Shake operation";
                    showResponseMultipleTimes = false;
                    // The reply is this call's return value; control characters are removed before
                    // it is judged empty or not.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.XOFF_Handshake, true, 500, false);
                    returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                    if (returnString != string.Empty)
                    {
                        _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                    }
                    else
                    {
                        // An empty reply after stripping is the only failure case reported.
                        _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                    }
                    InstrumentBusyInAnotherProcess = false;
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during XOFF HandShake: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Instrument XON Hand Shake
        /// </summary>
        public void XONHandShake()
        {
            try
            {
                // Same one-shot exchange as XOFFHandShake, sending XON_Handshake instead.
                if (!InstrumentBusy())
                {
                    InstrumentBusyInAnotherProcess = true;
                    _sRunningProcess = "XON Hande Shake operation";
                    showResponseMultipleTimes = false;
                    // Reply handling matches XOFFHandShake: stripped text is shown as is, empty
                    // text is reported as a timeout.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.XON_Handshake, true, 500, false);
                    returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                    if (returnString != string.Empty)
                    {
                        _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                    }
                    else
                    {
                        _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                    }
                    InstrumentBusyInAnotherProcess = false;
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during XON HandShake: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }


        /// <summary>
        /// Performing the Calibration with R1234yf
        /// </summary>
        public void CalibrationProcessYF_old()
        {
            try
            {
                // Chunk-based R1234yf calibration; it sends Calibrate_Now_R1234yf and walks a
                // sequence of single-letter markers until passed, failed, low battery or timeout.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    string decryptedString = string.Empty;
                    _sRunningProcess = "Calibration with R1234yf operation";
                    // Minutes, compared with Elapsed.Minutes > 5, so the limit is reached at 6
                    // whole minutes from the write or from the last progress marker.
                    int processTimeOut = 5;
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    watch = new Stopwatch();
                    watch.Start();
                    // The returned value is discarded by the first read in the loop.
                    decryptedString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R1234yf, false, 500, false);
                    while (InExecution)
                    {
                        Thread.Sleep(50);
                        // Takes everything buffered every 50 ms, so several markers arriving
                        // together are handled in order within one pass.
                        decryptedString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                        if (decryptedString != string.Empty)
                        {
                            // Splitting on CR means markers must be separated by carriage returns
                            // to be recognised individually.
                            string[] split = decryptedString.Split(new char[] { '\r' });
                            foreach (string s in split)
                            {
                                // Each piece is stripped of control characters and compared
                                // exactly, so "e" joined to other text without a CR matches
                                // nothing and is silently skipped.
                                returnString = Regex.Replace(s, @"[^\u0020-\u007F]", string.Empty);
                                // 'e' starts the process; 'h', 'i', 'p', 'j' and 'n' report
                                // progress; 'k' and 'm' end it as passed or failed. Each start or
                                // progress marker restarts the watch, so the six-minute limit
                                // applies to each step on its own.
                                if (returnString == "e")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Process Started...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "h")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Device is Zeroing...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "i")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Connect gas now...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "p")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Gas connected successfully...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "j")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Disconnect gas now...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "n")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Gas Disconnected Successfully", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "k")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Passed...", Colors.Black);
                                    // Ending only clears InExecution, so any pieces that follow
                                    // 'k' in the same chunk are still examined before the loop
                                    // stops.
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString == "m")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Failed...", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString.Contains("Low BAT"))
                                {
                                    // Low battery is matched as contained text rather than
                                    // exactly, and ends the process like 'k' and 'm'.
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                            }
                        }
                        // Checked on every pass, after the whole chunk has been handled; a stopped
                        // watch no longer advances, so a finished run does not also time out.
                        if (watch.Elapsed.Minutes > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Calibration Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Byte-by-byte R1234yf calibration: each received character is compared as a marker.
        /// Nothing must arrive for no more than one minute at first; from the first byte on, the
        /// limit is five minutes from the last start or progress marker.
        /// </summary>
        public void CalibrationProcessYF()
        {
            try
            {
                if (!InstrumentBusy())
                {
                    // Holds the latest byte value, with -1 meaning no byte this pass.
                    int calCmdResponse = -1;
                    string responseString = string.Empty;
                    string readData = string.Empty;
                    _sRunningProcess = "Calibration with R1234yf operation";
                    // Minutes, compared with >=, so if no byte arrives within one minute the
                    // calibration is reported as failed.
                    int processTimeOut = 1;
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    watch = new Stopwatch();
                    watch.Start();
                    readData = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R1234yf, false, 500, false);
                    while (InExecution)
                    {
                        // No sleep between reads; the loop spins until a byte arrives or the limit
                        // is reached.
                        calCmdResponse = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (calCmdResponse != -1)
                        {
                            // Set on every received byte, so from the first byte onward the limit
                            // is five minutes; the watch itself is restarted only by the marker
                            // branches.
                            processTimeOut = 5;
                            readData = char.ConvertFromUtf32(calCmdResponse);
                            // All bytes, markers included, are kept so the battery text can be
                            // found even when it arrives one letter per read.
                            responseString += readData;
                            // Marker letters are tested before the battery check; none of the
                            // letters in "Low BAT" is a marker, so its bytes all reach the check
                            // and the lowered text contains "low bat" once the 'T' arrives.
                            if (readData == "e")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Process Started...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "h")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Device is Zeroing...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "i")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Connect gas now...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "p")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Gas connected successfully...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "j")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Disconnect gas now...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "n")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Gas Disconnected Successfully", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "k")
                            {
                                // 'k' ends the calibration as passed; the watch is stopped so the
                                // timeout check below does not fire afterwards.
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (readData == "m")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Failed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (responseString.ToLower().Contains("low bat"))
                            {
                                // Only reached for bytes that are not markers; ends the
                                // calibration as soon as the accumulated text contains the battery
                                // warning.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // With the watch stopped by a terminal marker, elapsed time no longer
                        // grows; without a marker, one whole minute with no byte, or five after
                        // the last restart, ends the run.
                        if (watch.Elapsed.Minutes >= processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Calibration Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }


        /// <summary>
        /// Performing the Calibration with R134a
        /// </summary>
        public void Calibration4a_old()
        {
            try
            {
                // Chunk-based R134a calibration, matching CalibrationProcessYF_old except for the
                // start marker, the loop timing and the handling of 'n'.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    string decryptedString = string.Empty;
                    _sRunningProcess = "Calibration with R134a operation";
                    // Minutes, compared with > 5, so the run fails at 6 whole minutes after the
                    // write or the last restarting marker.
                    int processTimeOut = 5;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    decryptedString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R134a, false, 500, false);
                    while (InExecution)
                    {
                        // Unlike CalibrationProcessYF_old, this loop reads buffered data without
                        // any sleep between passes.
                        decryptedString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                        if (decryptedString != string.Empty)
                        {
                            string[] split = decryptedString.Split(new char[] { '\r' });
                            foreach (string s in split)
                            {
                                returnString = Regex.Replace(s, @"[^\u0020-\u007F]", string.Empty);
                                // 'f' is the start marker for R134a where R1234yf uses 'e'; the
                                // progress and ending markers are the same letters.
                                if (returnString == "f")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Process Started...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "h")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Device is Zeroing...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "i")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Connect gas now...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "p")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Gas connected successfully...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "j")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Disconnect gas now...", Colors.Black);
                                    RestStopWatch(watch);
                                }
                                else if (returnString == "k")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Passed...", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString == "m")
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Calibration Failed...", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString.Contains("Low BAT"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString == "n")
                                {
                                    // 'n' is tested after the low-battery check and, unlike the
                                    // other progress markers, does not restart the watch.
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Gas Disconnected Successfully", Colors.Black);
                                }
                            }
                        }
                        // Pieces are all handled before this check, so a 'k' or 'm' in the last
                        // chunk stops the watch before the limit is compared.
                        if (watch.Elapsed.Minutes > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Calibration Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Byte-by-byte R134a calibration, matching CalibrationProcessYF except for the 'f' start
        /// marker and an 'n' marker that reports progress without restarting the watch.
        /// </summary>
        public void Calibration4a()
        {
            try
            {
                if (!InstrumentBusy())
                {
                    int calCmdResponse = -1;
                    string responseString = string.Empty;
                    string readData = string.Empty;
                    _sRunningProcess = "Calibration with R134a operation";
                    // Minutes, compared with >=; one minute to see the first byte, after which
                    // every received byte sets the limit to five.
                    int processTimeOut = 1;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    readData = _modbusPipe.Write_Serial_Port_Data(CommandSet.Calibrate_Now_R134a, false, 500, false);
                    while (InExecution)
                    {
                        // Polls without sleeping; -1 means no byte was available on this pass.
                        calCmdResponse = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (calCmdResponse != -1)
                        {
                            readData = char.ConvertFromUtf32(calCmdResponse);
                            responseString += readData;
                            // Raised on every received byte, not just on markers, so any activity
                            // moves the run to the five-minute limit.
                            processTimeOut = 5;
                            // Exact single-character comparisons; a marker letter arriving as part
                            // of other data is still acted on because each read is one byte.
                            if (readData == "f")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Process Started...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "h")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Device is Zeroing...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "i")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Connect gas now...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "p")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Gas connected successfully...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "j")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Disconnect gas now...", Colors.Black);
                                RestStopWatch(watch);
                            }
                            else if (readData == "k")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (readData == "m")
                            {
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Calibration Failed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (readData == "n")
                            {
                                // Progress only: the watch keeps running, so the five-minute limit
                                // still counts from the previous restarting marker.
                                _e_.pc("Instrument Reply : " + readData, Colors.DarkCyan);
                                _e_.pc("Gas Disconnected Successfully", Colors.Black);
                            }
                            else if (responseString.ToLower().Contains("low bat"))
                            {
                                // Checked only for non-marker bytes against the whole accumulated
                                // text, lowered, so split arrival of the warning is handled.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Compares whole elapsed minutes; after a terminal marker the watch is
                        // stopped and the loop ends through InExecution.
                        if (watch.Elapsed.Minutes >= processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Calibration Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Calibration Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Restoring the back up
        /// </summary>
        public void RestoreBackup()
        {
            try
            {
                // Restore-backup request: byte polling until an ACK or NAK word, an exact "L" or
                // more than 5 minutes.
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    _sRunningProcess = "Restore Backup operation";
                    // Minutes; the loop gives up once Elapsed.Minutes exceeds 5, at 6 minutes,
                    // with no restart along the way.
                    int processTimeOut = 5;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The returned value is replaced by the first read below.
                    resString = _modbusPipe.Write_Serial_Port_Data(CommandSet.RESTORE_BACKUP, false, 500, false);
                    // Shown right after the write, before any reply is known.
                    _e_.pc("Restore Backup Started...", Colors.Black);
                    while (InExecution)
                    {
                        // Byte reads without sleep; after stripping control characters, "ACK" and
                        // "NAK" are matched as contained words and low battery only as an exact
                        // "L".
                        resString = _modbusPipe.Read_Serial_Port_By_Byte();
                        resString = Regex.Replace(resString, @"[^\u0020-\u007F]", string.Empty);
                        if (resString != string.Empty)
                        {
                            // NAK is tested before ACK, so a read containing both words counts as
                            // a failure.
                            if (resString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("Restore Backup Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (resString.Contains("ACK"))
                            {
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("Restore Backup Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (resString == "L")
                            {
                                // Low battery ends the restore without reporting pass or fail.
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Whole minutes are compared, so a reply arriving in the sixth minute
                        // still counts.
                        if (watch.Elapsed.Minutes > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Restore Backup Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Restore Backup Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Restoring the System
        /// </summary>
        public void SystemRestore()
        {
            try
            {
                // Same exchange as RestoreBackup with SYSTEM_RESTORE, followed by a reconnect when
                // the instrument acknowledges.
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    _sRunningProcess = "System Restore operation";
                    int processTimeOut = 5;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The returned value is discarded; polling below decides the outcome.
                    resString = _modbusPipe.Write_Serial_Port_Data(CommandSet.SYSTEM_RESTORE, false, 500, false);
                    _e_.pc("System Restore Started...", Colors.Black);
                    while (InExecution)
                    {
                        resString = _modbusPipe.Read_Serial_Port_By_Byte();
                        resString = Regex.Replace(resString, @"[^\u0020-\u007F]", string.Empty);
                        if (resString != string.Empty)
                        {
                            // NAK is checked first, so a read holding both words is treated as a
                            // failed restore.
                            if (resString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("System Restore Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (resString.Contains("ACK"))
                            { 
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("System Restore Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                // The flag and watch are already cleared before the reconnect, so
                                // the reconnect is not blocked by this command's own busy state.
                                _e_.pc("Reconnecting instrument...", Colors.DarkCyan);
                                // Calls Connect with the saved port and baud rate, which runs
                                // _modbusPipe.Connect and resends the #P handshake; Connect does
                                // not check the busy flag, and its result is not used here.
                                Connect(Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.ComPort, Automotive_Refrigerant_Config_Pro.Properties.Settings.Default.BaudRate);
                            }
                            else if (resString == "L")
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // Limit is 5 whole minutes, so failure is reported once the sixth minute
                        // starts.
                        if (watch.Elapsed.Minutes > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("System Restore Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("System Restore Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Backup the Instrument System
        /// </summary>
        public void SystemBackup()
        {
            try
            {
                // Same exchange as RestoreBackup, sending SYSTEM_BACKUP.
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    // This is the name InstrumentBusy shows while the backup runs: "System Reset
                    // operation".
                    _sRunningProcess = "System Reset operation";
                    int processTimeOut = 5;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The write's value is overwritten by the first read in the loop.
                    resString = _modbusPipe.Write_Serial_Port_Data(CommandSet.SYSTEM_BACKUP, false, 500, false);
                    _e_.pc("System Backup Started...", Colors.Black);
                    while (InExecution)
                    {
                        resString = _modbusPipe.Read_Serial_Port_By_Byte();
                        resString = Regex.Replace(resString, @"[^\u0020-\u007F]", string.Empty);
                        if (resString != string.Empty)
                        {
                            if (resString.Contains("NAK"))
                            {
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("System Backup Failed.", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (resString.Contains("ACK"))
                            {
                                _e_.pc("Instrument Reply : " + resString, Colors.DarkCyan);
                                _e_.pc("System Backup Passed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                            else if (resString == "L")
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                        // More than 5 whole minutes without an ending reply reports the backup as
                        // failed.
                        if (watch.Elapsed.Minutes > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("System Backup Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("System Backup Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Setting Current Date and Time from pc to Instrument
        /// </summary>
        /// <param name="DateObj"></param>
        /// <param name="TimeObj"></param>
        public void SetDateTime(object DateObj, object TimeObj)
        {
            // Both casts run before the try, so a DateObj that is not a boxed DateTime or a
            // TimeObj that is not a string throws out of the method instead of being reported.
            DateTime dtDate = (DateTime)DateObj;
            string sTime = (string)TimeObj;
            string sHour = "";
            string sMin = "";
            string sAMPM = "";
            string sDayOfMonth = "";
            string sMonth = "";
            string sYear = "";
            try
            {
                // This command only checks the busy flag; it never sets it, and does one
                // send-and-reply exchange without a stopwatch.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    showResponseMultipleTimes = false;
                    // Day, month and year come out zero-padded, e.g. day 5 of month 3 gives "05"
                    // and "03"; the year keeps only its last two digits.
                    sDayOfMonth = dtDate.ToString("dd");
                    sMonth = dtDate.ToString("MM");
                    sYear = dtDate.ToString("yy");

                    // An empty time string stops here with a prompt and nothing is sent; a
                    // non-empty string shorter than 8 characters makes Substring throw, which the
                    // catch reports.
                    if (sTime.Equals(""))
                    {
                        _e_.pc("Select Time from drop down", Colors.DarkCyan);
                        return;
                    }
                    // Fixed positions: characters 6-7 are sent as the hour, 3-4 as the minute and
                    // 0-1 as the AM/PM part, so a time text "PM:30:07" yields hour "07", minute
                    // "30" and "PM".
                    sHour = sTime.Substring(6, 2);
                    sMin = sTime.Substring(3, 2);
                    sAMPM = sTime.Substring(0, 2);

                    // The command is DateTime_Prefix followed by hour, minute, AM/PM, day, month
                    // and year with no separators, e.g. "0730PM" then "0503" then the two year
                    // digits.
                    returnString = _modbusPipe.SendMessage(CommandSet.DateTime_Prefix + sHour + sMin + sAMPM + sDayOfMonth + sMonth + sYear, 500, false);
                    // Any non-empty reply counts as an answer; its content is shown but not
                    // checked for an acknowledgement.
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                        }
                    }
                    else
                    {
                        // An empty reply is the only case reported as a failure.
                        _e_.pc("Instrument Reply : Failed to set Date and Time", Colors.DarkCyan);
                    }
                }
            }
            catch (Exception exp)
            {
                // Clears the busy flag as well, although this method never sets it.
                _e_.pc("Getting Fraction Absorption Fields Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Air Sensor Replaced Command
        /// </summary>
        public void RepAirSens()
        {
            try
            {
                // Same polling pattern as AckAirSens with the Replace_Air_Sensor_Warning command,
                // but every printable reply, a low-battery one included, is shown as received.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "Air Sensor Replaced operation";
                    int processTimeOut = 10;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // The value returned by the write is replaced by the first read in the loop.
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Replace_Air_Sensor_Warning, false, 500, false);
                    while (InExecution)
                    {
                        Thread.Sleep(50);
                        returnString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        // The first printable chunk ends the command whatever it says.
                        if (returnString != string.Empty)
                        {
                            _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                        // Seconds part compared with 10, so about 11 seconds without a reply ends
                        // the command.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Replace Air Sensor Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during Replace Air Sensor: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// IR Source Replaced Command
        /// </summary>
        public void IRSourceReplace()
        {
            try
            {
                // Long-running IR source replacement: one reply is awaited for up to 300 seconds,
                // polling every half second.
                if (!InstrumentBusy())
                {
                    string returnString = string.Empty;
                    _sRunningProcess = "IR Source Replaced operation";
                    // 300 seconds as minutes*60+seconds; 5 min 1 s gives 301 and ends the wait.
                    int processTimeOut = 300;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.IR_Source_Replaced, false, 500, false);
                    // Shown right after the write, before any reply is known.
                    _e_.pc("IR Source Replaced Process Started..", Colors.Black);
                    while (InExecution)
                    {
                        // Polls every 500 ms, so a reply can wait up to half a second before it is
                        // seen.
                        Thread.Sleep(500);
                        // Uses the bytes variant of the buffered read; the result is still
                        // stripped of control characters before comparison.
                        returnString = _modbusPipe.Read_Serial_Port_By_ExistingData_Bytes();
                        returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                        if (returnString != string.Empty)
                        {
                            // ACK and NAK must be the whole stripped reply, not merely contained
                            // in it.
                            if (returnString == "ACK")
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("IR Source Replaced Process Passed..", Colors.Black);
                            }
                            else if (returnString == "NAK")
                            {
                                _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                _e_.pc("IR Source Replaced Process Failed..", Colors.Black);
                            }
                            else if (returnString.Contains("Low BAT"))
                            {
                                _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                            }
                            // Any non-empty reply ends the command, including text that matches
                            // none of the branches above, in which case nothing further is shown.
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                        // Elapsed minutes and seconds are combined so the 300-second limit works
                        // past the first minute.
                        if (watch.Elapsed.Minutes * 60 + watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                            _e_.pc("Replace Air Sensor Failed...", Colors.Black);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Exception occured during Replace IR Source: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting the Amplitude Fields Values
        /// </summary>
        public void GetAmplitudeFields()
        {
            try
            {
                // These page refreshes check the busy flag but never set it, and wait only on
                // their single write.
                if (!InstrumentBusy())
                {
                    // The page code is the digit between Refresh_Prefix and Refresh_Postfix: 0
                    // here, then 1 to 5 for the fraction, XY, 34a, raw and results pages.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "0" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Fields are '#'-separated and placed by position; each box is set
                            // only if its field exists, so "1.2#3.4#5" fills the first three boxes
                            // and leaves the rest untouched.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                // Fields past the sixth are ignored, and a reply without '#' fills
                                // only the first box.
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.AmpyfValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Amp134Value, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.AmpR22Value, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    _main._guiDelegates.SetTextBox(_main.AmpHCValue, split[3]);
                                }
                                if (split.Length > 4)
                                {
                                    _main._guiDelegates.SetTextBox(_main.AmpGenValue, split[4]);
                                }
                                if (split.Length > 5)
                                {
                                    _main._guiDelegates.SetTextBox(_main.AmpAirValue, split[5]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Amplitude Values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting Fraction Absorption page Values
        /// </summary>
        public void GetFracAbsorpFields()
        {
            try
            {
                // Fraction page refresh, code 1; like the other refreshes it does not take the
                // busy flag.
                if (!InstrumentBusy())
                {
                    // One-shot exchange; the reply text is split on '#' without stripping control
                    // characters first.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "1" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Five fields for this page; a sixth or later field is ignored.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.FracyfValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Frac134Value, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.FracR22Value, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    _main._guiDelegates.SetTextBox(_main.FracHCValue, split[3]);
                                }
                                if (split.Length > 4)
                                {
                                    _main._guiDelegates.SetTextBox(_main.FracGenValue, split[4]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Fraction Absorption values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting Reading XY page Values
        /// </summary>
        public void GetReadingXYFields()
        {
            try
            {
                // XY reading page refresh, code 2, filling up to six boxes by position.
                if (!InstrumentBusy())
                {
                    // A reply containing "Low BAT" is shown as a warning and fills no boxes.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "2" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Positions 0 to 5 map to the yf, 134, R22, HC, Gen and Air boxes in
                            // that order.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXYyfValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXY134Value, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXYR22Value, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXYHCValue, split[3]);
                                }
                                if (split.Length > 4)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXYGenValue, split[4]);
                                }
                                if (split.Length > 5)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ReadXYAirValue, split[5]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Reading XY values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting Reading 34a page Values
        /// </summary>
        public void GetReading34aFields()
        {
            try
            {
                // 34a reading page refresh, code 3, with the same six-field layout as the XY page.
                if (!InstrumentBusy())
                {
                    // The page code selects which set of values the reply carries; the split logic
                    // is identical for every page.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "3" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Up to six fields, placed in yf, 134a, R22, HC, Gen, Air order;
                            // missing trailing fields leave their boxes as they were.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34ayfValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34a134Value, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34aR22Value, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34aHCValue, split[3]);
                                }
                                if (split.Length > 4)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34aGenValue, split[4]);
                                }
                                if (split.Length > 5)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Read34AirValue, split[5]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Reading 34a values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting Raw Reading page Value
        /// </summary>
        public void GetRawReadingFields()
        {
            try
            {
                // Raw reading page refresh, code 4, filling up to eight boxes.
                if (!InstrumentBusy())
                {
                    // Single exchange; the result is used only if it is non-empty and contains no
                    // battery warning.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "4" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Eight fields in pairs for air, temperature, flow and battery, each
                            // with a first and second value.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawAirFirstValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawAirSecondValue, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawTempFirstValue, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    // Only the second temperature value gets a "°C" suffix; the
                                    // first is shown as received.
                                    _main._guiDelegates.SetTextBox(_main.RawTempSecondValue, split[3] + "°C");
                                }
                                if (split.Length > 4)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawFlowFirstValue, split[4]);
                                }
                                if (split.Length > 5)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawFlowSecondValue, split[5]);
                                }
                                if (split.Length > 6)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawBatteryFirstValue, split[6]);
                                }
                                if (split.Length > 7)
                                {
                                    _main._guiDelegates.SetTextBox(_main.RawBatterySecondValue, split[7]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Raw Reading Values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Getting Results page Value
        /// </summary>
        public void GetResultsFields()
        {
            try
            {
                // Results page refresh, code 5, filling up to eight boxes.
                if (!InstrumentBusy())
                {
                    // The reply is used as returned, with no stripping of control characters.
                    string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.Refresh_Prefix + "5" + CommandSet.Refresh_Postfix, true, 500, true);
                    if (returnString != string.Empty)
                    {
                        if (returnString.Contains("Low BAT"))
                        {
                            _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                        }
                        else
                        {
                            // Eight fields: four gas values, then air, temperature, flow and
                            // battery.
                            string[] split = returnString.Split(new char[] { '#' });
                            try
                            {
                                if (split.Length > 0)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ResultsyfValue, split[0]);
                                }
                                if (split.Length > 1)
                                {
                                    _main._guiDelegates.SetTextBox(_main.Results134Value, split[1]);
                                }
                                if (split.Length > 2)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ResultsR22Value, split[2]);
                                }
                                if (split.Length > 3)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ResultsHCValue, split[3]);
                                }
                                if (split.Length > 4)
                                {
                                    // Position 4 here is the air value, where the amplitude and
                                    // reading pages put the Gen value.
                                    _main._guiDelegates.SetTextBox(_main.ResultsAirValue, split[4]);
                                }
                                if (split.Length > 5)
                                {
                                    // The sixth field is shown as a temperature with "°C"
                                    // appended.
                                    _main._guiDelegates.SetTextBox(_main.ResultsTempValue, split[5] + "°C");
                                }
                                if (split.Length > 6)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ResultsFlowValue, split[6]);
                                }
                                if (split.Length > 7)
                                {
                                    _main._guiDelegates.SetTextBox(_main.ResultsBatteryValue, split[7]);
                                }
                            }
                            catch (IndexOutOfRangeException iValShexp)
                            {
                                _e_.pc("Exception: " + iValShexp.Message, Colors.Red);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Results Values Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Stopping the Diagnostic process
        /// </summary>
        public void StopDiagnostic()
        {
            try
            {
                // Local to this call only; the loop below ends through it on acknowledgement, low
                // battery or timeout.
                bool InExecution = true;
                // Runs only when MainWindow reports a connection and no command holds the busy
                // flag; unlike the other commands it never sets the busy flag itself.
                if (_main.InstrumentConncected && !InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    // Seconds; the stop request fails once the seconds part of the elapsed time
                    // exceeds 2, about 3 seconds after the write.
                    int processTimeOut = 2;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    _e_.pc("Instrument Reply: Stopping Diagnostic Process", Colors.Blue);
                    // The progress message is shown before the write, so it appears even if the
                    // instrument never answers.
                    _modbusPipe.Write_Serial_Port_Data(CommandSet.StopDiagnostic, false, 500, false);
                    while (InExecution)
                    {
                        // Byte-by-byte reads without sleeping; -1 means nothing arrived this pass.
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            // Only the raw ACK byte 0x06 confirms the stop; every other byte is
                            // gathered for the battery check.
                            if (retData == 0x06)
                            {
                                watch.Stop();
                                InstrumentBusyInAnotherProcess = false;
                                InExecution = false;
                                _e_.pc("Instrument Reply: Diagnostic Process Stopped", Colors.DarkCyan);
                                diagnosticStarted = false;
                            }
                            else
                            {
                                // Accumulated so "Low BAT" split over several reads is still
                                // found, case-insensitively.
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    watch.Stop();
                                    InstrumentBusyInAnotherProcess = false;
                                    InExecution = false;
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    diagnosticStarted = false;
                                }
                            }
                        }
                        // Compares the seconds part only, which is enough for a limit of a few
                        // seconds.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            watch.Stop();
                            // A timeout leaves diagnosticStarted true, so it still reads as
                            // running after a failed stop request.
                            diagnosticStarted = true;
                            InExecution = false;
                            _e_.pc("Instrument Reply: Failed to Stop Diagnostic at the moment.", Colors.Red);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Also clears the busy flag, which this method does not set.
                _e_.pc("Getting Configurations Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Calibrating the sensor with Calibration gas
        /// </summary>
        public void Span1(object diagnosticPageIndexObj)
        {
            // The object parameter is unboxed before the try, so anything other than a boxed int
            // throws out of the method; the catch covers only the exchange.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                // Span, pump, zero and filter-reset commands all share this body, differing only
                // in the postfix and the messages.
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // Set before the command text is chosen, so the refusal message names this
                    // span while it runs.
                    _sRunningProcess = "Span 1 Process operation";
                    _e_.pc("Instrument Reply : Span 1 Process Started", Colors.Blue);
                    // Page index 10 is sent as "A" and 11 as "B"; any other index goes as its
                    // decimal text, e.g. 3 gives Process_Prefix + "3" + Span_1_Postfix.
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Span_1_Postfix, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Span_1_Postfix, false, 500, false);
                    }
                    else
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Span_1_Postfix, false, 500, false);
                    }
                    while (InExecution)
                    {
                        // Polls one byte at a time until the ACK byte, accumulated battery text or
                        // the 5-second limit.
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            // Only the raw ACK byte 0x06 ends this successfully; no NAK is
                            // recognised, so a refusal ends only by timeout.
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Span 1 Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                // On success and on timeout the same diagnostic page is refreshed,
                                // so it shows whatever the instrument now reports.
                                _main.RefereshPage(diagnosticPageIndex);
                            }
                            else
                            {
                                resString += readData;
                                // The lowered accumulated text is searched, so the warning is
                                // found even when its letters arrive in separate reads.
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    // Low battery stops every refresh timer and returns without
                                    // refreshing the page, unlike the success and timeout paths.
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Seconds part compared with 5, so about 6 seconds without an ACK ends the
                        // span as failed.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Span 1 Process failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions also clear the busy flag and refresh the page, matching the timeout
                // path.
                _e_.pc("Process Span 1 Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);
            }
        }

        /// <summary>
        /// Calibrating the sensor with Calibration gas
        /// </summary>
        public void Span2(object diagnosticPageIndexObj)
        {
            // Same as Span1 except for Span_2_Postfix and the messages; the cast also runs before
            // the try.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Span 2 Process operation";
                    _e_.pc("Instrument Reply : Span 2 Process Started", Colors.Blue);
                    // Indexes 10 and 11 become "A" and "B" ahead of Span_2_Postfix; other indexes
                    // are sent as decimal text.
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Span_2_Postfix, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Span_2_Postfix, false, 500, false);
                    }
                    else
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Span_2_Postfix, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Span 2 Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                // The page is refreshed with the index the command was sent for,
                                // after the busy flag is cleared.
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // About 6 seconds without the ACK byte counts as failure and still
                        // refreshes the page.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Span 2 Process failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Process Span 2 Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Calibrating the sensor with Calibration gas
        /// </summary>
        public void Span3(object diagnosticPageIndexObj)
        {
            // Span 3 variant of the shared diagnostic exchange; the argument must be a boxed int.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Span 3 Process operation";
                    _e_.pc("Instrument Reply : Span 3 Process Started", Colors.Blue);
                    // Page-code mapping is the same as the other spans: 10 to "A", 11 to "B",
                    // otherwise the decimal digits, then Span_3_Postfix.
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Span_3_Postfix, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Span_3_Postfix, false, 500, false);
                    }
                    else
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Span_3_Postfix, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Span 3 Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Elapsed seconds part above 5 fails the span and refreshes the page.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Span 3 Process failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Process Span 3 Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Calibrating the sensor with Calibration gas
        /// </summary>
        public void Span4(object diagnosticPageIndexObj)
        {
            // Span 4 variant; only the postfix and messages differ from Span1.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Span 4 Process operation";
                    _e_.pc("Instrument Reply : Span 4 Process Started", Colors.Blue);
                    // 10 and 11 are sent as "A" and "B" in front of Span_4_Postfix; index 4 itself
                    // is sent as "4".
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Span_4_Postfix, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Span_4_Postfix, false, 500, false);
                    }
                    else
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Span_4_Postfix, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Span 4 Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Without an ACK byte within about 6 seconds the span is reported as
                        // failed and the page is refreshed.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Span 4 Process failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Process Span 4 Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Performing the Pump on Process
        /// </summary>
        public void PumpOn(object diagnosticPageIndexObj)
        {
            // Pump-on request for a diagnostic page; same byte-polling exchange and five-second
            // limit as the span commands.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Pump On Process operation";
                    _e_.pc("Instrument Reply : Pump On Process Started", Colors.Blue);
                    // The page code follows the same mapping, with Pump_ON appended instead of a
                    // span postfix.
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Pump_ON, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Pump_ON, false, 500, false);
                    }
                    else
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Pump_ON, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Pump On Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                // Refreshing the page after the ACK lets it reflect the pump's new
                                // state.
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    // Low battery halts every refresh timer before returning, so
                                    // pages stop polling the instrument.
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Pump On Process Failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Pump On Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Performing the Pump off Process
        /// </summary>
        public void PumpOff(object diagnosticPageIndexObj)
        {
            // Pump-off request; identical to PumpOn apart from Pump_OFF and the messages.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Pump Off Process operation";
                    _e_.pc("Instrument Reply : Pump Off Process Started ", Colors.Blue);
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Pump_OFF, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Pump_OFF, false, 500, false);
                    }
                    else
                    {
                        // Index other than 10 or 11 is sent as its decimal text before Pump_OFF.
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Pump_OFF, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Pump Off Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // The limit compares only the seconds part, about 6 seconds before failure
                        // is reported.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Pump Off Process failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Pump Off Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Performing the Zero ZeroDetector process
        /// </summary>
        public void ZeroDetector(object diagnosticPageIndexObj)
        {
            // Zero-detector request using the shared diagnostic exchange with the Zero_Detector
            // postfix.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Zero Detector Process operation";
                    _e_.pc("Instrument Reply : Zero Detector Process Started ", Colors.Blue);
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Zero_Detector, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Zero_Detector, false, 500, false);
                    }
                    else
                    {
                        // Pages 10 and 11 are sent as "A" and "B"; others as their number, then
                        // Zero_Detector.
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Zero_Detector, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Zero Detector Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // About 6 seconds without the ACK byte reports failure and refreshes the
                        // page.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Zero Detector Process Failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Zero Detector Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);
            }
        }

        /// <summary>
        /// Performing the Zero Oxygen Sensor Process
        /// </summary>
        public void ZeroOxygenSensor(object diagnosticPageIndexObj)
        {
            // Zero-oxygen-sensor request; same shape as the other diagnostic commands.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Zero Oxygen Sensor Process operation";
                    _e_.pc("Instrument Reply : Zero Oxygen Sensor Process Started ", Colors.Blue);
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Zero_Oxyegen_Sensor, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Zero_Oxyegen_Sensor, false, 500, false);
                    }
                    else
                    {
                        // The Zero_Oxyegen_Sensor postfix follows the page code, mapped as in the
                        // span commands.
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Zero_Oxyegen_Sensor, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Zero Oxygen Sensor Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Seconds part above 5 ends the request as failed, with a page refresh.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Zero Oxygen Sensor Process Failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Zero Oxygen Sensor Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);
            }
        }

        /// <summary>
        /// Performing Zero Span Sensor Process
        /// </summary>
        public void ZeroSpanSensor(object diagnosticPageIndexObj)
        {
            // Zero-span-sensor request; same shape as the other diagnostic commands.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    _sRunningProcess = "Zero Span Sensor Process operation";
                    _e_.pc("Instrument Reply : Zero Span Sensor Process Started ", Colors.Blue);
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Zero_Span_Sensor, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Zero_Span_Sensor, false, 500, false);
                    }
                    else
                    {
                        // Page code then Zero_Span_Sensor; 10 and 11 use the letters "A" and "B".
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Zero_Span_Sensor, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Zero Span Sensor Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Failure after about 6 seconds without the ACK byte, followed by a page
                        // refresh.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Zero Span Sensor Process Failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Zero Span Sensor Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// Performing Filter Was Replaced Process
        /// </summary>
        public void FilterReset(object diagnosticPageIndexObj)
        {
            // Filter-reset request from a diagnostic page, using the Filter_Reset postfix.
            int diagnosticPageIndex = (int)diagnosticPageIndexObj;
            try
            {
                if (!InstrumentBusy())
                {
                    string resString = string.Empty;
                    string readData = string.Empty;
                    int processTimeOut = 5;
                    int retData = 0;
                    watch = new Stopwatch();
                    watch.Start();
                    bool InExecution = true;
                    showResponseMultipleTimes = false;
                    InstrumentBusyInAnotherProcess = true;
                    showResponseMultipleTimes = false;
                    // This is the name InstrumentBusy shows while the reset runs.
                    _sRunningProcess = "Filter was Replaced  operation";
                    _e_.pc("Instrument Reply : Filter Reset Process Started ", Colors.Blue);
                    if (diagnosticPageIndex == 10)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "A" + CommandSet.Filter_Reset, false, 500, false);
                    }
                    else if (diagnosticPageIndex == 11)
                    {
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + "B" + CommandSet.Filter_Reset, false, 500, false);
                    }
                    else
                    {
                        // Index 10 and 11 use "A" and "B"; any other index is sent as decimal text
                        // before Filter_Reset.
                        _modbusPipe.Write_Serial_Port_Data(CommandSet.Process_Prefix + diagnosticPageIndex.ToString() + CommandSet.Filter_Reset, false, 500, false);
                    }
                    while (InExecution)
                    {
                        retData = _modbusPipe.Read_Serial_Port_By_Byte_Decimal();
                        if (retData != -1)
                        {
                            readData = char.ConvertFromUtf32(retData);
                            if (retData == 0x06)
                            {
                                _e_.pc("Instrument Reply : ACK", Colors.DarkCyan);
                                _e_.pc("Instrument Reply : Filter Reset Process Completed ", Colors.DarkCyan);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                                _main.RefereshPage(diagnosticPageIndex);

                            }
                            else
                            {
                                resString += readData;
                                if (resString.ToLower().Contains("low bat"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                    _main.stopAllRefreshTimers();
                                    return;
                                }
                            }
                        }
                        // Seconds part above 5 reports the reset as failed and refreshes the page.
                        if (watch.Elapsed.Seconds > processTimeOut)
                        {
                            _e_.pc("Exception : Timeout expired.", Colors.Red);
                            _e_.pc("Instrument Reply : Device is Not Responding.", Colors.DarkCyan);
                            _e_.pc("Instrument Reply : Filter Reset Process Failed", Colors.Red);
                            InExecution = false;
                            InstrumentBusyInAnotherProcess = false;
                            watch.Stop();
                            _main.RefereshPage(diagnosticPageIndex);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Filter Reset Process Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
                _main.RefereshPage(diagnosticPageIndex);

            }
        }

        /// <summary>
        /// take the Existing Configuratons from instrumnet
        /// </summary>
        public void GetConfigurations()
        {
            try
            {
                // Unlike most commands this first checks MainWindow's connection flag and shows
                // the not-connected and port messages instead of sending.
                if (_main.InstrumentConncected)
                {
                    // The busy check comes second, so a disconnected instrument is reported even
                    // while another command is marked busy.
                    if (!InstrumentBusy())
                    {
                        // Seconds; the whole record must arrive before the seconds part of the
                        // elapsed time exceeds 5, about 6 seconds.
                        int processTimeOut = 5;
                        watch = new Stopwatch();
                        watch.Start();
                        bool InExecution = true;
                        InstrumentBusyInAnotherProcess = true;
                        _sRunningProcess = "Get Configurations operation";
                        showResponseMultipleTimes = false;
                        // The reply is gathered by polling; the write's own return value is
                        // overwritten on the first pass.
                        string returnString = _modbusPipe.Write_Serial_Port_Data(CommandSet.READ_CONFIGURATION_SETTINGS, false, 500, false);
                        string readString = string.Empty;
                        while (InExecution)
                        {
                            Thread.Sleep(50);
                            returnString = _modbusPipe.Read_Serial_Port_By_ExistingData();
                            // An empty chunk changes nothing; only the timeout can end the loop
                            // while the record is still incomplete.
                            if (returnString != string.Empty)
                            {
                                // Chunks are appended, so the record may span many 50 ms passes.
                                readString += returnString;
                                // The battery check looks at the latest chunk only, not at the
                                // accumulated text.
                                if (returnString.Contains("Low BAT"))
                                {
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InstrumentBusyInAnotherProcess = false;
                                    InExecution = false;
                                    watch.Stop();
                                }
                                else
                                {
                                    // The record counts as complete once any character outside
                                    // U+0020..U+007F has arrived; split[0] is everything before
                                    // the first such character and the rest is ignored.
                                    string[] split = Regex.Split(readString, @"[^\u0020-\u007F]");
                                    // A single piece means no terminating control character yet,
                                    // so the loop keeps collecting.
                                    if (split.Length > 1)
                                    {
                                        InstrumentBusyInAnotherProcess = false;
                                        InExecution = false;
                                        watch.Stop();
                                        // Fields are '#'-separated; whitespace around each field
                                        // is trimmed as it is placed.
                                        string[] getSepratedString = split[0].Split(new char[] { '#' });
                                        // Fewer than 87 fields is treated as no saved
                                        // configuration. Fields are consumed strictly in order
                                        // through ++index, so every position must match the order
                                        // SetConfigurations builds, e.g. index 0 is the version
                                        // and index 13 the R1234yf calibration gas.
                                        if (getSepratedString.Length >= 87)
                                        {
                                            _e_.pc("Instrument Reply: Configurations are displayed", Colors.DarkCyan);
                                            int index = -1;
                                            // The version keeps leading spaces because only
                                            // TrimEnd is applied; every other field is trimmed on
                                            // both sides.
                                            _main._guiDelegates.SetTextBox(_main.Version_TextBox, getSepratedString[++index].TrimEnd());
                                            _main._guiDelegates.SetTextBox(_main.fsd1234yf_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.fsdR134a_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.fsdR22_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.fsdHC_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Zero1234yf_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Zero_R134a_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R22Zero_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.HCZero_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.yf1234_span_cal_temp_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R134a_span_cal_temp_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.yf1234_span_offset_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_span_offset_TextBox, getSepratedString[++index].Trim());
                                            // The calibration gas value fills both the display box
                                            // and the editable box; SetConfigurations reads the
                                            // editable one back.
                                            string s1234yfCal = getSepratedString[++index].Trim();
                                            _main._guiDelegates.SetTextBox(_main.yf1234_cal_gas_TextBox, s1234yfCal);
                                            _main._guiDelegates.SetTextBox(_main.yf1234_cal_gas_TextBox_edit, s1234yfCal);
                                            string sr134aCal = getSepratedString[++index].Trim();
                                            _main._guiDelegates.SetTextBox(_main.r134a_cal_gas_TextBox, sr134aCal);
                                            _main._guiDelegates.SetTextBox(_main.r134a_cal_gas_TextBox_edit, sr134aCal);
                                            _main._guiDelegates.SetTextBox(_main.yf1234_el_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_el_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r22_el_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.hc_el_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.yf1234_power_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_power_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r22_power_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.hc_power_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.oxygen_zero_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.oxygen_span_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.oxygen_default_span_value_TextBox, getSepratedString[++index].Trim());
                                            // The power-save field is a minute count that
                                            // GetPowerSaveTimeIndex turns into a combo index, e.g.
                                            // "30" to 1 and "0" to 3.
                                            _main._guiDelegates.SetComboBoxIndex(_main.power_save_time_value_comboBox, GetPowerSaveTimeIndex(getSepratedString[++index].Trim()));
                                            _main._guiDelegates.SetTextBox(_main.yf1234_calibiration_day_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.yf1234_calibiration_month_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.yf1234_calibiration_year_TextBox, getSepratedString[++index].Trim());
                                            // Each time value is stored raw in a field and shown
                                            // converted by DateTimeFromSeconds; a non-numeric
                                            // value parses to 0 and is converted from 0.
                                            double Value = 0;
                                            // Kept so SetConfigurations can resend the original
                                            // value rather than the converted display text.
                                            s_1234yf_Calibration_Time = getSepratedString[++index].Trim();
                                            double.TryParse(s_1234yf_Calibration_Time, out Value);
                                            _main._guiDelegates.SetTextBox(_main.yf1234_calibiration_time_TextBox, Automotive_Refrigerant_Config_Pro.Common.Conversions.DateTimeFromSeconds(Value));
                                            _main._guiDelegates.SetTextBox(_main.r134a_calibiration_day_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_calibiration_month_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_calibiration_year_TextBox, getSepratedString[++index].Trim());
                                            Value = 0;
                                            s_R134a_Calibration_Time = getSepratedString[++index].Trim();
                                            double.TryParse(s_R134a_Calibration_Time, out Value);
                                            _main._guiDelegates.SetTextBox(_main.r134a_calibiration_time_TextBox, Automotive_Refrigerant_Config_Pro.Common.Conversions.DateTimeFromSeconds(Value));
                                            Value = 0;
                                            s_Last_Startup_Time = getSepratedString[++index].Trim();
                                            double.TryParse(s_Last_Startup_Time, out Value);
                                            _main._guiDelegates.SetTextBox(_main.last_startup_time_TextBox, Automotive_Refrigerant_Config_Pro.Common.Conversions.DateTimeFromSeconds(Value));
                                            _main._guiDelegates.SetTextBox(_main.yf1234_span_pressure_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.r134a_span_pressure_TextBox, getSepratedString[++index].Trim());
                                            // A " seconds" suffix is added for display;
                                            // SetConfigurations removes "seconds" and trims before
                                            // sending.
                                            _main._guiDelegates.SetTextBox(_main.warm_up_time, getSepratedString[++index].Trim() + " seconds");
                                            // int.Parse throws on a non-numeric field, stopping
                                            // the fill part-way with the earlier boxes already
                                            // set; the outer catch reports it.
                                            _main._guiDelegates.SetComboBoxIndex(_main.date_format_comboBox, int.Parse(getSepratedString[++index].Trim()));
                                            _main._guiDelegates.SetComboBoxIndex(_main.analysis_format_comboBox, int.Parse(getSepratedString[++index].Trim()));
                                            _main._guiDelegates.SetComboBoxIndex(_main.printer_enable_comboBox, int.Parse(getSepratedString[++index].Trim()));
                                            // The language arrives as a short code such as "DEU",
                                            // lowercased and mapped to a combo index; unknown
                                            // codes select index 0.
                                            _main._guiDelegates.SetComboBoxIndex(_main.language_comboBox, GetLanguageindex(getSepratedString[++index].Trim()));
                                            _main._guiDelegates.SetTextBox(_main.ucname_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.ucfirmware_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.ucserial_number_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.ucpath_length_textbox, getSepratedString[++index].Trim());
                                            // A " months" suffix is added for display;
                                            // SetConfigurations strips "months" before sending.
                                            _main._guiDelegates.SetTextBox(_main.calibiration_period_textbox, getSepratedString[++index].Trim() + " months");
                                            _main._guiDelegates.SetTextBox(_main.filter_cycles_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.filter_counter_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.first_company_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.second_company_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.first_operator_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.second_operator_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.third_operator_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.uc_id_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Default_Amplitude_1234yf_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Default_Amplitude_R134a_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Default_Amplitude_R22_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Default_Amplitude_HC_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Calibration_Warning_Level_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Calibration_Fault_Level_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Oxygen_Span_Warning_Level_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Oxygen_Span_Fault_Level_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Gen_el_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Gen_power_value_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.GenZero_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Genfsd_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Default_Amplitude_Gen_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Oxygen_Sensor_Replacement_Day_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Oxygen_Sensor_Replacement_Month_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.Oxygen_Sensor_Replacement_Year_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.IR_Source_Replacement_Day_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.IR_Source_Replacement_Month_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.IR_Source_Replacement_Year_TextBox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R1234yf_XREF_134a_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R22_XREF_1234yf_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.HC_XREF_1234yf_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.GEN_XREF_1234yf_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R134a_XREF_1234yf_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.R22_XREF_134a_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.HC_XREF_134a_textbox, getSepratedString[++index].Trim());
                                            _main._guiDelegates.SetTextBox(_main.GEN_XREF_134a_textbox, getSepratedString[++index].Trim());
                                            // Both gas combos take the field as a direct index, so
                                            // a non-numeric field throws like the format combos.
                                            _main._guiDelegates.SetComboBoxIndex(_main.config_cmbGasTesting, int.Parse(getSepratedString[++index].Trim()));
                                            _main._guiDelegates.SetComboBoxIndex(_main.config_cmbPrimaryTestGas, int.Parse(getSepratedString[++index].Trim()));
                                            // A failed TryParse sets nProtocol to 0, so a
                                            // non-numeric protocol field shows as "USB"; values
                                            // other than 0 and 1 leave the box unchanged.
                                            int nProtocol = -1;
                                            int.TryParse(getSepratedString[++index].Trim(), out nProtocol);
                                            switch (nProtocol)
                                            {
                                                case 0:
                                                    _main._guiDelegates.SetTextBox(_main.Protocol_TextBox, "USB");
                                                    break;
                                                case 1:
                                                    _main._guiDelegates.SetTextBox(_main.Protocol_TextBox, "RS232");
                                                    break;
                                            }
                                            // Same rule for encryption: a non-numeric field shows
                                            // "OFF", and values other than 0 and 1 leave the box
                                            // as it was.
                                            int nEncryption = -1;
                                            int.TryParse(getSepratedString[++index].Trim(), out nEncryption);
                                            switch (nEncryption)
                                            {
                                                case 0:
                                                    _main._guiDelegates.SetTextBox(_main.Encryption_TextBox, "OFF");
                                                    break;
                                                case 1:
                                                    _main._guiDelegates.SetTextBox(_main.Encryption_TextBox, "ON");
                                                    break;
                                            }
                                            // The last consumed field; anything after it in the
                                            // record is ignored.
                                            _main._guiDelegates.SetTextBox(_main.Algorithm_textbox, getSepratedString[++index].Trim());
                                            // Enabled only on this path, after a record with
                                            // enough fields has been applied to the page.
                                            _main._guiDelegates.EnableButton(_main.set_config_button, true);
                                        }
                                        else
                                        {
                                            // The flag and watch were already cleared when the
                                            // record was detected; this branch only reports the
                                            // short record.
                                            _e_.pc("Instrument Reply: Failed to get Configurations. Device does not have saved Configurations please run System Restore command to get Configurations", Colors.Red);
                                            InstrumentBusyInAnotherProcess = false;
                                        }
                                    }
                                }
                            }
                            // The seconds part of the elapsed time is compared, so a slow record
                            // fails after about 6 seconds.
                            if (watch.Elapsed.Seconds > processTimeOut)
                            {
                                _e_.pc("Exception : Timeout expired.", Colors.Red);
                                _e_.pc("Instrument Reply: Failed to get Configurations.", Colors.Red);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                    }
                }
                else
                {
                    _e_.pc(ENG_US_Strings.INSTRUMENT_NOT_CONNECTED, Colors.Black);
                    _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, Colors.Black);
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Getting Configurations Failed due to Exception: " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        /// <summary>
        /// Set the Entered Configurations to Instrument
        /// </summary>
        public void SetConfigurations()
        {
            try
            {
                // Checks MainWindow's connection flag before the busy flag, as GetConfigurations
                // does.
                if (_main.InstrumentConncected)
                {
                    if (!InstrumentBusy())
                    {
                        // Holds the full '#'-separated record built from the page below.
                        string sSetConfig = "";
                        InstrumentBusyInAnotherProcess = true;
                        _sRunningProcess = "Set Configurations operation";
                        showResponseMultipleTimes = false;
                        string protocol = "";
                        string encryption = "";
                        // Maps the displayed protocol back to its digit; any other text, including
                        // a different letter case, leaves this field empty in the record.
                        switch (_main._guiDelegates.getTexBox(_main.Protocol_TextBox))
                        {
                            case "USB":
                                protocol = "0";
                                break;
                            case "RS232":
                                protocol = "1";
                                break;
                        }
                        // Same mapping for encryption: "OFF" to "0", "ON" to "1", anything else to
                        // an empty field.
                        switch (_main._guiDelegates.getTexBox(_main.Encryption_TextBox))
                        {
                            case "OFF":
                                encryption = "0";
                                break;
                            case "ON":
                                encryption = "1";
                                break;
                        }
                        // Built in exactly the field order GetConfigurations reads, each field
                        // followed by '#', including one after the algorithm. Display suffixes are
                        // removed again, combos become indexes or codes, and the three time values
                        // come from the raw strings kept by GetConfigurations rather than from the
                        // converted boxes.
                        sSetConfig = _main._guiDelegates.getTexBox(_main.Version_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.fsd1234yf_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.fsdR134a_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.fsdR22_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.fsdHC_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Zero1234yf_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Zero_R134a_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R22Zero_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.HCZero_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_span_cal_temp_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R134a_span_cal_temp_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_span_offset_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_span_offset_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_cal_gas_TextBox_edit) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_cal_gas_TextBox_edit) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_el_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_el_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r22_el_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.hc_el_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_power_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_power_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r22_power_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.hc_power_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.oxygen_zero_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.oxygen_span_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.oxygen_default_span_value_TextBox) + "#" +
                                                       GetPowerSaveTime(_main._guiDelegates.getComboBoxText(_main.power_save_time_value_comboBox)) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_calibiration_day_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_calibiration_month_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_calibiration_year_TextBox) + "#" +
                                                       s_1234yf_Calibration_Time + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_calibiration_day_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_calibiration_month_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_calibiration_year_TextBox) + "#" +
                                                       s_R134a_Calibration_Time + "#" +
                                                       s_Last_Startup_Time + "#" +
                                                       _main._guiDelegates.getTexBox(_main.yf1234_span_pressure_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.r134a_span_pressure_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.warm_up_time).Replace("seconds", "").Trim() + "#" +
                                                       _main._guiDelegates.GetComboBoxIndex(_main.date_format_comboBox).ToString() + "#" +
                                                       _main._guiDelegates.GetComboBoxIndex(_main.analysis_format_comboBox).ToString() + "#" +
                                                       _main._guiDelegates.GetComboBoxIndex(_main.printer_enable_comboBox).ToString() + "#" +
                                                       GetLanguageShortName(_main._guiDelegates.getComboBoxText(_main.language_comboBox)) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.ucname_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.ucfirmware_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.ucserial_number_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.ucpath_length_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.calibiration_period_textbox).Replace("months", "").Trim() + "#" +
                                                       _main._guiDelegates.getTexBox(_main.filter_cycles_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.filter_counter_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.first_company_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.second_company_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.first_operator_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.second_operator_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.third_operator_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.uc_id_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Default_Amplitude_1234yf_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Default_Amplitude_R134a_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Default_Amplitude_R22_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Default_Amplitude_HC_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Calibration_Warning_Level_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Calibration_Fault_Level_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Oxygen_Span_Warning_Level_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Oxygen_Span_Fault_Level_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Gen_el_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Gen_power_value_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.GenZero_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Genfsd_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Default_Amplitude_Gen_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Oxygen_Sensor_Replacement_Day_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Oxygen_Sensor_Replacement_Month_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.Oxygen_Sensor_Replacement_Year_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.IR_Source_Replacement_Day_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.IR_Source_Replacement_Month_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.IR_Source_Replacement_Year_TextBox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R1234yf_XREF_134a_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R22_XREF_1234yf_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.HC_XREF_1234yf_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.GEN_XREF_1234yf_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R134a_XREF_1234yf_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.R22_XREF_134a_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.HC_XREF_134a_textbox) + "#" +
                                                       _main._guiDelegates.getTexBox(_main.GEN_XREF_134a_textbox) + "#" +
                                                       _main._guiDelegates.GetComboBoxIndex(_main.config_cmbGasTesting).ToString() + "#" +
                                                       _main._guiDelegates.GetComboBoxIndex(_main.config_cmbPrimaryTestGas).ToString() + "#" +
                                                       protocol + "#" +
                                                       encryption + "#" + _main._guiDelegates.getTexBox(_main.Algorithm_textbox) + "#";

                        // The record is sent after a "#V" prefix; the reply is awaited by byte
                        // polling below rather than taken from this call.
                        string returnString = _modbusPipe.Write_Serial_Port_Data("#V" + sSetConfig, false, 500, false);
                        // Minutes, compared with >=, so the instrument has up to 5 minutes to
                        // answer.
                        int processTimeOut = 5;
                        watch = new Stopwatch();
                        watch.Start();
                        bool InExecution = true;
                        InstrumentBusyInAnotherProcess = true;
                        while (InExecution)
                        {
                            // Byte reads without sleep, stripped of control characters; only the
                            // ACK and NAK words or an exact "L" end the wait.
                            returnString = _modbusPipe.Read_Serial_Port_By_Byte();
                            returnString = Regex.Replace(returnString, @"[^\u0020-\u007F]", string.Empty);
                            if (returnString != string.Empty)
                            {
                                if (returnString.Contains("NAK"))
                                {
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Update Configurations Failed.", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();

                                }
                                else if (returnString.Contains("ACK"))
                                {
                                    // On acknowledgement the analysis-format combo index is used
                                    // as the protocol family: 0 selects SAE and 1 VDA, keeping
                                    // encryption on or off, and the result is written to the
                                    // Encryption setting.
                                    UpdateEncryptionProtocol(_main._guiDelegates.GetComboBoxIndex(_main.analysis_format_comboBox));
                                    _e_.pc("Instrument Reply : " + returnString, Colors.DarkCyan);
                                    _e_.pc("Update Configurations Passed.", Colors.Black);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                                else if (returnString == "L")
                                {
                                    // Low battery needs a read that is exactly "L"; no result is
                                    // reported for the configuration in that case.
                                    _e_.pc("Instrument Reply : Low Battery... Please Recharge Your Device.", Colors.DarkCyan);
                                    InExecution = false;
                                    InstrumentBusyInAnotherProcess = false;
                                    watch.Stop();
                                }
                            }
                            // Five whole minutes without an ending reply reports the update as
                            // failed.
                            if (watch.Elapsed.Minutes >= processTimeOut)
                            {
                                _e_.pc("Timeout Exception: Instrument is Not Replying...", Colors.Red);
                                _e_.pc("Update Configurations Failed...", Colors.Black);
                                InExecution = false;
                                InstrumentBusyInAnotherProcess = false;
                                watch.Stop();
                            }
                        }
                    }
                }
                else
                {
                    _e_.pc(ENG_US_Strings.INSTRUMENT_NOT_CONNECTED, Colors.Black);
                    _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, Colors.Black);
                }
            }
            catch (Exception exp)
            {
                _e_.pc("Setting Configurations Failed due to exception : " + exp.Message, Colors.Red);
                InstrumentBusyInAnotherProcess = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The only gate between commands: when the flag is set it reports the running process name
        /// and returns true so the caller skips its command. It does not set the flag; each caller
        /// does that itself after a false result.
        /// </summary>
        public bool InstrumentBusy()
        {
            // A plain field read, with no locking or waiting.
            if (InstrumentBusyInAnotherProcess)
            {
                _e_.pc("Instrument Reply : Please wait instrument performing " + _sRunningProcess, Colors.Red);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the instrument's three-letter language code, case-insensitively, to the language
        /// combo index; unknown codes give 0, the same as "eng".
        /// </summary>
        private int GetLanguageindex(string lang)
        {
            int nIndex = 0;
            // The code is lowercased first, so "DEU" and "deu" both give 1.
            switch (lang.ToLower())
            {
                case "eng":
                    nIndex = 0;
                    break;
                case "deu":
                    nIndex = 1;
                    break;
                case "fra":
                    nIndex = 2;
                    break;
                case "esp":
                    nIndex = 3;
                    break;
                case "ita":
                    nIndex = 4;
                    break;
                case "por":
                    nIndex = 5;
                    break;
            }

            return nIndex;
        }

        /// <summary>
        /// Maps the combo's full language name back to the upper-case code sent to the instrument;
        /// a name not listed gives an empty field in the configuration record.
        /// </summary>
        private string GetLanguageShortName(string lang)
        {
            string shortname = string.Empty;
            switch (lang.ToLower())
            {
                case "english":
                    shortname = "ENG";
                    break;
                case "deutsche":
                    shortname = "DEU";
                    break;
                case "francais":
                    shortname = "FRA";
                    break;
                case "espanol":
                    shortname = "ESP";
                    break;
                case "italiano":
                    shortname = "ITA";
                    break;
                case "portuguese":
                    shortname = "POR";
                    break;
            }
            return shortname;
        }

        /// <summary>
        /// Turns the minute count from the instrument into the power-save combo index: "15", "30",
        /// "60" and "0" map to 0 to 3, anything else to 0.
        /// </summary>
        private int GetPowerSaveTimeIndex(string time)
        {
            int nIndex = 0;
            switch (time.ToLower())
            {
                case "15":
                    nIndex = 0;
                    break;

                case "30":
                    nIndex = 1;
                    break;

                case "60":
                    nIndex = 2;
                    break;

                case "0":
                    nIndex = 3;
                    break;
            }

            return nIndex;
        }

        /// <summary>
        /// Inverse of GetPowerSaveTimeIndex for the combo text, e.g. "30 Minutes" gives "30" and
        /// "Disable" gives "0"; other text gives an empty field.
        /// </summary>
        private string GetPowerSaveTime(string lang)
        {
            string shortname = string.Empty;
            switch (lang.ToLower())
            {
                case "15 minutes":
                    shortname = "15";
                    break;

                case "30 minutes":
                    shortname = "30";
                    break;

                case "60 minutes":
                    shortname = "60";
                    break;

                case "disable":
                    shortname = "0";
                    break;
            }
            return shortname;
        }

        /// <summary>
        /// Restarts the given stopwatch from zero; the null test is on the shared watch field, and
        /// every caller here passes that same field.
        /// </summary>
        private void RestStopWatch(Stopwatch stopWatch)
        {
            if (watch != null)
            {
                // Stop, Reset, then Start clears the elapsed time and begins counting again, which
                // is how progress markers extend the calibration and analysis limits.
                stopWatch.Stop();
                stopWatch.Reset();
                stopWatch.Start();
            }
        }
        #endregion
    }
}
