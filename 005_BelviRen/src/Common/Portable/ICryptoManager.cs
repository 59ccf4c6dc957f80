/*
 * Declares signing, decryption, MD5 hashing and two EncryptDecrypt overloads. One overload works
 * on an int; the other works on a string and takes an optional key argument.
 */
namespace BelviRen.Common.Portable
{
    public interface ICryptoManager
    {
        string GetSignature(string data, string encryptionKey);
        string Decrypt(string data, string encryptionKey);
        int EncryptDecrypt(int input);
        string EncryptDecrypt(string input, string key = "ENCRYPTION_KEY_PLACEHOLDER");
        string GetMd5Hash(string input);
    }
}
