/*
 * Converts values to and from hexadecimal text. The ToHex overloads render characters, numbers or
 * lists as uppercase "0x.." tokens. HexAsciiToByteBuffer packs pairs of hex digits into bytes
 * using HexAsciiNibbleToNibble, and NibbleToHexAsciiNibble does the reverse for a single nibble.
 */
using System;
using System.Text;


namespace Automotive_Refrigerant_Config_Pro.Common
{
    public static class Conversions
    {
        /// <summary>
        /// Indexed by a nibble value from 0 to 15, so index 10 yields 'A'.
        /// </summary>
        static readonly char[] _hexAsciiNumerals = new char[]
        {
            '0', '1', '2', '3',
            '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        public static string DateTimeFromSeconds(double seconds)
        {
            var t = TimeSpan.FromSeconds(seconds);
            // The hh specifier shows only the hours component, so whole days are dropped: 90000
            // seconds gives "01:00:00".
            var answer = t.ToString(@"hh\:mm\:ss");  // contains leading 0
            return answer;
        }

        public static string ToHex(this string input)
        {
            var sb = new StringBuilder();

            foreach (var c in input)
            {
                // Each character becomes a token followed by a space, so "AB" builds "0x41 0x42 "
                // before the final Trim removes the last space.
                sb.AppendFormat("0x{0:X2} ", (int)c);
            }

            return sb.ToString().Trim();
        }

        public static string ToHex(decimal input)
        {
            // The cast discards any fractional part. Unlike the list overloads, the trailing space
            // is kept.
            return "0x" + ((long)input).ToString("X2") + " ";
        }

        public static string ToHex(int input)
        {
            return "0x" + input.ToString("X2") + " ";
        }

        public static string ToHex(System.Collections.Generic.List<int> input)
        {
            var sb = new StringBuilder();

            foreach (var c in input)
            {
                sb.AppendFormat("0x{0:X2} ", c);
            }

            return sb.ToString().Trim();
        }

        public static byte[] HexAsciiToByteBuffer(string asciiString)
        {
            // Two characters make one byte, so the input is expected to have even length. For
            // "1F", '1' gives 1, the shift makes it 0x10, and OR with 0xF gives 0x1F.
            var byteBuffer = new byte[asciiString.Length / 2];
            var outputIndex = 0;
            for (var inputIndex = 0; inputIndex < asciiString.Length; inputIndex += 2)
            {
                var asciiChar = asciiString[inputIndex];
                byteBuffer[outputIndex] = HexAsciiNibbleToNibble(asciiChar);
                byteBuffer[outputIndex] <<= 4;

                asciiChar = asciiString[inputIndex + 1];
                byteBuffer[outputIndex] |= HexAsciiNibbleToNibble(asciiChar);

                outputIndex++;
            }

            return byteBuffer;
        }

        public static byte HexAsciiNibbleToNibble(char asciiNibble)
        {
            int value;

            if (asciiNibble >= '0' && asciiNibble <= '9')
            {
                value = asciiNibble - '0';
            }
            else if (asciiNibble >= 'A' && asciiNibble <= 'F')
            {
                value = asciiNibble - 'A' + 10;
            }
            else if (asciiNibble >= 'a' && asciiNibble <= 'f')
            {
                value = asciiNibble - 'a' + 10;
            }
            else
            {
                // Characters outside 0-9, A-F and a-f are read as zero rather than rejected.
                value = 0;
            }

            return (byte)value;
        }

        public static char NibbleToHexAsciiNibble(byte nibble)
        {
            // The upper bits are masked off, so 0x3C yields 'C'.
            var value = nibble & 0x0f;
            return _hexAsciiNumerals[value];
        }
    }
}
