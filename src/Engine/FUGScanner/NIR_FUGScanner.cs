/*
 * The instrument's command set. Every command is a short text that starts with '#', as the two
 * that the code spells out itself: "#P" + protocol + encryption (connect) and "#V" + the
 * configuration (set configuration). Some are built by joining: Refresh_Prefix + page digit +
 * Refresh_Postfix reads a diagnostic page, Process_Prefix + page + a process postfix runs a
 * process, and DateTime_Prefix + hhmm + AM/PM + ddMMyy sets the clock. The firmware frames carry
 * the first two characters of WriteProgram and WriteDescriptor.
 */
namespace Automotive_Refrigerant_Config_Pro.Engine.FUGScanner
{
    public class NIR_FUGScanner
    {
        public static class CommandSet
        {
            // Instrument information
            public const string Get_Device_Name = "#N";
            public const string Get_Software_Revision = "#R";
            public const string Get_Serial_Number = "#S";

            // Analysis
            public const string Analyse_Sample = "#A";
            public const string Request_Last_5_Tests = "#L";

            // Calibration
            public const string Calibrate_Now_R1234yf_Zeroing = "#Z1";
            public const string Calibrate_Now_R134a_Zeroing = "#Z2";
            public const string Calibrate_Now_R1234yf = "#C1";
            public const string Calibrate_Now_R134a = "#C2";

            // Maintenance
            public const string Acknowledge_Air_Sensor_Warning = "#W";
            public const string Air_Sensor_Replaced = "#O";
            public const string Replace_Air_Sensor_Warning = "#Q";
            public const string Filter_Was_Replaced = "#F";
            public const string IR_Source_Replaced = "#I";
            public const string System_Check = "#K";

            // Backup and restore
            public const string SYSTEM_BACKUP = "#B";
            public const string RESTORE_BACKUP = "#U";
            public const string SYSTEM_RESTORE = "#Y";

            // Date and time, handshake, configuration
            public const string DateTime_Prefix = "#T";
            public const string XON_Handshake = "#X1";
            public const string XOFF_Handshake = "#X0";
            public const string READ_CONFIGURATION_SETTINGS = "#G";

            // Diagnostics
            public const string Refresh_Prefix = "#D";
            public const string Refresh_Postfix = "R";
            public const string Process_Prefix = "#E";
            public const string Span_1_Postfix = "S1";
            public const string Span_2_Postfix = "S2";
            public const string Span_3_Postfix = "S3";
            public const string Span_4_Postfix = "S4";
            public const string Pump_ON = "P1";
            public const string Pump_OFF = "P0";
            public const string Zero_Detector = "ZD";
            public const string Zero_Oxyegen_Sensor = "ZO";
            public const string Zero_Span_Sensor = "ZS";
            public const string Filter_Reset = "FR";
            public const string StopDiagnostic = "#H";

            // Firmware update
            public const string BootLoader_Start = "#J";
            public const string WriteProgram = "#M";
            public const string WriteDescriptor = "#d";
            public const string ProgramComplete = "#c";
        }
    }
}
