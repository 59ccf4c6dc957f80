/*
 * XOR transforms for ints and strings; applying either one twice with the same arguments returns
 * the original input.
 */
using System;

namespace BelviRen.Common
{
	public static class XOREncryption
	{
		public static int EncryptDecrypt(int input)
		{
			var intBytes = BitConverter.GetBytes(input);
			var outBytes = new byte[intBytes.Length];
			
			for (int i = 0; i < intBytes.Length; i++)
			{
				// Only the low byte of int.MaxValue survives the cast to byte, and that byte is
				// all ones, so every bit flips and the result is the bitwise complement of the
				// input.
				outBytes[i] = (byte) (intBytes[i] ^ int.MaxValue);
			}
			
			return BitConverter.ToInt32(outBytes, 0);
		}

		public static string EncryptDecrypt(string input, string key = "XOR_KEY_PLACEHOLDER")
		{
			char[] output = new char[input.Length];

			for (int i = 0; i < input.Length; i++)
			{
				// Key characters repeat cyclically: with a 3-character key, index 5 uses key[2].
				output[i] = (char)(input[i] ^ key[i % key.Length]);
			}

			return new string(output);
		}
	}
}
