/*
 * The app's main window, which App.xaml starts. It creates the app's classes in the order their
 * constructors need them and holds the controls and state that they reach through the window. Each
 * instrument command runs on a thread of its own once the refreshes are stopped, and while a
 * diagnostic page is shown a timer reads it about every second.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Automotive_Refrigerant_Config_Pro.Engine;
using Automotive_Refrigerant_Config_Pro.Properties;
using Automotive_Refrigerant_Config_Pro.Tools.CRC;
using Automotive_Refrigerant_Config_Pro.Tools.Firmware;
using Automotive_Refrigerant_Config_Pro.UI;
using DevExpress.Xpf.Core;

namespace Automotive_Refrigerant_Config_Pro
{
    public partial class MainWindow : ThemedWindow
    {
        public enum DeviceType
        {
            Referigerant_Instrument
        }

        private const int RefreshPeriod = 1000;

        /// <summary>
        /// The window's only device type; nothing in this class reads it.
        /// </summary>
        public DeviceType Selected_Device = DeviceType.Referigerant_Instrument;
        /// <summary>
        /// Each of these is created once in the constructor and stays for the window's lifetime.
        /// They are public so the classes that are given the window can reach one another through
        /// it.
        /// </summary>
        public AppSettings _app_settings;
        public Exhaust _e_;
        public GUI_Delegates _guiDelegates;
        public AESDecryption aesDecryption;
        public SerialEngine _engine;
        public CommandsEvents commandsEvents;
        public Firmware _portableFirmware;
        private CRCCalc _crcCalc;

        /// <summary>
        /// Connect sets this from its result, on the connect thread. Disconnect clears it.
        /// RunCommand and RefreshDiagnosticPage check it before touching the instrument.
        /// </summary>
        public bool InstrumentConncected;
        /// <summary>
        /// Mirrors the verbose check box; Verbose_Changed copies it into
        /// _app_settings.isVerboseMode as well.
        /// </summary>
        public bool isVerboseON;

        /// <summary>
        /// The readers of diagnostic pages 0 to 5, in the order of the Diagnostics tab's pages.
        /// </summary>
        private ThreadStart[] _diagnosticReaders;
        /// <summary>
        /// The index of the diagnostic page that is shown, or -1 while none is.
        /// </summary>
        private int _diagnosticPage = -1;
        /// <summary>
        /// A single System.Threading.Timer serves every diagnostic page. Its callback runs on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private Timer _refreshTimer;

        public MainWindow()
        {
            // The controls must exist before anything below reads them, and before the objects
            // that are given the window are created.
            InitializeComponent();
            _app_settings = new AppSettings();
            _e_ = new Exhaust(this);
            // GUI_Delegates is handed _e_, so _e_ has to be created on the line before it.
            _guiDelegates = new GUI_Delegates(this, _e_);
            aesDecryption = new AESDecryption();
            _engine = new SerialEngine(this);
            commandsEvents = new CommandsEvents(this);
            _portableFirmware = new Firmware(this);
            _crcCalc = new CRCCalc(this);

            // RefreshDiagnosticPage indexes this array directly with the Diagnostics tab's
            // SelectedIndex. The tab control must therefore have no more pages than this array has
            // readers, and in the same order. For example, page 3 runs GetReading34aFields.
            _diagnosticReaders = new ThreadStart[] { commandsEvents.GetAmplitudeFields, commandsEvents.GetFracAbsorpFields, commandsEvents.GetReadingXYFields, commandsEvents.GetReading34aFields, commandsEvents.GetRawReadingFields, commandsEvents.GetResultsFields };
            // The one-argument Timer constructor leaves the due time and period infinite, so
            // nothing fires until a Change call. The callback ignores its state and reads
            // _diagnosticPage at each tick, so a tab change takes effect at the next tick.
            _refreshTimer = new Timer(state => RefreshDiagnosticPage(_diagnosticPage));

            // The port list is taken once at startup; a port that appears later is not offered
            // until the window is created again.
            ComPortComboBox.ItemsSource = SerialPort.GetPortNames();
            ComPortComboBox.SelectedItem = Settings.Default.ComPort;
            BaudRateComboBox.ItemsSource = ComboBoxData.BaudRateList;
            BaudRateComboBox.SelectedItem = Settings.Default.BaudRate;
            ProtocolComboBox.ItemsSource = Enum.GetNames(typeof(Enums.ConnectionProtocol));
            // Connect saves the protocol as the index's text, for example "2". int.Parse turns it
            // back here, and text that is not a whole number throws.
            ProtocolComboBox.SelectedIndex = int.Parse(Settings.Default.Protocol);
            // Only a stored 1 selects the second format; any other value selects the first.
            VerboseFormatComboBox.SelectedIndex = Settings.Default.VerboseFormat == 1 ? 1 : 0;
            _guiDelegates.SetDatePickerText(SetDatePicker, DateTime.Today.ToShortDateString());
            // The time is written with the picker's own FormatString under the invariant culture.
            // This is the same layout that the picker's list uses and that SetDateTime_Click later
            // passes on as text.
            _guiDelegates.SetTimePickerText(SetTimePicker, DateTime.Now.ToString(SetTimePicker.FormatString, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gives the other classes the log control under the name they use.
        /// </summary>
        public LogWindow _outputlog_box => LogWindow;

        // The configuration control's fields, which CommandsEvents reads and fills through the window.
        public TextBox Version_TextBox => ConfigControl.Version_TextBox;
        public TextBox fsd1234yf_TextBox => ConfigControl.fsd1234yf_TextBox;
        public TextBox fsdR134a_TextBox => ConfigControl.fsdR134a_TextBox;
        public TextBox fsdR22_TextBox => ConfigControl.fsdR22_TextBox;
        public TextBox fsdHC_TextBox => ConfigControl.fsdHC_TextBox;
        public TextBox Zero1234yf_TextBox => ConfigControl.Zero1234yf_TextBox;
        public TextBox Zero_R134a_TextBox => ConfigControl.Zero_R134a_TextBox;
        public TextBox R22Zero_TextBox => ConfigControl.R22Zero_TextBox;
        public TextBox HCZero_TextBox => ConfigControl.HCZero_TextBox;
        public TextBox yf1234_span_cal_temp_TextBox => ConfigControl.yf1234_span_cal_temp_TextBox;
        public TextBox R134a_span_cal_temp_TextBox => ConfigControl.R134a_span_cal_temp_TextBox;
        public TextBox yf1234_span_offset_TextBox => ConfigControl.yf1234_span_offset_TextBox;
        public TextBox r134a_span_offset_TextBox => ConfigControl.r134a_span_offset_TextBox;
        public TextBox yf1234_cal_gas_TextBox => ConfigControl.yf1234_cal_gas_TextBox;
        public TextBox yf1234_cal_gas_TextBox_edit => ConfigControl.yf1234_cal_gas_TextBox_edit;
        public TextBox r134a_cal_gas_TextBox => ConfigControl.r134a_cal_gas_TextBox;
        public TextBox r134a_cal_gas_TextBox_edit => ConfigControl.r134a_cal_gas_TextBox_edit;
        public TextBox yf1234_el_value_TextBox => ConfigControl.yf1234_el_value_TextBox;
        public TextBox r134a_el_value_TextBox => ConfigControl.r134a_el_value_TextBox;
        public TextBox r22_el_value_TextBox => ConfigControl.r22_el_value_TextBox;
        public TextBox hc_el_value_TextBox => ConfigControl.hc_el_value_TextBox;
        public TextBox yf1234_power_value_TextBox => ConfigControl.yf1234_power_value_TextBox;
        public TextBox r134a_power_value_TextBox => ConfigControl.r134a_power_value_TextBox;
        public TextBox r22_power_value_TextBox => ConfigControl.r22_power_value_TextBox;
        public TextBox hc_power_value_TextBox => ConfigControl.hc_power_value_TextBox;
        public TextBox oxygen_zero_value_TextBox => ConfigControl.oxygen_zero_value_TextBox;
        public TextBox oxygen_span_value_TextBox => ConfigControl.oxygen_span_value_TextBox;
        public TextBox oxygen_default_span_value_TextBox => ConfigControl.oxygen_default_span_value_TextBox;
        public ComboBox power_save_time_value_comboBox => ConfigControl.power_save_time_value_comboBox;
        public TextBox yf1234_calibiration_day_TextBox => ConfigControl.yf1234_calibiration_day_TextBox;
        public TextBox yf1234_calibiration_month_TextBox => ConfigControl.yf1234_calibiration_month_TextBox;
        public TextBox yf1234_calibiration_year_TextBox => ConfigControl.yf1234_calibiration_year_TextBox;
        public TextBox yf1234_calibiration_time_TextBox => ConfigControl.yf1234_calibiration_time_TextBox;
        public TextBox r134a_calibiration_day_TextBox => ConfigControl.r134a_calibiration_day_TextBox;
        public TextBox r134a_calibiration_month_TextBox => ConfigControl.r134a_calibiration_month_TextBox;
        public TextBox r134a_calibiration_year_TextBox => ConfigControl.r134a_calibiration_year_TextBox;
        public TextBox r134a_calibiration_time_TextBox => ConfigControl.r134a_calibiration_time_TextBox;
        public TextBox last_startup_time_TextBox => ConfigControl.last_startup_time_TextBox;
        public TextBox yf1234_span_pressure_TextBox => ConfigControl.yf1234_span_pressure_TextBox;
        public TextBox r134a_span_pressure_TextBox => ConfigControl.r134a_span_pressure_TextBox;
        public TextBox warm_up_time => ConfigControl.warm_up_time;
        public ComboBox date_format_comboBox => ConfigControl.date_format_comboBox;
        public ComboBox analysis_format_comboBox => ConfigControl.analysis_format_comboBox;
        public ComboBox printer_enable_comboBox => ConfigControl.printer_enable_comboBox;
        public ComboBox language_comboBox => ConfigControl.language_comboBox;
        public TextBox ucname_textbox => ConfigControl.ucname_textbox;
        public TextBox ucfirmware_textbox => ConfigControl.ucfirmware_textbox;
        public TextBox ucserial_number_textbox => ConfigControl.ucserial_number_textbox;
        public TextBox ucpath_length_textbox => ConfigControl.ucpath_length_textbox;
        public TextBox calibiration_period_textbox => ConfigControl.calibiration_period_textbox;
        public TextBox filter_cycles_textbox => ConfigControl.filter_cycles_textbox;
        public TextBox filter_counter_textbox => ConfigControl.filter_counter_textbox;
        public TextBox first_company_textbox => ConfigControl.first_company_textbox;
        public TextBox second_company_textbox => ConfigControl.second_company_textbox;
        public TextBox first_operator_textbox => ConfigControl.first_operator_textbox;
        public TextBox second_operator_textbox => ConfigControl.second_operator_textbox;
        public TextBox third_operator_textbox => ConfigControl.third_operator_textbox;
        public TextBox uc_id_textbox => ConfigControl.uc_id_textbox;
        public TextBox Default_Amplitude_1234yf_textbox => ConfigControl.Default_Amplitude_1234yf_textbox;
        public TextBox Default_Amplitude_R134a_textbox => ConfigControl.Default_Amplitude_R134a_textbox;
        public TextBox Default_Amplitude_R22_textbox => ConfigControl.Default_Amplitude_R22_textbox;
        public TextBox Default_Amplitude_HC_textbox => ConfigControl.Default_Amplitude_HC_textbox;
        public TextBox Calibration_Warning_Level_textbox => ConfigControl.Calibration_Warning_Level_textbox;
        public TextBox Calibration_Fault_Level_textbox => ConfigControl.Calibration_Fault_Level_textbox;
        public TextBox Oxygen_Span_Warning_Level_textbox => ConfigControl.Oxygen_Span_Warning_Level_textbox;
        public TextBox Oxygen_Span_Fault_Level_textbox => ConfigControl.Oxygen_Span_Fault_Level_textbox;
        public TextBox Gen_el_value_TextBox => ConfigControl.Gen_el_value_TextBox;
        public TextBox Gen_power_value_TextBox => ConfigControl.Gen_power_value_TextBox;
        public TextBox GenZero_TextBox => ConfigControl.GenZero_TextBox;
        public TextBox Genfsd_TextBox => ConfigControl.Genfsd_TextBox;
        public TextBox Default_Amplitude_Gen_textbox => ConfigControl.Default_Amplitude_Gen_textbox;
        public TextBox Oxygen_Sensor_Replacement_Day_TextBox => ConfigControl.Oxygen_Sensor_Replacement_Day_TextBox;
        public TextBox Oxygen_Sensor_Replacement_Month_TextBox => ConfigControl.Oxygen_Sensor_Replacement_Month_TextBox;
        public TextBox Oxygen_Sensor_Replacement_Year_TextBox => ConfigControl.Oxygen_Sensor_Replacement_Year_TextBox;
        public TextBox IR_Source_Replacement_Day_TextBox => ConfigControl.IR_Source_Replacement_Day_TextBox;
        public TextBox IR_Source_Replacement_Month_TextBox => ConfigControl.IR_Source_Replacement_Month_TextBox;
        public TextBox IR_Source_Replacement_Year_TextBox => ConfigControl.IR_Source_Replacement_Year_TextBox;
        public TextBox R1234yf_XREF_134a_textbox => ConfigControl.R1234yf_XREF_134a_textbox;
        public TextBox R22_XREF_1234yf_textbox => ConfigControl.R22_XREF_1234yf_textbox;
        public TextBox HC_XREF_1234yf_textbox => ConfigControl.HC_XREF_1234yf_textbox;
        public TextBox GEN_XREF_1234yf_textbox => ConfigControl.GEN_XREF_1234yf_textbox;
        public TextBox R134a_XREF_1234yf_textbox => ConfigControl.R134a_XREF_1234yf_textbox;
        public TextBox R22_XREF_134a_textbox => ConfigControl.R22_XREF_134a_textbox;
        public TextBox HC_XREF_134a_textbox => ConfigControl.HC_XREF_134a_textbox;
        public TextBox GEN_XREF_134a_textbox => ConfigControl.GEN_XREF_134a_textbox;
        public ComboBox config_cmbGasTesting => ConfigControl.config_cmbGasTesting;
        public ComboBox config_cmbPrimaryTestGas => ConfigControl.config_cmbPrimaryTestGas;
        public TextBox Protocol_TextBox => ConfigControl.Protocol_TextBox;
        public TextBox Encryption_TextBox => ConfigControl.Encryption_TextBox;
        public TextBox Algorithm_textbox => ConfigControl.Algorithm_textbox;
        public Button set_config_button => ConfigControl.set_config_button;

        /// <summary>
        /// Saves the chosen port, baud rate and protocol, which SystemRestore reconnects with, and
        /// connects. It reads the window through _guiDelegates, since the firmware job calls it
        /// from its own thread.
        /// </summary>
        public bool Connect()
        {
            string port = _guiDelegates.getComboBoxText(ComPortComboBox);
            int baudRate;
            // If the baud text is not a number, TryParse leaves baudRate at 0. That 0 is then
            // saved and passed to the connection as it is.
            int.TryParse(_guiDelegates.getComboBoxText(BaudRateComboBox), out baudRate);
            Settings.Default.ComPort = port;
            Settings.Default.BaudRate = baudRate;
            // The index is stored, not the name, which is the form the constructor's int.Parse
            // expects.
            Settings.Default.Protocol = _guiDelegates.GetComboBoxIndex(ProtocolComboBox).ToString();
            // The choice is saved before the connection is tried, so it is kept whether or not the
            // connection succeeds.
            Settings.Default.Save();
            _app_settings.Intrument_Com_Port = port;
            // A failed attempt stores false, which clears a flag left over from an earlier
            // connection.
            InstrumentConncected = commandsEvents.Connect(port, baudRate);
            return InstrumentConncected;
        }

        public bool Disconnect(bool showMessage)
        {
            // Stopping the timer first means no new timed read starts on a port that is about to
            // close. A read that is already running is not waited for.
            stopAllRefreshTimers();
            bool disconnected = commandsEvents.Disconnect();
            // Cleared whatever Disconnect reports, so RunCommand refuses commands from here on
            // even if the close failed.
            InstrumentConncected = false;
            if (showMessage)
            {
                _e_.pc("Instrument Disconnected.", Colors.Black);
            }
            return disconnected;
        }

        public void stopAllRefreshTimers()
        {
            // Setting both due time and period to Timeout.Infinite suspends the timer without
            // disposing it. The same timer is started again later by another Change call.
            _refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// A diagnostic process calls this from its own thread when it ends: the page is read once,
        /// and its refresh goes on while it is still shown.
        /// </summary>
        public void RefereshPage(int page)
        {
            // The read runs on the caller's thread and is skipped if a timed read is still running
            // or page is -1.
            RefreshDiagnosticPage(page);
            // If the user moved to another page, or left the tab, while the process ran, the timer
            // is left alone. For example, with a process started on page 2 and page 4 now shown,
            // page 2 is read once and nothing more. The new tab's own SelectionChanged already
            // restarted the timer for page 4.
            if (page == _diagnosticPage)
            {
                // The due time is a full period rather than 0 because the page was just read
                // above.
                _refreshTimer.Change(RefreshPeriod, RefreshPeriod);
            }
        }

        /// <summary>
        /// Called when a firmware run ends, however it ends; leaves the window ready for another run.
        /// </summary>
        public void StopAllThreads()
        {
            stopAllRefreshTimers();
            // Undoes the disabling that Program_Click does when a run starts.
            _guiDelegates.EnableButton(FirmwareProgramButton, true);
        }

        /// <summary>
        /// Reads a diagnostic page into its boxes while the instrument is connected; a read does
        /// not start while the previous one still runs.
        /// </summary>
        private void RefreshDiagnosticPage(int page)
        {
            // The lock makes the check and the setting of RefreshingDiagnosticPage one step, for
            // the timer thread and a process thread calling RefereshPage at once. The read itself
            // runs outside the lock, so a slow reply holds no other caller.
            lock (_diagnosticReaders)
            {
                // page is -1 when the timer fires after the Diagnostics tab was left, or when a
                // process ran with no page shown.
                if (page < 0 || !InstrumentConncected || commandsEvents.RefreshingDiagnosticPage)
                {
                    return;
                }
                commandsEvents.RefreshingDiagnosticPage = true;
            }
            _diagnosticReaders[page]();
            // Cleared only after the reader returns; until then every other call returns at the
            // check above.
            commandsEvents.RefreshingDiagnosticPage = false;
        }

        /// <summary>
        /// Stops the refreshes and, when the instrument is connected, runs command on a thread of
        /// its own, as the configuration control does. Returns whether it started.
        /// </summary>
        private bool RunCommand(ThreadStart command)
        {
            // Timed reads stop even when the command is refused. They only start again through
            // RefereshPage, a tab change or a successful connect.
            stopAllRefreshTimers();
            if (!InstrumentConncected)
            {
                _e_.pc(ENG_US_Strings.INSTRUMENT_NOT_CONNECTED, Colors.Black);
                _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, Colors.Black);
                return false;
            }
            // As a background thread it does not keep the process alive when the window closes.
            new Thread(command) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// Runs a diagnostic process on the page that is shown.
        /// </summary>
        private void RunProcess(ParameterizedThreadStart process)
        {
            // The page is taken at click time, so the process gets the page shown then even if the
            // tab changes before its thread runs. With no page shown it gets -1.
            int page = _diagnosticPage;
            RunCommand(() => process(page));
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the combo boxes and inner tabs below bubble up to here too.
            if (e.OriginalSource != MainTabControl && e.OriginalSource != DiagnosticsTabControl)
            {
                return;
            }
            // The timer is stopped before _diagnosticPage changes. It then restarts only for a
            // page that is shown.
            stopAllRefreshTimers();
            // Only the inner tab's index counts, and only while the Diagnostics tab itself is
            // selected. For example, its first page gives 0, and any other main tab gives -1.
            _diagnosticPage = DiagnosticsTab.IsSelected ? DiagnosticsTabControl.SelectedIndex : -1;
            if (_diagnosticPage >= 0)
            {
                // A due time of 0 reads the new page at once, then every RefreshPeriod
                // milliseconds.
                _refreshTimer.Change(0, RefreshPeriod);
            }
        }

        /// <summary>
        /// Connects on a thread of its own; a diagnostic page that is shown starts refreshing
        /// once the instrument is connected.
        /// </summary>
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Connect runs off the UI thread. The timer restarts only if the connection succeeds
            // and a diagnostic page is shown at that moment.
            new Thread(() =>
            {
                if (Connect() && _diagnosticPage >= 0)
                {
                    _refreshTimer.Change(0, RefreshPeriod);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Passes true so the log reports the disconnection.
        /// </summary>
        private void Disconnect_Click(object sender, RoutedEventArgs e) => Disconnect(true);

        private void Verbose_Changed(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing with true treats the indeterminate state as
            // off.
            isVerboseON = VerboseCheckBox.IsChecked == true;
            _app_settings.isVerboseMode = isVerboseON;
        }

        private void VerboseFormat_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Only changes the settings in memory. They are written to disk when Connect or
            // Window_Closing calls Save.
            Settings.Default.VerboseFormat = VerboseFormatComboBox.SelectedIndex;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The timer is stopped so no refresh starts while the window closes. Save keeps
            // settings changed since the last connect, such as the verbose format.
            stopAllRefreshTimers();
            Settings.Default.Save();
        }

        /// <summary>
        /// Each of these hands its command to RunCommand and ignores whether it started.
        /// </summary>
        private void GetDeviceName_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.GetDeviceName);
        private void GetSoftwareRev_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.GetSoftwareRev);
        private void GetSerielNumber_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.GetSerielNumber);
        private void CalibrationProcessYFZeroing_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.CalibrationProcessYFZeroing);
        private void Calibration4aZeroing_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.Calibration4aZeroing);
        private void CalibrationProcessYF_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.CalibrationProcessYF);
        private void Calibration4a_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.Calibration4a);
        private void AckAirSens_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.AckAirSens);
        private void AirSensorReplaced_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.AirSensorReplaced);
        private void RepAirSens_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.RepAirSens);
        private void FilterReplacedCMD_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.FilterReplacedCMD);
        private void IRSourceReplace_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.IRSourceReplace);
        private void SystemCheckCMD_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.SystemCheckCMD);
        private void SystemBackup_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.SystemBackup);
        private void RestoreBackup_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.RestoreBackup);
        private void SystemRestore_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.SystemRestore);
        private void XONHandShake_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.XONHandShake);
        private void XOFFHandShake_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.XOFFHandShake);
        private void StopDiagnostic_Click(object sender, RoutedEventArgs e) => RunCommand(commandsEvents.StopDiagnostic);

        /// <summary>
        /// Waits for at least one AES block of reply, as hex text.
        /// </summary>
        private void AnalyseSample_Click(object sender, RoutedEventArgs e) => RunCommand(() => commandsEvents.AnalyseSample(32, commandsEvents.encryptionType));
        /// <summary>
        /// The lambda reads encryptionType when the thread runs, not at the click, so it gets the
        /// value current at that moment. The same holds in AnalyseSample_Click.
        /// </summary>
        private void RequestLast5Tests_Click(object sender, RoutedEventArgs e) => RunCommand(() => commandsEvents.RequestLast5Tests(commandsEvents.encryptionType));

        private void SetDateTime_Click(object sender, RoutedEventArgs e)
        {
            // Both picker values are read here, on the UI thread, before the command thread
            // starts. With no date picked, today's date is sent.
            DateTime date = SetDatePicker.Value ?? DateTime.Today;
            // The text is passed on as typed or picked, in the picker's FormatString layout; it is
            // not parsed here.
            string time = SetTimePicker.Text;
            RunCommand(() => commandsEvents.SetDateTime(date, time));
        }

        /// <summary>
        /// Each process gets the page shown at the click, through RunProcess.
        /// </summary>
        private void Span1_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.Span1);
        private void Span2_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.Span2);
        private void Span3_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.Span3);
        private void Span4_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.Span4);
        private void PumpOn_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.PumpOn);
        private void PumpOff_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.PumpOff);
        private void ZeroDetector_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.ZeroDetector);
        private void ZeroOxygenSensor_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.ZeroOxygenSensor);
        private void ZeroSpanSensor_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.ZeroSpanSensor);
        private void FilterReset_Click(object sender, RoutedEventArgs e) => RunProcess(commandsEvents.FilterReset);

        private void Program_Click(object sender, RoutedEventArgs e)
        {
            // The firmware pane is cleared even when the run is then refused for want of a
            // connection.
            _guiDelegates.ClearFirmwareRTB();
            // The button is disabled only if the thread started, and StopAllThreads enables it
            // again when the run ends.
            if (RunCommand(_portableFirmware.FirmwareDownload))
            {
                FirmwareProgramButton.IsEnabled = false;
            }
        }

        private void CalculateCRC_Click(object sender, RoutedEventArgs e)
        {
            // The CRC runs on the UI thread and not through RunCommand. It needs no connection and
            // does not stop the diagnostic refreshes.
            _guiDelegates.ClearCRCRTB();
            _crcCalc.CRC();
        }
    }
}
