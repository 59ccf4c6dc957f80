/*
 * Gives the shared crypto interface its Android implementation: AES-128 in CBC mode with PKCS7
 * padding, MD5 hex digests, and XOR helpers delegated to XOREncryption. GetSignature encrypts and
 * Base64-encodes, and Decrypt reverses it, so both must derive the key and IV the same way from
 * the same key string. Both return null when either argument is null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BelviRen.Common.Portable;

namespace BelviRen.Common
{
	public class CryptoManager : ICryptoManager
	{
		public string GetSignature(string data, string encryptionKey)
		{
			if(data == null || encryptionKey == null)
			{
                return null;
			}

            string result;
		    var buffer = Encoding.UTF8.GetBytes(data);
            
            using (var algorithm = Aes.Create())
            {
                // Only the first 16 UTF-8 bytes of the key are used, and the same bytes also serve
                // as the IV; a 21-character ASCII key loses its last 5, and a key under 16 bytes
                // is rejected on assignment.
                var keyMaterial = Encoding.UTF8.GetBytes(encryptionKey).Take(16).ToArray();
                algorithm.Mode = CipherMode.CBC;
                algorithm.Padding = PaddingMode.PKCS7;
                algorithm.KeySize = 128;
                algorithm.BlockSize = 128;
                algorithm.Key = keyMaterial;
				algorithm.IV = keyMaterial;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(buffer, 0, buffer.Length);
                        // Closing writes the final padded block; without it ToArray would miss it,
                        // so 5 input bytes come out as one 16-byte block, 24 Base64 characters.
                        cryptoStream.Close();
                    }
                    result = Convert.ToBase64String(memoryStream.ToArray());
                }
            }

            return result;
		}

        public string Decrypt(string data, string encryptionKey)
        {
            if (data == null || encryptionKey == null)
            {
                return null;
            }

            string result;
			// Input that is not valid Base64 throws here, before any decryption.
			var buffer = Convert.FromBase64String(data);

			using (var algorithm = new AesManaged())
			{
				var keyMaterial = Encoding.UTF8.GetBytes(encryptionKey).Take(16).ToArray();
                algorithm.Mode = CipherMode.CBC;
                algorithm.Padding = PaddingMode.PKCS7;
                algorithm.KeySize = 128;
                algorithm.BlockSize = 128;
				algorithm.Key = keyMaterial;
				algorithm.IV = keyMaterial;
				ICryptoTransform decryptor = algorithm.CreateDecryptor();
                using (MemoryStream memoryStream = new MemoryStream(buffer))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {                        
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            result = reader.ReadToEnd();                    
                        }
                    }
                }
            }
		    return result;
		}

		public string GetMd5Hash(string input)
		{
			using (var md5 = MD5.Create())
			{
				var data = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
				var sBuilder = new StringBuilder();

				// Each byte becomes two lowercase hex digits, giving 32 characters.
				for (var i = 0; i < data.Length; i++)
					sBuilder.Append(data[i].ToString("x2"));

				return sBuilder.ToString();
			}
		}

        public int EncryptDecrypt(int input)
        {
            return XOREncryption.EncryptDecrypt(input);
        }

        public string EncryptDecrypt(string input, string key = "XOR_KEY_PLACEHOLDER") {
            return XOREncryption.EncryptDecrypt(input, key);
        }
	}
}
