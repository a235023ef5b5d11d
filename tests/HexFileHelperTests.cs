/*
 * Checks that the Intel HEX line parser adds the base from an extended linear address record to
 * later data records, and reports zero length for records that carry no payload.
 */
using Automotive_Refrigerant_Config_Pro.Tools.HexFilesReaders;
using Xunit;

namespace Automotive_Refrigerant_Config_Pro.Tests
{
    public class HexFileHelperTests
    {
        [Fact]
        public void ParseIntelHexLine_AddsTheExtendedBaseToDataRecords_AndSkipsOtherRecords()
        {
            HexFileHelper helper = new HexFileHelper();
            byte[] data = new byte[100];

            // Type 04 record: its data 0x0001 becomes the upper 16 bits of later addresses, so it
            // yields no bytes itself.
            helper.ParseIntelHexLine(":020000040001F9", out byte length, out uint address, data);
            Assert.Equal(0, length);

            helper.ParseIntelHexLine(":0400100001020304E2", out length, out address, data);
            Assert.Equal(4, length);
            // Upper half 0x0001 plus the record offset 0x0010.
            Assert.Equal(0x00010010u, address);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04 }, data[..4]);

            helper.ParseIntelHexLine(":00000001FF", out length, out address, data);
            Assert.Equal(0, length);
            Assert.Equal(0u, address);
        }
    }
}
