/*
 * Checks reply decoding: AES-CBC decryption of a hex-encoded reply with the key and IV taken from
 * application settings, plus the time and hex conversion helpers.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Automotive_Refrigerant_Config_Pro.Common;
using Automotive_Refrigerant_Config_Pro.Properties;
using Xunit;

namespace Automotive_Refrigerant_Config_Pro.Tests
{
    public class ReplyDecodingTests
    {
        [Fact]
        public void EncryptedReply_DecodesAsAnalyseSampleDoes()
        {
            byte[] key = Convert.FromHexString("000102030405060708090A0B0C0D0E0F");
            byte[] iv = Convert.FromHexString("F0E0D0C0B0A090807060504030201000");
            Settings.Default.AESKey = Convert.ToHexString(key);
            // The IV is stored in lowercase and the key in uppercase, so the decryptor must accept
            // either hex case.
            Settings.Default.AESIV = Convert.ToHexString(iv).ToLowerInvariant();
            string plain = "R1234yf 99.8% R134a 0.0% Air 0.2%";
            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // Zero padding grows the 33-byte text to 48 bytes. The equality check below
                // requires those trailing zeros to be dropped.
                cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv, PaddingMode.Zeros);
            }
            string reply = Convert.ToHexString(cipher);

            byte[] retBuff = Conversions.HexAsciiToByteBuffer(reply);

            Assert.Equal(plain, new AESDecryption().DecryptCBCCipher(retBuff));
        }

        [Fact]
        public void DateTimeFromSeconds_ShowsACalibrationTimeAsHoursMinutesSeconds()
        {
            // 3725 s is 1 h (3600) + 2 min (120) + 5 s.
            Assert.Equal("01:02:05", Conversions.DateTimeFromSeconds(3725));
        }

        [Fact]
        public void ToHex_WritesTheDecimalOverloadAsTheIntOverloadDoes()
        {
            Assert.Equal(Conversions.ToHex(171), Conversions.ToHex(171m));
        }

        [Fact]
        public void HexToByte_ReadsLowercaseDigits_AndTheByteOverloadAsItsHexValue()
        {
            Assert.Equal(0xAB, GenericConversion.HexToByte("ab"));
            // The byte overload must give back 0xAB when passed 0xAB.
            Assert.Equal(0xAB, GenericConversion.HexToByte((byte)0xAB));
        }
    }
}
