/*
 * Static helpers convert between bytes and text. They turn byte arrays into hex strings in several
 * styles and parse hex text back into bytes. They also convert ASCII to space-separated hex and
 * back, and XOR two equal-length arrays. MergeCryptoResponse reads pairs of ASCII hex digits from
 * a byte buffer, starting at offset 6, into a fixed 32-byte result. Single-byte parsing goes from
 * HexToByte through isHexString for validation to GetHexVal for each digit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
 
namespace Automotive_Refrigerant_Config_Pro
{
    public static class GenericConversion
    {
        

        /// <summary>
        /// Reads firstArray from index 6 as pairs of ASCII hex characters, each pair giving one
        /// byte of a 32-byte result. When the second character's index equals secondArray.Length -
        /// 2, three more bytes are added: the last byte of firstArray with secondArray[1], then [2]
        /// with [3], then [4] with [5]. Result bytes that are never written stay zero, and more
        /// than 32 bytes throws.
        /// </summary>
        public static byte[] MergeCryptoResponse(byte[] firstArray, byte[] secondArray)
        {
            byte[] ReturnArray = new byte[32];
            int index = 0;
            string secondHalf = "";
            for (int i = 6; i < firstArray.Length - 1; i++)
            {
                string readWord = "";
                char firstChar = Convert.ToChar(firstArray[i]);
                // The index moves inside the body as well as in the loop header, so each pass
                // consumes two characters.
                i++;
                char secondCahr = Convert.ToChar(firstArray[i]);
                readWord = firstChar.ToString() + secondCahr.ToString();
                secondHalf = secondHalf + "," + readWord;
                ReturnArray[index] = GenericConversion.HexToByte(readWord);
                index++;
                bool firstTimeIndex = true;
                if (i == secondArray.Length - 2)
                {
                    for (int j = 1; j < 6; j++)
                    {
                        string secondPart = "";
                        char sfirstChar;
                        //if last charcater in first array, use the last byte and first byte in second array
                        if (firstTimeIndex)
                        {
                            sfirstChar = Convert.ToChar(firstArray[firstArray.Length - 1]);
                            firstTimeIndex = false;
                        }
                        else
                        {
                            sfirstChar = Convert.ToChar(secondArray[j]);
                            j++;
                        }

                        char ssecondCahr = Convert.ToChar(secondArray[j]);
                        secondPart = sfirstChar.ToString() + ssecondCahr.ToString();
                        secondHalf = secondHalf + "," + secondPart;
                        ReturnArray[index] = (GenericConversion.HexToByte(secondPart));
                        
                        index++;
                    }
                }
            }
            return ReturnArray;
        }

        /// <summary>
        /// Pairs characters from index 6 up to the last full pair; for example, a 10-byte array
        /// yields bytes from (6,7) and (8,9), and the other 30 bytes stay zero. More than 32 pairs
        /// throws.
        /// </summary>
        public static byte[] MergeCryptoResponse(byte[] firstArray)
        {
            byte[] ReturnArray = new byte[32];
            int index = 0;
            string secondHalf = "";
            for (int i = 6; i < firstArray.Length - 1; i++)
            {
                string readWord = "";
                char firstChar = Convert.ToChar(firstArray[i]);
                i++;
                char secondCahr = Convert.ToChar(firstArray[i]);
                readWord = firstChar.ToString() + secondCahr.ToString();
                secondHalf = secondHalf + "," + readWord;
                ReturnArray[index] = GenericConversion.HexToByte(readWord);
                index++;
            }
            return ReturnArray;
        }

        /// <summary>
        /// XORs byte by byte into a new array; arrays of different lengths throw ArgumentException.
        /// </summary>
        public static byte[] exclusiveOR(byte[] arr1, byte[] arr2)
        {
            if (arr1.Length != arr2.Length)
            {
                throw new ArgumentException("arr1 and arr2 are not the same length");
            }
            byte[] result = new byte[arr1.Length];
            for (int i=0; i<arr1.Length; i++)
            {
                result[i] = (byte)(arr1[i] ^ arr2[i]);
            }
            return result;
        }

        /// <summary>
        /// Uses lowercase with no padding, so 0x0A gives "0xa".
        /// </summary>
        public static string ByteToHexString(byte Element, bool append_0x = true)
        {
            string HexValue = String.Format("{0:x}",Convert.ToInt32(Element));
            if (append_0x)
            {
                HexValue = HexValue.Insert(0, "0x");
            }
            return HexValue;
        }
        /// <summary>
        /// Each byte becomes two lowercase digits, and append_0x takes precedence over addSpace:
        /// {0x0A, 0xFF} gives "0x0a 0xff", "0a ff" with spaces only, or "0aff" with neither. A null
        /// array gives an empty string.
        /// </summary>
        public static string ByteToHexString(byte[] ByteArray, bool append_0x = true, bool addSpace = true)
        {
            if (ByteArray == null)
            {
                return "";
            }
            string HexValue = "";
            foreach(byte element in ByteArray)
            {
                string ret = String.Format("{0:x2}", Convert.ToInt32(element));
                if (append_0x)
                {
                    HexValue = HexValue + ret.Insert(0, "0x") + " ";
                }
                else if (addSpace)
                {
                    HexValue = HexValue + ret + " ";
                }
                else
                {
                    HexValue += ret;
                }
               
            }
            HexValue = HexValue.TrimEnd();
            return HexValue;
        }

        /// <summary>
        /// Elements are lowercase and unpadded, so 0x05 gives "0x5"; a null array gives null.
        /// </summary>
        public static string[] ByteToHexArray(byte[] ByteArray, bool append_0x = true)
        {
            if (ByteArray == null)
            {
                return null;
            }
            string[] hexVal = new string[ByteArray.Length];
            for (int i=0; i < ByteArray.Length; i++)
            {
                string ret = String.Format("{0:x}", Convert.ToInt32(ByteArray[i]));
                if (append_0x)
                {
                    hexVal[i] = ret.Insert(0, "0x");
                }
                else
                {
                    hexVal[i] = ret;
                }
                
            }
            return hexVal;
        }
        
        public static bool isHexString(String HexString)
        {
            // The whole string must be hex digits, and an empty string fails because at least one
            // digit is required; \Z also accepts a single trailing newline.
            return Regex.IsMatch(HexString, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// Only the first two characters are converted, so "ABC" passes validation and gives 0xAB;
        /// one digit is zero-padded, so "F" gives 0x0F.
        /// </summary>
        public static byte HexToByte(string hexValue)
        {

            if (hexValue == null || hexValue.Length == 0)
            {
                throw new ArgumentNullException("Invalid hex string");
            }

            if (!GenericConversion.isHexString(hexValue))
            {
                throw new FormatException("Invalid hex string format");
            }

            // Uppercasing lets GetHexVal use its uppercase offset: 'a' becomes 'A', and 65 - 55
            // gives 10.
            hexValue = hexValue.ToUpperInvariant();
            if (hexValue.Length == 1)
            {
                hexValue = "0" + hexValue;                
            }


            return (byte)((GenericConversion.GetHexVal(hexValue[0]) << 4) + GenericConversion.GetHexVal(hexValue[1]));
        }

        /// <summary>
        /// Formatting the byte as hex and parsing it again returns the same value; for example,
        /// 0x3C gives "3C" and then 0x3C.
        /// </summary>
        public static byte HexToByte(byte hexValue)
        {
            string hvl = hexValue.ToString("X");

            if (hvl == null || hvl.Length == 0)
            {
                throw new ArgumentNullException("Invalid hex string");
            }

            if (!GenericConversion.isHexString(hvl))
            {
                throw new FormatException("Invalid hex string format");
            }

            if (hvl.Length == 1)
            {
                hvl = "0" + hvl;
            }


            return (byte)((GenericConversion.GetHexVal(hvl[0]) << 4) + GenericConversion.GetHexVal(hvl[1]));
        }
        /// <summary>
        /// Parses each two-character pair in base 16, so "0AFF" gives {0x0A, 0xFF}; an odd length
        /// throws when the last pair is taken.
        /// </summary>
        public static byte[] HexToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        public static string AsciiToHexaDecimal(string value)
        {
            char[] values = value.ToCharArray();
            string finalHexValue = "";
            foreach (char letter in values)
            {
                // Get the integral value of the character.
                int hexValue = Convert.ToInt32(letter);
                // Character codes are uppercase and unpadded, so "A\n" gives "41 A".
                finalHexValue = finalHexValue +String.Format("{0:X}", hexValue) + " ";
            }

            return finalHexValue.Trim();
        }

        /// <summary>
        /// Spaces are removed before pairing, so two-digit output of AsciiToHexaDecimal turns back
        /// into the same text; a trailing single digit is read alone.
        /// </summary>
        public static string HexaDecimalToAscii(string hexValues)
        {
            string[] value = GenericConversion.SplitStringBy2Characters(hexValues);
            string final = "";
            foreach (string val in value)
            {
                char alphabet = (char)Convert.ToInt32(val, 16);
                final += alphabet;
            }

            return final;
        }

        

        public static string ByteToHexaDecimal(byte[] value)
        {
            return BitConverter.ToString(value).Replace("-", "");
        }

        public static string[] SplitStringBy2Characters(string value)
        {
            value = value.Replace(" ", "");
            // An odd length adds one slot for a final single character: "ABC" gives ["AB", "C"].
            string[] splitArray = new string[value.Length / 2 + ((value.Length % 2 == 0) ? 0 : 1)];
            for (int i = 0; i < splitArray.Length; i++)
            {
                splitArray[i] = value.Substring(i * 2, (i * 2) + 2 > value.Length ? 1 : 2);
            }

            return splitArray;
        }

        public static string[] SplitStringByDelimiter(string value, char[] delimiterChars)
        {
                return value.Split(delimiterChars);
        }

        /// <summary>
        /// Works on ASCII codes: digits (below 58) subtract 48; letters subtract 55 for uppercase
        /// ('A' gives 10) or 87 for lowercase ('a' gives 10). The character is not validated.
        /// </summary>
        public static int GetHexVal(char hex, bool upperCase = true)
        {
            int val = hex;
            if (upperCase)
            {
                return val - (val < 58 ? 48 : 55);
            }
            return val - (val < 58 ? 48 : 87);
        }
    }
}
