/*
 * Crypto helper contract: signature computation, decryption, and EncryptDecrypt overloads for int
 * and for string, where the string overload has an optional key.
 */
namespace BelviRen.Common.Portable
{
    public interface ICryptoManager
    {
        string GetSignature(string data, string encryptionKey);
        string Decrypt(string data, string encryptionKey);

        int EncryptDecrypt(int input);
        string EncryptDecrypt(string input, string key = "ENCRYPTION_KEY_PLACEHOLDER");
    }
}
