/*
 * Reversible XOR transforms for an int and for a string. Applying either one twice with the same
 * key gives back the input.
 */
using System;

namespace BelviRen.Common
{
    public class XOREncryption
    {
        public static int EncryptDecrypt(int input)
        {
            var bytes = BitConverter.GetBytes(input);

            for (int i = 0; i < bytes.Length; i++)
            {
                // The low byte of int.MaxValue is 0xFF, so each byte is bit-inverted. For example,
                // 0x01 becomes 0xFE and the whole int becomes ~input.
                bytes[i] = (byte)(bytes[i] ^ int.MaxValue);
            }

            return BitConverter.ToInt32(bytes, 0);
        }
        public static string EncryptDecrypt(string input, string key = "XOR_KEY_PLACEHOLDER")
        {
            char[] output = new char[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                // Character i is XORed with key character i mod key length, cycling the key. An
                // empty input returns an empty string.
                output[i] = (char)(input[i]^key[i % key.Length]);
            }

            return new string(output);
        }

    }
}
