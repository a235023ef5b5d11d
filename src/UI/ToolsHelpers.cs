/*
 * Updates the firmware-upload time label on the main window and supplies fixed option lists for
 * combo boxes. ToolsHelpers keeps the main window and writes through its
 * _guiDelegates.SetLabelText. It sends any exception message to the window's _e_.exhaust_pipe_big
 * instead of rethrowing. One updateFirmwareTime overload shows a given TimeSpan, and the other
 * estimates the remaining time from the average send rate so far. ComboBoxData exposes static
 * properties that each build a fresh list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Automotive_Refrigerant_Config_Pro.Common;
using Automotive_Refrigerant_Config_Pro.Engine;

namespace Automotive_Refrigerant_Config_Pro.UI
{
    public sealed class ToolsHelpers
    {
        private MainWindow _m;
        public int iterations;
        public uint curStep;
        public uint maxSteps;

        public ToolsHelpers(MainWindow main)
        {
            _m = main;
        }
        
        public void UpdateProgress(Enums.MessageEnums doing)
        {
        }

        public void updateFirmwareTime(TimeSpan time, int count)
        {
            try
            {
                // Only hours, minutes and seconds are shown, each padded to two digits, so whole
                // days are dropped.
                var timeStr = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" +
                              time.Seconds.ToString("00");
                _m._guiDelegates.SetLabelText(_m.label_firmware_time, timeStr);
            }
            catch (Exception e)
            {
                _m._e_.exhaust_pipe_big(e.Message);
            }
        }

        /// <summary>
        ///     new way to update firmware time remaining
        /// </summary>
        /// <param name="StartTime">time the upload started</param>
        /// <param name="SentDataCount">amount of data sent so far</param>
        /// <param name="TotalDataCount">total amount of data to send</param>
        public void updateFirmwareTime(DateTime StartTime, double SentDataCount, double TotalDataCount)
        {
            // With nothing sent, the rate would be zero and the remaining time infinite, which
            // TimeSpan.FromSeconds rejects. Returning early leaves the label as it is.
            if (SentDataCount == 0)
            {
                return;
            }
            try
            {
                // Elapsed time is measured with DateTime.Now, so StartTime should come from the
                // same local clock.
                var timeRan = DateTime.Now - StartTime;
                var wasRunToSeconds = timeRan.TotalSeconds;
                // The estimate assumes the average rate so far will hold. If 200 of 1000 units are
                // sent in 10 seconds, the rate is 20 per second, 800 / 20 gives 40 seconds, and
                // the label shows "00:00:40".
                var dataPerSecond = SentDataCount/wasRunToSeconds;
                var timeLeft = (TotalDataCount - SentDataCount)/dataPerSecond;
                var ts = TimeSpan.FromSeconds(timeLeft);
                // PadLeft gives two-digit fields like the other overload, and time beyond 24 hours
                // is not shown.
                string timeStr = ts.Hours.ToString().PadLeft(2, '0') + ":" + ts.Minutes.ToString().PadLeft(2, '0') + ":" + ts.Seconds.ToString().PadLeft(2,'0');
                _m._guiDelegates.SetLabelText(_m.label_firmware_time, timeStr);
            }
            catch (Exception e)
            {
                _m._e_.exhaust_pipe_big(e.Message);
            }
        }
    }

    /// <summary>
    ///     These class contain data used to populate the edit boxes with values.  This
    ///     also prevents user from selecting an value outside of the bounds of the application.
    /// </summary>
    public class ComboBoxData
    {
        /// <summary>
        /// Each getter builds a new list on every read, so a caller may change the returned list
        /// without affecting later reads.
        /// </summary>
        public static List<string> DisableEnable
        {
            get { return new List<string> {"Disable", "Enable"}; }
        }

        public static List<string> AnalysisFormatList
        {
            get { return new List<string> {"SAE", "VDA"}; }
        }

        /// <summary>
        ///     non localized for sending data to the auto.
        /// </summary>
        public static List<string> DateFormatList
        {
            get { return new List<string> {"DD MM YYYY", "MM DD YYYY", "YYYY MM DD"}; }
        }

        /// <summary>
        ///     UART BDR Configuration Parameter
        /// </summary>
        public static List<int> BaudRateList
        {
            // Baud rates in bits per second, listed in ascending order.
            get { return new List<int> {9600, 19200, 38400, 57600, 115200}; }
        }

        public static List<string> Language
        {
            get { return new List<string> {"English", "Deutsche", "Francais", "Espanol", "Italiano", "Portuguese"}; }
        }

        public static List<string> PowerSaveTime
        {
            get
            {
                return new List<string>
                {
                    "15 Minutes",
                    "30 Minutes",
                    "60 Minutes",
                    "Disable"
                };
            }
        }

        public static List<string> PrimaryGasTypes
        {
            get
            {
                return new List<string>
                {
                    "1234yf",
                    "R134a"
                };
            }
        }

        public static List<string> ONOFF
        {
            get
            {
                return new List<string>
                {
                    "OFF",
                    "ON"
                };
            }
        }

        public static List<string> Algorithm
        {
            get
            {
                return new List<string>
                {
                    "Phase 2",
                    "Phase 3"
                };
            }
        }
        
    }
}
