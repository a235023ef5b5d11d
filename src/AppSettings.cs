/*
 * The application's fixed names and the values that the instrument's jobs read through
 * _app_settings. The flash layout (descriptor, application start and end) belongs to the
 * instrument's bootloader, so a deployment sets it here to match the instrument's firmware.
 */
namespace Automotive_Refrigerant_Config_Pro
{
    public class AppSettings
    {
        public const string CLIENT = "Instrument Tools";
        public const string APP_NAME = "Refrigerant Config";
        public const string LOG_FILE = "log.txt";
        public const string EXCEPTION_FILE = "exceptions.txt";

        /// <summary>
        /// Set by the verbose check box; Exhaust then shows background messages in the log pane.
        /// </summary>
        public bool isVerboseMode;

        /// <summary>
        /// The COM port of the last connection.
        /// </summary>
        public string Intrument_Com_Port = string.Empty;

        /// <summary>
        /// The descriptor lies below the application, which runs from its start up to, but not
        /// including, its end.
        /// </summary>
        public uint Referigerant_App_Descriptor_Address = 0x00007800;
        public uint Referigerant_App_Start_Address = 0x00008000;
        public uint Referigerant_App_End_Address = 0x00040000;

        /// <summary>
        /// Bytes of firmware data in one program packet, which carries them after two command bytes
        /// and a four-byte address.
        /// </summary>
        public int Referigerant_Payload_Size = 32;

        /// <summary>
        /// The hex readers index address minus start into a buffer of this size.
        /// </summary>
        public int Referigerant_App_Size
        {
            get { return (int)(Referigerant_App_End_Address - Referigerant_App_Start_Address); }
        }
    }
}
