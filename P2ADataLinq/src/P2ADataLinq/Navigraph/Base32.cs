/*
 * Converts between bytes and text in 5-bit groups over a 32-character alphabet, with no padding
 * characters added. Encode reads the bytes most significant bit first and writes one character per
 * 5 bits, filling the last group with zero bits. Decode does the reverse: it ORs each character's
 * 5-bit value into a zeroed output array and drops leftover bits that do not fill a whole byte.
 * Both methods track a bit position within the current byte, from 0 to 7, that advances by 5
 * modulo 8.
 */
using System;
using System.Text;

namespace P2ADataLinq.Navigraph
{
    internal static class Base32
    {


        /// <summary>
        /// The index into this string is the 5-bit value: A-Z are 0-25 and the digits 2-7 are
        /// 26-31.
        /// </summary>
        private static string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        /// <summary>
        /// Decode indexes this table by character code minus '0'; an entry of 255 marks a character
        /// that Decode skips.
        /// </summary>
        private static int[] decodeTable = new int[] { // char to value lookup table
            255,255,26, 27, 28, 29, 30, 31,255,255,255,255,255,255,255,255,255,  0,  1,  2,  3,  4,  5,  6,
             7,  8,  9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22,
            23, 24, 25,255,255,255,255,255,255,
             0,  1,  2,  3,  4,  5,  6,  7,  8,  9, 10, 11, 12, 13, 14, 15,
            16, 17, 18, 19, 20, 21, 22, 23, 24, 25,255,255,255,255,255
        };

        /// <summary>
        /// The output has one character per started 5-bit group, so its length is the ceiling of
        /// length*8/5. For example, the single byte 0xFF encodes as "74". Offset and length must
        /// lie within data or the array access throws.
        /// </summary>
        public static string Encode(byte[] data, int offset, int length)
        {
            int end = offset + length;

            // Bit offset, counted from the most significant bit, where the next 5-bit group starts
            // in data[offset].
            int bitPosition = 0;    // current position
            int residual = 0; // residual bit values

            int b = 0;
            int index;
            int nextByte;

            StringBuilder builder = new StringBuilder((length + 7) * 8 / 5);
            while (offset < end) {

                b = data[offset];
                // From position 4 onward fewer than 5 bits remain in this byte, so the group spans
                // into the next byte.
                if (bitPosition > 3) {
                    // use the next byte
                    if ((offset + 1) < end) {
                        nextByte = data[offset + 1];
                    } else { // the next byte is not there
                        // Past the end, the missing low bits count as zero, which completes the
                        // final character.
                        nextByte = 0;
                    }
                    residual = b & (0xff >> bitPosition);
                    // The new position equals the number of bits borrowed from the next byte.
                    // Example: from position 5, residual keeps the low 3 bits and the position
                    // becomes 2, so those bits shift left by 2 and the top 2 bits of nextByte fill
                    // the gap.
                    bitPosition = (bitPosition + 5) % 8;index = residual << bitPosition;
                    index |= nextByte >> (8 - bitPosition);
                    // The group ended inside the next byte, so that byte becomes current at the
                    // new position.
                    offset++;
                } else {
                    // The group lies wholly inside this byte: it is shifted down to the low 5 bits
                    // and masked.
                    index = (b >> (8 - (bitPosition + 5))) & 0x1F;

                    bitPosition = (bitPosition + 5) % 8;
                    // Starting at position 3, the group ends on the byte's last bit, so the
                    // position wraps to 0 and the next byte starts.
                    if (bitPosition == 0) {
                        offset++;
                    }
                }

                builder.Append(alphabet[index]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads length characters from offset. A character outside the table's range, or one that
        /// maps to 255, is skipped without using any bits, but it still counts toward length when
        /// the output is sized. A null text throws.
        /// </summary>
        public static byte[] Decode(string text, int offset, int length)
        {

            if (text == null)
            {
                throw new Exception();
            }

            int end = offset + length;

            int bitPosition;          // current position
            int tableIndex;                    // current character converted to a lookup table index
            int outputIndex;                    // current output byte
            int value;

            // The output holds all decoded bits rounded down to whole bytes; the leftover bits are
            // zero padding. For example, 2 characters give 10 bits, so 1 byte.
            byte[] result = new byte[(length * 5) / 8];
            bitPosition = 0;
            outputIndex = 0;

            while (offset < end && outputIndex < result.Length) {
                tableIndex = text[offset] - '0';
                if (tableIndex >= 0 && tableIndex < decodeTable.Length) {
                    value = decodeTable[tableIndex];
                    if (value != 0xFF) {
                        // Positions 0 to 3 leave room for all 5 bits in the current byte.
                        if (bitPosition <= 3) {
                            // convert the base 32
                            // remove the residual bits
                            bitPosition = (bitPosition + 5) % 8;
                            if (bitPosition == 0) {
                                // Only the old position 3 reaches this line: the value fills the
                                // byte's low 5 bits exactly and completes it.
                                result[outputIndex] |= (byte)value;
                                outputIndex++;
                                if (outputIndex >= result.Length) {
                                    break;
                                }
                            } else {
                                // The value lands in the upper bits. For example, at old position
                                // 0 it shifts left by 3 into bits 7 to 3.
                                result[outputIndex] |= (byte)(value << (8 - bitPosition));
                            }

                        } else {
                            // convert the base 32
                            // preserve the residual bits

                            bitPosition = (bitPosition + 5) % 8;

                            // Positions 4 to 7 overflow: the high bits finish the current byte and
                            // the low bits start the next one. Example: after value 31 shifted
                            // left by 3 gives 0xF8, value 28 arriving at position 5 moves to
                            // position 2 and adds 28>>2 = 7, which makes 0xFF.
                            result[outputIndex] |= (byte)(value >> bitPosition);
                            outputIndex++;

                            if (outputIndex >= result.Length) {
                                // Stop once the output is full; any later characters would only
                                // carry padding bits.
                                break;
                            }

                            // The byte cast drops the bits already written, which leaves the low
                            // bitPosition bits at the top of the new byte.
                            result[outputIndex] |= (byte)(value << (8 - bitPosition));
                        }
                    }
                }
                offset++;
            }

            return result;
        }
    }
}
