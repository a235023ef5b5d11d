/*
 * Tests the serial command pipe: its CRC routine, the builders for the descriptor and
 * program-write frames, and disconnect state before and after Connect.
 */
using System.Text;
using Automotive_Refrigerant_Config_Pro.Engine;
using Xunit;
using static Automotive_Refrigerant_Config_Pro.Engine.FUGScanner.NIR_FUGScanner;

namespace Automotive_Refrigerant_Config_Pro.Tests
{
    public class ModbusPipeTests
    {
        [Fact]
        public void GetCRC_IsModbusCrc16_OverStartUpToTheEndIndex()
        {
            byte[] message = new byte[] { 0xAA, 0xBB, (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'9', 0xCC };
            byte[] crc = new byte[2];

            // Indices 2 to 10 hold the ASCII digits '1' to '9'. 0x4B37 is the standard Modbus
            // CRC-16 check value for that string, stored low byte first.
            new ModbusPipe().GetCRC(message, ref crc, 11, 2);
            Assert.Equal(new byte[] { 0x37, 0x4B }, crc);

            // An end index equal to the start folds in no bytes, so the CRC stays at its 0xFFFF
            // seed.
            new ModbusPipe().GetCRC(message, ref crc, 2, 2);
            Assert.Equal(new byte[] { 0xFF, 0xFF }, crc);
        }

        [Fact]
        public void BuildApplicationDescriptorCommand_BuildsTheWholeFrame()
        {
            byte[] command = Encoding.ASCII.GetBytes(CommandSet.WriteDescriptor);
            byte[] message = new byte[30];

            // Only the descriptor address is big-endian. Length, CRC and application start are
            // little-endian, each length and CRC followed by its complement. For the CRC only the
            // low 16 bits are complemented, as 0x1A2B gives D4 E5 00 00.
            new ModbusPipe().BuildApplicationDescriptorCommand("1A2B", 0x12345678, 0x00018000, 0x00012345, ref message);

            byte[] expected = new byte[]
            {
                command[0], command[1],
                0x12, 0x34, 0x56, 0x78, // descriptor address, big-endian
                0xAB, 0xAB, 0xAB, 0xAB, // constant
                0x45, 0x23, 0x01, 0x00, // length
                0xBA, 0xDC, 0xFE, 0xFF, // inverse length
                0x2B, 0x1A, 0x00, 0x00, // CRC
                0xD4, 0xE5, 0x00, 0x00, // inverse CRC
                0x00, 0x80, 0x01, 0x00, // application start
            };
            Assert.Equal(expected, message);
        }

        [Fact]
        public void BuildMessage_FirmwareData_PutsCommandBigEndianAddressAndPayload()
        {
            byte[] command = Encoding.ASCII.GetBytes(CommandSet.WriteProgram);
            byte[] message = new byte[38];

            // Count 3 copies only three of the four payload bytes, and the rest of the 38-byte
            // buffer stays zero.
            new ModbusPipe().BuildMessage_FirmwareData(0x00012340, 3, new byte[] { 0x11, 0x22, 0x33, 0x44 }, ref message);

            byte[] expected = new byte[38];
            new byte[] { command[0], command[1], 0x00, 0x01, 0x23, 0x40, 0x11, 0x22, 0x33 }.CopyTo(expected, 0);
            Assert.Equal(expected, message);
        }

        [Fact]
        public void Disconnect_FailsBeforeAnyConnect_AndSucceedsOnAConfiguredPort()
        {
            ModbusPipe pipe = new ModbusPipe();
            Assert.False(pipe.Disconnect());

            pipe.Connect("COM250", 9600);
            // Connect's result is not checked. Only the later Disconnect must return true.
            Assert.True(pipe.Disconnect());
        }
    }
}
