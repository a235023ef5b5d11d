/*
 * Decrypts the instrument's AES-CBC encrypted replies (analysis results and the last five tests
 * when the encryption type is SAEON or VDAON). The key and IV are hex text in the settings, which a
 * deployment sets to the instrument's own; they are read on each call.
 */
using System.Security.Cryptography;
using System.Text;

namespace Automotive_Refrigerant_Config_Pro
{
    public class AESDecryption
    {
        /// <summary>
        /// The reply is whole 16-byte blocks with no padding scheme of its own: the zero bytes that
        /// fill the last block are dropped from the text.
        /// </summary>
        public string DecryptCBCCipher(byte[] cipher)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Common.Conversions.HexAsciiToByteBuffer(Properties.Settings.Default.AESKey);
                byte[] iv = Common.Conversions.HexAsciiToByteBuffer(Properties.Settings.Default.AESIV);
                byte[] plain = aes.DecryptCbc(cipher, iv, PaddingMode.None);
                return Encoding.UTF8.GetString(plain).TrimEnd('\0');
            }
        }
    }
}
