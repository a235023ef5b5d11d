/*
 * A WPF configuration page that sits between its text and combo fields and the main window's
 * background configuration commands. On its first Loaded event it takes the GUI delegates and the
 * `_e_` object from the hosting MainWindow and fills the combo boxes. The clear handler empties
 * every field through those delegates. The get and set handlers first stop the main window's
 * refresh timers and check the connection, then run the matching `commandsEvents` method on a new
 * thread; set also validates the free-text fields beforehand. The other handlers block non-digit
 * typing and add or remove unit suffixes when a field gains or loses focus.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Automotive_Refrigerant_Config_Pro.UI.UserControls
{
    public partial class ConfigurationControl : UserControl
    {
        /// <summary>
        /// Borrowed from the main window on first load. Every field write in the clear handler goes
        /// through it rather than setting controls directly.
        /// </summary>
        private GUI_Delegates _guiDelegates;
        /// <summary>
        /// Null until the first Loaded event. It also serves as the flag that makes the loaded
        /// handler run its setup once.
        /// </summary>
        private MainWindow mainWindow;
        public Exhaust _e_;
        /// <summary>
        /// Holds only the most recently started worker. Each get or set click overwrites it with a
        /// new thread, and nothing here joins or checks the earlier one.
        /// </summary>
        private System.Threading.Thread SThread;

        public ConfigurationControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) 
        {
            // Loaded comes again each time the control's tab is shown; the combo boxes are filled
            // on the first, so the selections that GetConfigurations made stay.
            if (mainWindow != null)
            {
                return;
            }
            // The cast assumes the hosting window is a MainWindow; any other window type throws
            // InvalidCastException here. If the control has no window, the cast yields null and
            // the next line throws NullReferenceException.
            mainWindow = (MainWindow)Window.GetWindow(this);
            _guiDelegates = mainWindow._guiDelegates;
            _e_ = mainWindow._e_;
            PopulateComboboxFields();
        }

        /// <summary>
        /// Blanks every configuration field on the page and disables the set button. The combo
        /// boxes keep their ItemsSource lists, so only their displayed text is emptied.
        /// </summary>
        private void clear_config_event(object sender, RoutedEventArgs e)
        {
            // The set button is turned off before the fields are emptied, so a blank form cannot
            // be sent; nothing in this handler turns it back on.
            _guiDelegates.EnableButton(set_config_button, false);
            
            _guiDelegates.SetTextBox(Version_TextBox, string.Empty);
            
            _guiDelegates.SetTextBox(fsd1234yf_TextBox, string.Empty);
            _guiDelegates.SetTextBox(fsdR134a_TextBox, string.Empty);
            _guiDelegates.SetTextBox(fsdR22_TextBox, string.Empty);
            _guiDelegates.SetTextBox(fsdHC_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Zero1234yf_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Zero_R134a_TextBox, string.Empty);
            _guiDelegates.SetTextBox(R22Zero_TextBox, string.Empty);
            _guiDelegates.SetTextBox(HCZero_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_span_cal_temp_TextBox, string.Empty);
            _guiDelegates.SetTextBox(R134a_span_cal_temp_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_span_offset_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_span_offset_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_cal_gas_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_cal_gas_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_cal_gas_TextBox_edit, string.Empty);
            _guiDelegates.SetTextBox(r134a_cal_gas_TextBox_edit, string.Empty);
            _guiDelegates.SetTextBox(yf1234_el_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_el_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r22_el_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(hc_el_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_power_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_power_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r22_power_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(hc_power_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(oxygen_zero_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(oxygen_span_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(oxygen_default_span_value_TextBox, string.Empty);
            _guiDelegates.SetComboBoxText(power_save_time_value_comboBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_calibiration_day_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_calibiration_month_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_calibiration_year_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_calibiration_time_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_calibiration_day_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_calibiration_month_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_calibiration_year_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_calibiration_time_TextBox, string.Empty);
            _guiDelegates.SetTextBox(last_startup_time_TextBox, string.Empty);
            _guiDelegates.SetTextBox(yf1234_span_pressure_TextBox, string.Empty);
            _guiDelegates.SetTextBox(r134a_span_pressure_TextBox, string.Empty);
            _guiDelegates.SetComboBoxText(baude_rate_comboBox, string.Empty);
            _guiDelegates.SetTextBox(warm_up_time, string.Empty);
            _guiDelegates.SetComboBoxText(date_format_comboBox, string.Empty);
            _guiDelegates.SetComboBoxText(analysis_format_comboBox, string.Empty);
            _guiDelegates.SetComboBoxText(printer_enable_comboBox, string.Empty);
            _guiDelegates.SetComboBoxText(language_comboBox, string.Empty);
            
            // The fields from here on are the identity, maintenance, threshold, cross-reference
            // and protocol values. They are cleared the same way as the calibration fields above.
            _guiDelegates.SetTextBox(ucname_textbox, string.Empty);
            _guiDelegates.SetTextBox(ucfirmware_textbox, string.Empty);
            _guiDelegates.SetTextBox(ucserial_number_textbox, string.Empty);
            _guiDelegates.SetTextBox(ucpath_length_textbox, string.Empty);
            _guiDelegates.SetTextBox(calibiration_period_textbox, string.Empty);
            _guiDelegates.SetTextBox(filter_cycles_textbox, string.Empty);
            _guiDelegates.SetTextBox(filter_counter_textbox, string.Empty);
            _guiDelegates.SetTextBox(first_company_textbox, string.Empty);
            _guiDelegates.SetTextBox(second_company_textbox, string.Empty);
            _guiDelegates.SetTextBox(first_operator_textbox, string.Empty);
            _guiDelegates.SetTextBox(second_operator_textbox, string.Empty);
            _guiDelegates.SetTextBox(third_operator_textbox, string.Empty);
            _guiDelegates.SetTextBox(uc_id_textbox, string.Empty);
            _guiDelegates.SetTextBox(Oxygen_Span_Fault_Level_textbox, string.Empty);
            _guiDelegates.SetTextBox(Oxygen_Span_Warning_Level_textbox, string.Empty);
            _guiDelegates.SetTextBox(Calibration_Fault_Level_textbox, string.Empty);
            _guiDelegates.SetTextBox(Calibration_Warning_Level_textbox, string.Empty);
            _guiDelegates.SetTextBox(Default_Amplitude_HC_textbox, string.Empty);
            _guiDelegates.SetTextBox(Default_Amplitude_R22_textbox, string.Empty);
            _guiDelegates.SetTextBox(Default_Amplitude_R134a_textbox, string.Empty);
            _guiDelegates.SetTextBox(Default_Amplitude_1234yf_textbox, string.Empty);
            _guiDelegates.SetTextBox(Gen_el_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Gen_power_value_TextBox, string.Empty);
            _guiDelegates.SetTextBox(GenZero_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Genfsd_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Default_Amplitude_Gen_textbox, string.Empty);
            _guiDelegates.SetTextBox(Oxygen_Sensor_Replacement_Day_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Oxygen_Sensor_Replacement_Month_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Oxygen_Sensor_Replacement_Year_TextBox, string.Empty);
            _guiDelegates.SetTextBox(IR_Source_Replacement_Day_TextBox, string.Empty);
            _guiDelegates.SetTextBox(IR_Source_Replacement_Month_TextBox, string.Empty);
            _guiDelegates.SetTextBox(IR_Source_Replacement_Year_TextBox, string.Empty);
            _guiDelegates.SetTextBox(R1234yf_XREF_134a_textbox, string.Empty);
            _guiDelegates.SetTextBox(R22_XREF_1234yf_textbox, string.Empty);
            _guiDelegates.SetTextBox(HC_XREF_1234yf_textbox, string.Empty);
            _guiDelegates.SetTextBox(GEN_XREF_1234yf_textbox, string.Empty);
            _guiDelegates.SetTextBox(R134a_XREF_1234yf_textbox, string.Empty);
            _guiDelegates.SetTextBox(R22_XREF_134a_textbox, string.Empty);
            _guiDelegates.SetTextBox(HC_XREF_134a_textbox, string.Empty);
            _guiDelegates.SetTextBox(GEN_XREF_134a_textbox, string.Empty);
            _guiDelegates.SetComboBoxText(config_cmbGasTesting, string.Empty);
            _guiDelegates.SetComboBoxText(config_cmbPrimaryTestGas, string.Empty);
            _guiDelegates.SetTextBox(Protocol_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Encryption_TextBox, string.Empty);
            _guiDelegates.SetTextBox(Algorithm_textbox, string.Empty);
        }

        /// <summary>
        /// Starts reading the configuration from the instrument on a separate thread so the UI
        /// thread is not blocked while it runs.
        /// </summary>
        private void get_config_event(object sender, RoutedEventArgs e)
        {
            // The timers are stopped before the connection check, so they stay stopped even when
            // the handler returns early because nothing is connected.
            mainWindow.stopAllRefreshTimers();
            if (!mainWindow.InstrumentConncected)
            {
                _e_.pc(ENG_US_Strings.INSTRUMENT_NOT_CONNECTED, System.Windows.Media.Colors.Black);
                _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, System.Windows.Media.Colors.Black);
                return;
            }
            try
            {
                // The catch below only covers creating and starting the thread. An exception
                // thrown later inside GetConfigurations happens on the worker thread and is not
                // caught by this handler.
                SThread = new System.Threading.Thread(new System.Threading.ThreadStart(mainWindow.commandsEvents.GetConfigurations));
                SThread.Start();
            }
            catch (Exception ex)
            {
                _e_.pc(ENG_US_Strings.EXCEPTION_OCCURRED + ex.ToString(), System.Windows.Media.Colors.Red);
            }
        }

        /// <summary>
        /// Writes the configuration to the instrument on a separate thread, but only after the
        /// free-text fields pass validation.
        /// </summary>
        private void set_config_event(object sender, RoutedEventArgs e)
        {
            // Validation runs before the timers are stopped, so rejected input leaves the refresh
            // timers running and focuses the offending field.
            if (!ValidateConfigurationInputs())
            {
                return;
            }
            // From this point on the order matches the get handler: stop the timers, check the
            // connection, then start the worker thread.
            mainWindow.stopAllRefreshTimers();
            if (!mainWindow.InstrumentConncected)
            {
                _e_.pc(ENG_US_Strings.INSTRUMENT_NOT_CONNECTED, System.Windows.Media.Colors.Black);
                _e_.pc(ENG_US_Strings.CHCK_PORT_MSG, System.Windows.Media.Colors.Black);
                return;
            }
            try
            {
                SThread = new System.Threading.Thread(new System.Threading.ThreadStart(mainWindow.commandsEvents.SetConfigurations));
                SThread.Start();
            }
            catch (Exception ex)
            {
                _e_.pc(ENG_US_Strings.EXCEPTION_OCCURRED + ex.ToString(), System.Windows.Media.Colors.Red);
            }
        }

        /// <summary>
        /// Checks nine free-text fields in a fixed order: name, serial number, filter cycles, two
        /// company names, three operator names and ID. It stops at the first failure, sends a red
        /// message naming the field's label to `_e_.pc`, focuses that field and returns false.
        /// </summary>
        private bool ValidateConfigurationInputs()
        {
            // The pattern accepts letters, digits, plus, minus, slash, underscore, dot and
            // whitespace. Because of the `*`, an empty field also matches. For example, "AB-12/3"
            // passes, while "AB#12" fails on '#'.
            Regex regexAV9 = new Regex("^[a-zA-Z0-9+\\-/_.\\s]*$");
            Match matchAV9;

            matchAV9 = regexAV9.Match(ucname_textbox.Text);
            if (!matchAV9.Success)
            {
                // The `?.` means a label with null Content adds nothing to the message instead of
                // throwing.
                _e_.pc("Invalid " + config_lblName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                ucname_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(ucserial_number_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + config_lblSerialNumber.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                ucserial_number_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(filter_cycles_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblFilterCycles.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                filter_cycles_textbox.Focus();
                return false;
            }

            matchAV9 = regexAV9.Match(first_company_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblFirstCompanyName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                first_company_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(second_company_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblSecondCompanyName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                second_company_textbox.Focus();
                return false;
            }

            matchAV9 = regexAV9.Match(first_operator_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblFirstOperatorName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                first_operator_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(second_operator_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblSecondOperatorName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                second_operator_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(third_operator_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblThirdOperatorName.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                third_operator_textbox.Focus();
                return false;
            }
            matchAV9 = regexAV9.Match(uc_id_textbox.Text);
            if (!matchAV9.Success)
            {
                _e_.pc("Invalid " + Config_lblVechileID.Content?.ToString() + " value. Input should contains alphanumeric+-/.[space].", System.Windows.Media.Colors.Red);
                uc_id_textbox.Focus();
                return false;
            }
            // True means every checked field matched; the numeric and date fields are not checked
            // here.
            return true;
        }

        /// <summary>
        /// This handler and the similar PreviewTextInput handlers below reject a keystroke whenever
        /// the typed text contains any non-digit. Setting Handled to true cancels the input.
        /// </summary>
        private void Calibration_Warning_Level_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Typing "7" finds no match, so Handled is false and the digit is kept. Typing "."
            // matches, so Handled is true and the character is dropped.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Calibration_Fault_Level_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Oxygen_Span_Warning_Level_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Oxygen_Span_Fault_Level_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void filter_cycles_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Removes the " seconds" display suffix when the field gains focus, so the user edits only
        /// the number.
        /// </summary>
        private void warm_up_time_GotFocus(object sender, RoutedEventArgs e)
        {
            if (warm_up_time.Text.Contains("seconds"))
            {
                // Replace removes every "seconds" in the text and Trim drops the space left
                // behind. For example, "30 seconds" becomes "30".
                warm_up_time.Text = warm_up_time.Text.Replace("seconds", "").Trim();
            }
        }

        /// <summary>
        /// Adds the unit back when focus leaves, unless the field is empty. This relies on GotFocus
        /// having removed the suffix first; otherwise the unit would be appended twice.
        /// </summary>
        private void warm_up_time_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(warm_up_time.Text))
            {
                // Trimming first keeps exactly one space before the unit. For example, " 45 "
                // becomes "45 seconds".
                warm_up_time.Text = warm_up_time.Text.Trim() + " seconds";
            }
        }

        private void Algorithm_textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Binds each combo box to its fixed list in ComboBoxData. It is called only from the first
        /// Loaded event, so later returns to the tab do not reset the bindings or the current
        /// selections.
        /// </summary>
        private void PopulateComboboxFields()
        {
            date_format_comboBox.ItemsSource = ComboBoxData.DateFormatList;
            analysis_format_comboBox.ItemsSource = ComboBoxData.AnalysisFormatList;
            baude_rate_comboBox.ItemsSource = ComboBoxData.BaudRateList;
            printer_enable_comboBox.ItemsSource = ComboBoxData.DisableEnable;
            language_comboBox.ItemsSource = ComboBoxData.Language;
            power_save_time_value_comboBox.ItemsSource = ComboBoxData.PowerSaveTime;
            config_cmbPrimaryTestGas.ItemsSource = ComboBoxData.PrimaryGasTypes;
            config_cmbGasTesting.ItemsSource = ComboBoxData.ONOFF;
        }

        /// <summary>
        /// Works the same way as the warm-up field, using the " months" suffix instead. For
        /// example, "12 months" becomes "12" on focus and "12 months" again when focus leaves.
        /// </summary>
        private void calibiration_period_textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (calibiration_period_textbox.Text.Contains("months"))
            {
                calibiration_period_textbox.Text = calibiration_period_textbox.Text.Replace("months", "").Trim();
            }
        }

        /// <summary>
        /// An empty field stays empty, so the clear handler's blank value does not turn into "
        /// months".
        /// </summary>
        private void calibiration_period_textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(calibiration_period_textbox.Text))
            {
                calibiration_period_textbox.Text = calibiration_period_textbox.Text.Trim() + " months";
            }
        }

        private void ConfigurationSettings_TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
