/*
 * Thin facade over a ModbusPipe built from the main window at construction. Each firmware-update
 * method forwards its arguments to the matching pipe call and returns its short result unchanged.
 * getCRC is the only method that reshapes data: it turns the pipe's two-byte CRC into a hex
 * string.
 */
using System.IO.Ports;
using Automotive_Refrigerant_Config_Pro.Common;
using Automotive_Refrigerant_Config_Pro.Enums;

namespace Automotive_Refrigerant_Config_Pro.Engine
{
    /// <summary>
    ///     Class for using the native serial port
    /// </summary>
    public class SerialEngine
    {
        private Exhaust _exhaust;
        private ModbusPipe _modbusPipe;

        public SerialEngine(MainWindow main)
        {
            _exhaust = main._e_;
            _modbusPipe = new ModbusPipe(main);
        }

        /// <summary>
        ///     Return the CRC in a specific order
        /// </summary>
        public string getCRC(byte[] arr, int len, int start)
        {
            var destArry = new byte[2];
            _modbusPipe.GetCRC(arr, ref destArry, len, start);
 
            // The second byte is written first, so a CRC buffer of {0x34, 0x12} returns "1234".
            return destArry[1].ToString("X2") + destArry[0].ToString("X2");
        }

        public short SendFirmware_RebootCommand()
        {
            return _modbusPipe.SendRebootCommand();
        }
    
        public short SendFirmware_Data(uint flashAddress, uint payloadLength, byte[] payloadData, ref byte[] response)
        {
            // response is passed by ref, so the pipe can fill or replace the caller's buffer with
            // the reply.
            return _modbusPipe.Send_FirmwarePacket(flashAddress, payloadLength, payloadData, ref response);
        }
    
        public short Send_Descriptor_Command(string crc16, uint DescriptorAddress, uint appStart, uint appLength)
        {
            return _modbusPipe.Send_Descriptor_Command(crc16, DescriptorAddress, appStart, appLength);
        }

        public short Send_BootLoader_Command()
        {
            return _modbusPipe.Send_BootLoader_Command();
        }

        public short Send_Program_Complete_Command()
        {
            return _modbusPipe.Send_Program_Complete_Command();
        }
    }
}
