namespace Automotive_Refrigerant_Config_Pro
{
    /// <summary>
    /// English texts of the messages that several jobs print.
    /// </summary>
    public static class ENG_US_Strings
    {
        public const string CHCK_PORT_MSG = "Please check the COM port, the baud rate and the instrument's cable.";
        public const string EXCEPTION_OCCURRED = "Exception occurred : ";
        public const string INSTRUMENT_NOT_CONNECTED = "Instrument is not connected.";
    }
}
