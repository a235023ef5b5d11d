namespace Automotive_Refrigerant_Config_Pro.Enums
{
    /// <summary>
    ///  Device selector for specific custom versions of this Config Pro
    /// </summary>
    public enum Device
    {
        Referigerant,
        Unknown = 999
    }
    public enum ConnectionProtocol
    {
        USB,
        RS232
    }
 
    /// <summary>
    ///  Translation of system messages and responses on demand
    /// </summary>
    public enum MessageEnums
    {
        Unknown,
        CalculatingCrc,
        ConnectingToInstrument,
        ConnectingToInstrumentError,
        ErasingEprom,
        ErasingEpromError,
        ReadingBootloaderError,
        ProcessingHexFile,
        WritingFirmware,
        WritingFirmwareError,
        WritingApplicationDescriptor,
        RebootingInstrument,
        UpdateSuccessful,
        ExceptionRaised
    }
    
    /// <summary>
    ///  Encryption type for system internal security key.
    /// </summary>
    public enum EncryptionType
    {
        SAEOFF = 0,
        SAEON = 1,
        VDAOFF = 2,
        VDAON = 3
    }


    public enum AuthenticationMode
    {
        Engineer = 0,
        Management = 1
    }

}
