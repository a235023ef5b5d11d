/*
 * Moves reads and writes of WPF and DevExpress controls onto the thread that owns each control, so
 * worker threads can update the main window safely. Every method follows one pattern: it asks the
 * control's Dispatcher whether the current thread has access, and if not it calls itself again
 * through Dispatcher.Invoke, so the second, nested call runs on the UI thread and takes the branch
 * that touches the control. Invoke is synchronous, so the calling thread waits until the UI work
 * is done, and getters hand their value back through Invoke's object result. Most methods catch
 * every exception and pass it to _exhaust.exhaust_pipe_big, while the two rich-text clear methods
 * use the main window's _e_ instead. On failure, getters return a fallback value: "", false or -1.
 * Several methods work on fixed controls reached through the stored main window, such as the
 * firmware and CRC rich text boxes, the firmware progress bar and the log window's output box.
 */
using DevExpress.Xpf.Bars;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Automotive_Refrigerant_Config_Pro.UI
{
    public class GUI_Delegates
    {
        /// <summary>
        /// Error sink for most catch blocks here; each call passes a short prefix message and the
        /// caught exception to exhaust_pipe_big.
        /// </summary>
        private readonly Exhaust _exhaust;
        /// <summary>
        /// Main window that owns the fixed controls used by the parameterless methods; its _e_
        /// member is also the error sink for ClearFirmwareRTB and ClearCRCRTB.
        /// </summary>
        private readonly MainWindow _m;
        public GUI_Delegates(MainWindow MainForm, Exhaust exhaust)
        {
            _exhaust = exhaust;
            _m = MainForm;
        }

        int dropsize = 256000;

        /// <summary>
        /// Empties the firmware rich text box by removing every block from its FlowDocument, so
        /// later updateFirmwareInfo_textbox calls start from an empty document.
        /// </summary>
        public void ClearFirmwareRTB()
        {
            try
            {
                if (!_m.FirmwareInfo_RTB.Dispatcher.CheckAccess())
                {
                    // The nested call runs on the UI thread, where CheckAccess is true, so it
                    // reaches the Clear branch; the calling thread blocks until it finishes.
                    _m.FirmwareInfo_RTB.Dispatcher.Invoke(new ClearFirmwareRTB_Delegate(ClearFirmwareRTB));
                }
                else
                {
                    _m.FirmwareInfo_RTB.Document.Blocks.Clear();
                }
            }
            catch (Exception ex) { _m._e_.exhaust_pipe_big(ENG_US_Strings.EXCEPTION_OCCURRED, ex); }
        }

        /// <summary>
        /// Sets the firmware progress bar to val and resets it once the bar is full; safe to call
        /// from any thread.
        /// </summary>
        public void FirmwareProgress(int val)
        {
            try
            {

                if (!_m.FirmwareProgressBar.Dispatcher.CheckAccess())
                {
                    _m.FirmwareProgressBar.Dispatcher.Invoke(new UpdateProgressBar_Delegate(FirmwareProgress), new object[] { val });
                }
                else
                {
                    _m.FirmwareProgressBar.Value = val;
                    // Completion is detected only by exact equality with Maximum: with Maximum
                    // 100, val 100 sets Value to 0 and hides the bar, while val 99 leaves it
                    // showing 99. A val of 120 is coerced to 100 by the control, but the test
                    // compares val, so the bar stays full and visible.
                    if (_m.FirmwareProgressBar.Maximum == val)
                    {
                        _m.FirmwareProgressBar.Value = 0;
                        // This call is already on the UI thread, so ShowProgressbarAtwill takes
                        // its direct branch instead of re-invoking.
                        ShowProgressbarAtwill(false);
                    }
                }
            }
            catch (Exception e)
            {
                _exhaust.exhaust_pipe_big("Progress Bar Error :" + ENG_US_Strings.EXCEPTION_OCCURRED, e);
            }
        }
        /// <summary>
        /// Shows or hides the firmware progress bar; hiding uses Hidden rather than Collapsed, so
        /// the bar keeps its layout space and nearby controls do not shift.
        /// </summary>
        public void ShowProgressbarAtwill(bool show)
        {
            try
            {

                if (!_m.FirmwareProgressBar.Dispatcher.CheckAccess())
                {
                    _m.FirmwareProgressBar.Dispatcher.Invoke(new HideProgressBar_Delegate(ShowProgressbarAtwill), new object[] { show });
                }
                else
                {
                    if (show)
                    {
                        _m.FirmwareProgressBar.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        _m.FirmwareProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }

                }
            }

            catch (Exception ex)
            {
                // Two log entries are written: a fixed message first, then the exception details.
                _exhaust.exhaust_pipe("Error Occurred While Setting Progress Bar!");
                _exhaust.exhaust_pipe_big(ENG_US_Strings.EXCEPTION_OCCURRED, ex);
            }

        }
        /// <summary>
        /// Scrolls the log window's output rich text box to its end so the newest text is in view;
        /// the caret position is not changed.
        /// </summary>
        public void bringToCaret()
        {
            try
            {
                if (!_m.LogWindow._OutputRichText.Dispatcher.CheckAccess())
                {
                    _m.LogWindow._OutputRichText.Dispatcher.Invoke(new SetLogBoxCaret_Delegate(bringToCaret));
                }
                else
                {
                    _m.LogWindow._OutputRichText.ScrollToEnd();
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Enables or disables a button from any thread; the EnableBarButton, EnableTextBox,
        /// EnableTabControl and EnableCheckBox methods below follow the same pattern for other
        /// control types.
        /// </summary>
        public void EnableButton(Button btn, bool Enable)
        {
            try
            {
                if (!btn.Dispatcher.CheckAccess())
                {
                    // The argument array is matched to the delegate's parameters at run time, so
                    // its order must be control first, flag second; a mismatch throws inside
                    // Invoke and ends up in the catch below.
                    btn.Dispatcher.Invoke(new EnableButton_Delegate(EnableButton), new object[] { btn, Enable });
                }
                else
                {
                    btn.IsEnabled = Enable;
                }
            }
            catch (System.Exception ex) { _exhaust.exhaust_pipe_big(ENG_US_Strings.EXCEPTION_OCCURRED, ex); }
        }

        /// <summary>
        /// Same pattern for a DevExpress ribbon or bar button, which has its own Dispatcher like
        /// the WPF controls.
        /// </summary>
        public void EnableBarButton(BarButtonItem btn, bool Enable)
        {
            try
            {
                if (!btn.Dispatcher.CheckAccess())
                {
                    btn.Dispatcher.Invoke(new EnableBarButton_Delegate(EnableBarButton), new object[] { btn, Enable });
                }
                else
                {
                    btn.IsEnabled = Enable;
                }
            }
            catch (System.Exception ex) { _exhaust.exhaust_pipe_big(ENG_US_Strings.EXCEPTION_OCCURRED, ex); }
        }
        /// <summary>
        /// Despite the parameter name btn, this takes a TextBox.
        /// </summary>
        public void EnableTextBox(TextBox btn, bool Enable)
        {
            try
            {
                if (!btn.Dispatcher.CheckAccess())
                {
                    btn.Dispatcher.Invoke(new EnableTextBox_Delegate(EnableTextBox), new object[] { btn, Enable });
                }
                else
                {
                    btn.IsEnabled = Enable;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// In WPF, IsEnabled false is inherited by child elements, so disabling the tab control
        /// also disables every control inside its tabs.
        /// </summary>
        public void EnableTabControl(TabControl tb, bool Enable)
        {
            try
            {
                if (!tb.Dispatcher.CheckAccess())
                {
                    tb.Dispatcher.Invoke(new EnableTab_Delegate(EnableTabControl), new object[] { tb, Enable });
                }
                else
                {
                    tb.IsEnabled = Enable;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Hidden keeps the button's layout slot, so other controls stay where they are while it is
        /// invisible.
        /// </summary>
        public void ShowButton(Button btn, bool Show)
        {
            try
            {
                if (!btn.Dispatcher.CheckAccess())
                {
                    btn.Dispatcher.Invoke(new ShowButton_Delegate(ShowButton), new object[] { btn, Show });
                }
                else
                {
                    if (Show)
                    {
                        btn.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        btn.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        public void EnableCheckBox(CheckBox cbox, bool Enable)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new EnableCheckBox_Delegate(EnableCheckBox), new object[] { cbox, Enable });
                }
                else
                {
                    cbox.IsEnabled = Enable;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        public void ShowCheckBox(CheckBox cbox, bool Show)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new ShowCheckBox_Delegate(ShowCheckBox), new object[] { cbox, Show });
                }
                else
                {
                    if (Show)
                    {
                        cbox.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        cbox.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Sets the check state from any thread, marshaling through ShowCheckBox_Delegate, whose
        /// (CheckBox, bool) shape also fits this method.
        /// </summary>
        public void CheckCheckBox(CheckBox cbox, bool check)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new ShowCheckBox_Delegate(CheckCheckBox), new object[] { cbox, check });
                }
                else
                {
                    // Assigning a plain bool to the nullable IsChecked can only give checked or
                    // unchecked, never the indeterminate null state.
                    cbox.IsChecked = check;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        public void CheckRadioButton(RadioButton rb, bool check)
        {
            try
            {
                if (!rb.Dispatcher.CheckAccess())
                {
                    rb.Dispatcher.Invoke(new CheckRadioButton_Delegate(CheckRadioButton), new object[] { rb, check });
                }
                else
                {
                    rb.IsChecked = check;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Returns whether the check box is ticked. On the marshaled path, the nested call does its
        /// own catching on the UI thread, so the outer cast always receives a boxed bool.
        /// </summary>
        public bool IsCheckboxChecked(CheckBox cbox)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    return (bool)cbox.Dispatcher.Invoke(new isCheckBoxChecked_Delegate(IsCheckboxChecked), new object[] { cbox });
                }
                else
                {
                    // IsChecked.Value throws InvalidOperationException when IsChecked is null, the
                    // indeterminate state of a three-state box; that is caught and reported as
                    // false.
                    return cbox.IsChecked.Value;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return false; }
        }

        /// <summary>
        /// Same as IsCheckboxChecked for a radio button: a null IsChecked, or any other error, is
        /// logged and returns false.
        /// </summary>
        public bool isRadioButtonChecked(RadioButton rb)
        {
            try
            {
                if (!rb.Dispatcher.CheckAccess())
                {
                    return (bool)rb.Dispatcher.Invoke(new isRadioButtonChecked_Delegate(isRadioButtonChecked), new object[] { rb });
                }
                else
                {
                    return rb.IsChecked.Value;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return false; }
        }
        /// <summary>
        /// Returns the check box caption. A null Content throws, which is logged and gives "", and
        /// non-string content returns whatever its ToString gives.
        /// </summary>
        public string GetCheckBoxText(CheckBox cbox)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    return (string)cbox.Dispatcher.Invoke(new GetCheckBoxText_Delegate(GetCheckBoxText), new object[] { cbox });
                }
                else
                {
                    return cbox.Content.ToString();
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return ""; }
        }
        /// <summary>
        /// Sets the check box text color from a System.Windows.Media.Color, on the UI thread.
        /// </summary>
        public void SetCheckBoxForecolor(CheckBox cbox, Color clr)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new SetCheckBoxForecolor_Delegate(SetCheckBoxForecolor), new object[] { cbox, clr });
                }
                else
                {
                    // FromRgb rebuilds the color from R, G and B only, so alpha is dropped: a
                    // color with A = 128 is painted fully opaque.
                    System.Windows.Media.Color clrfd = System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B);
                    // A new SolidColorBrush is created on each call and is not shared between
                    // controls.
                    System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(clrfd);
                    cbox.Foreground = brush;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Replaces the whole text of the box, on the UI thread.
        /// </summary>
        public void SetTextBox(TextBox tb, string str)
        {
            try
            {
                if (!tb.Dispatcher.CheckAccess())
                {
                    tb.Dispatcher.Invoke(new SetTextBox_Delegate(SetTextBox), new object[] { tb, str });
                }
                else
                {
                    tb.Text = str;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Passes the string straight to the picker's Text property, so the picker does its own
        /// parsing.
        /// </summary>
        public void SetTimePickerText(Xceed.Wpf.Toolkit.TimePicker timePicker, string value)
        {
            try
            {
                if (!timePicker.Dispatcher.CheckAccess()) // CheckAccess true when it's a UI thread
                { // if not UI Thread then invoke GUI thread
                    timePicker.Dispatcher.Invoke(new SetTimePickerText_Delegate(SetTimePickerText), new object[] { timePicker, value });
                }
                else
                {
                    timePicker.Text = value;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        public void SetDatePickerText(Xceed.Wpf.Toolkit.DateTimePicker datePicker, string value)
        {
            try
            {
                if (!datePicker.Dispatcher.CheckAccess()) // CheckAccess true when it's a UI thread
                { // if not UI Thread then invoke GUI thread
                    datePicker.Dispatcher.Invoke(new SetDatePickerText_Delegate(SetDatePickerText), new object[] { datePicker, value });
                }
                else
                {
                    // DateTime.Parse uses the current culture. A null string throws
                    // ArgumentNullException and an unparsable one throws FormatException; both are
                    // caught and logged, and the picker keeps its old value.
                    datePicker.Value = System.DateTime.Parse(value);
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Sets the combo box's Text property from any thread.
        /// </summary>
        public void SetComboBoxText(ComboBox cbox, string str)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new SetComboBoxText_Delegate(SetComboBoxText), new object[] { cbox, str });
                }
                else
                {
                    cbox.Text = str;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Sets the selected index from any thread; -1 clears the selection.
        /// </summary>
        public void SetComboBoxIndex(ComboBox cbox, int index)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new SetComboBoxIndex_Delegate(SetComboBoxIndex), new object[] { cbox, index });
                }
                else
                {
                    cbox.SelectedIndex = index;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Appends the string as a new item without checking for duplicates, so adding "A" twice
        /// gives two "A" entries. If the combo box uses ItemsSource, Items.Add throws
        /// InvalidOperationException, which is caught and logged.
        /// </summary>
        public void AddComboBoxText(ComboBox cbox, string str)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    cbox.Dispatcher.Invoke(new AddComboBoxText_Delegate(AddComboBoxText), new object[] { cbox, str });
                }
                else
                {
                    cbox.Items.Add(str);
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Returns the combo box Text, or "" after a logged error.
        /// </summary>
        public string getComboBoxText(ComboBox cbox)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    return (string)cbox.Dispatcher.Invoke(new getComboBoxText_Delegate(getComboBoxText), new object[] { cbox });
                }
                else
                {
                    return cbox.Text;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e); return "";
            }
        }
        /// <summary>
        /// A result of -1 means either that nothing is selected or that an error was logged;
        /// callers cannot tell these apart.
        /// </summary>
        public int GetComboBoxIndex(ComboBox cbox)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    return (int)cbox.Dispatcher.Invoke(new GetComboBoxIndex_Delegate(GetComboBoxIndex), new object[] { cbox });
                }
                else
                {
                    return cbox.SelectedIndex;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return -1; }
        }
        /// <summary>
        /// Finds the position of the first item whose ToString equals value, or -1 if there is
        /// none.
        /// </summary>
        public int GetComboBoxIndexByValue(ComboBox cbox, string value)
        {
            try
            {
                if (!cbox.Dispatcher.CheckAccess())
                {
                    return (int)cbox.Dispatcher.Invoke(new GetComboBoxIndexByValue_Delegate(GetComboBoxIndexByValue), new object[] { cbox, value });
                }
                else
                {
                    int ind = -1;
                    // A linear scan with a case-sensitive ordinal string comparison, where the
                    // first match wins: for items "A", "B", "B" and value "B" the result is 1, and
                    // for value "b" it is -1.
                    for (int i = 0; i < cbox.Items.Count; i++)
                    {
                        // A null item makes ToString throw, which is caught and also returns -1,
                        // even if a later item would have matched.
                        if (cbox.Items[i].ToString() == value)
                        {
                            ind = i;
                            break;
                        }
                    }
                    return ind;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return -1; }
        }

        /// <summary>
        /// Sets the label content to the string, replacing any earlier content.
        /// </summary>
        public void SetLabelText(Label lb, string str)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    lb.Dispatcher.Invoke(new SetLabelText_Delegate(SetLabelText), new object[] { lb, str });
                }
                else
                {
                    lb.Content = str;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Same as SetLabelText for a DevExpress static bar item, such as a status bar field.
        /// </summary>
        public void SetBarStaticItemText(BarStaticItem lb, string str)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    lb.Dispatcher.Invoke(new SetBarStaticItemText_Delegate(SetBarStaticItemText), new object[] { lb, str });
                }
                else
                {
                    lb.Content = str;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Shows or hides a label; as with the other Show methods, hiding uses Hidden, so the
        /// label's layout space is kept.
        /// </summary>
        public void ShowLabel(Label lb, bool Show)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    lb.Dispatcher.Invoke(new ShowLabel_Delegate(ShowLabel), new object[] { lb, Show });
                }
                else
                {
                    if (Show)
                    {
                        lb.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        lb.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Takes any Panel subclass, such as a Grid or StackPanel; hiding the panel also hides
        /// everything inside it.
        /// </summary>
        public void ShowPanel(System.Windows.Controls.Panel pn, bool Show)
        {
            try
            {
                if (!pn.Dispatcher.CheckAccess())
                {
                    pn.Dispatcher.Invoke(new ShowPanel_Delegate(ShowPanel), new object[] { pn, Show });
                }
                else
                {
                    if (Show)
                    {
                        pn.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        pn.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Shows or hides a radio button; hiding does not change its IsChecked state.
        /// </summary>
        public void ShowRadioButton(System.Windows.Controls.RadioButton rb, bool Show)
        {
            try
            {
                if (!rb.Dispatcher.CheckAccess())
                {
                    rb.Dispatcher.Invoke(new ShowRbutton_Delegate(ShowRadioButton), new object[] { rb, Show });
                }
                else
                {
                    if (Show)
                    {
                        rb.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        rb.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }
        /// <summary>
        /// Shows or hides a group box together with all of its contents.
        /// </summary>
        public void ShowGroupBox(GroupBox gb, bool Show)
        {
            try
            {
                if (!gb.Dispatcher.CheckAccess())
                {
                    gb.Dispatcher.Invoke(new ShowGroupBox_Delegate(ShowGroupBox), new object[] { gb, Show });
                }
                else
                {
                    if (Show)
                    {
                        gb.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        gb.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
                return;
            }
        }
        /// <summary>
        /// Returns the label content as text. A null Content throws inside the try and gives "".
        /// </summary>
        public string GetLabelText(Label lb)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    return (string)lb.Dispatcher.Invoke(new GetLabelText_Delegate(GetLabelText), new object[] { lb });
                }
                else
                {
                    return lb.Content.ToString();
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return ""; }
        }
        /// <summary>
        /// Sets the label text color; like SetCheckBoxForecolor, it drops the alpha channel and
        /// creates a new brush on each call.
        /// </summary>
        public void SetLabelForeColor(Label lb, Color clr)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    lb.Dispatcher.Invoke(new SetLabelForeColor_Delegate(SetLabelForeColor), new object[] { lb, clr });
                }
                else
                {
                    System.Windows.Media.Color clrfd = System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B);
                    System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(clrfd);
                    lb.Foreground = brush;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
                return;
            }
        }

        /// <summary>
        /// Sets the label background the same way; the alpha channel is dropped, so a translucent
        /// input color becomes opaque.
        /// </summary>
        public void SetLabelBackColor(Label lb, Color clr)
        {
            try
            {
                if (!lb.Dispatcher.CheckAccess())
                {
                    lb.Dispatcher.Invoke(new SetLabelBackColor_Delegate(SetLabelBackColor), new object[] { lb, clr });
                }
                else
                {
                    System.Windows.Media.Color clrfd = System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B);
                    System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(clrfd);
                    lb.Background = brush;
                }
            }
            catch (System.Exception e)
            {
                _exhaust.exhaust_pipe_big("MT Exception : ", e);
            }
        }

        /// <summary>
        /// Returns the current text of the text box, or "" after a logged error.
        /// </summary>
        public string getTexBox(TextBox tb)
        {
            try
            {
                if (!tb.Dispatcher.CheckAccess())
                {
                    return (string)tb.Dispatcher.Invoke(new getTexBox_Delegate(getTexBox), new object[] { tb });
                }
                else
                {
                    return tb.Text;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return ""; }
        }
        /// <summary>
        /// Returns the element's Name property, which is "" for an unnamed text box, so "" can mean
        /// either no name or a logged error.
        /// </summary>
        public string GetTexBoxName(TextBox tb)
        {
            try
            {
                if (!tb.Dispatcher.CheckAccess())
                {
                    return (string)tb.Dispatcher.Invoke(new getTexBoxName_Delegate(GetTexBoxName), new object[] { tb });
                }
                else
                {
                    return tb.Name;
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return ""; }
        }
        /// <summary>
        /// Empties the CRC rich text box; errors go to the main window's _e_, not to _exhaust.
        /// </summary>
        public void ClearCRCRTB()
        {
            try
            {
                if (!_m.CRCInfo_RTB.Dispatcher.CheckAccess())
                {
                    _m.CRCInfo_RTB.Dispatcher.Invoke(new ClearCRCRTB_Delegate(ClearCRCRTB));
                }
                else
                {
                    _m.CRCInfo_RTB.Document.Blocks.Clear();
                }
            }
            catch (Exception ex) { _m._e_.exhaust_pipe_big("MT Exception : ", ex); }
        }
        /// <summary>
        /// Appends text to the CRC rich text box. There is no try here, so errors reach the caller,
        /// and on the marshaled path Invoke rethrows them on the calling thread.
        /// </summary>
        public void updateCRCrichtext(string msg)
        {
            if (!_m.CRCInfo_RTB.Dispatcher.CheckAccess())
            {
                _m.CRCInfo_RTB.Dispatcher.Invoke(new UpdateCRCRichText_Delegate(updateCRCrichtext), new object[] { msg });
                // Without this return, the method would go on to append from the worker thread
                // after the UI thread had already appended, which would throw
                // InvalidOperationException for cross-thread access.
                return;
            }
            // AppendText adds no separator of its own, so any line breaks must already be in msg.
            _m.CRCInfo_RTB.AppendText(msg);

        }
        /// <summary>
        /// Appends text to the firmware rich text box in the same way as updateCRCrichtext, also
        /// with no catch; ClearFirmwareRTB empties this box.
        /// </summary>
        public void updateFirmwareInfo_textbox(string msg)
        {
            if (!_m.FirmwareInfo_RTB.Dispatcher.CheckAccess())
            {
                _m.FirmwareInfo_RTB.Dispatcher.Invoke(new UpdateFirmwareInfo_Delegate(updateFirmwareInfo_textbox), new object[] { msg });

                return;
            }

            _m.FirmwareInfo_RTB.AppendText(msg);
        }

        /// <summary>
        /// Returns the group box header as text; a null Header throws inside the try and gives "".
        /// </summary>
        public string getGroupBoxText(GroupBox gb)
        {
            try
            {
                if (!gb.Dispatcher.CheckAccess())
                {
                    return (string)gb.Dispatcher.Invoke(new getGroupBoxText_Delegate(getGroupBoxText), new object[] { gb });
                }
                else
                {
                    return gb.Header.ToString();
                }
            }
            catch (System.Exception e) { _exhaust.exhaust_pipe_big("MT Exception : ", e); return ""; }
        }
    }
}
