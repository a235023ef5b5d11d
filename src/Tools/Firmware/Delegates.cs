/*
 * Declares a parameterless, void-returning callback signature for the firmware tools.
 */
namespace Automotive_Refrigerant_Config_Pro.Tools.Firmware
{
    public delegate void ClearFirmwareRTB_Delegate();
}
