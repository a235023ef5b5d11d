// Stand-in for the Xceed WPF Toolkit, which no registry here serves: date and time pickers built on
// WPF's own controls, with only the members that the app uses.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Picks a date from a drop-down calendar; Value is the picked date.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public DateTime? Value
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }
    }

    /// <summary>
    /// Picks a time of day from a drop-down list of every minute, or takes typed text. Text is the
    /// picked time, written in FormatString's layout.
    /// </summary>
    public class TimePicker : ComboBox
    {
        private string _formatString;

        public TimePicker()
        {
            IsEditable = true;
        }

        public string FormatString
        {
            get { return _formatString; }
            set
            {
                _formatString = value;
                Items.Clear();
                for (int minute = 0; minute < 24 * 60; minute++)
                {
                    Items.Add(DateTime.Today.AddMinutes(minute).ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
