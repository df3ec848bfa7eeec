/*
 * Declares string encryption and decryption, each taking its key as an explicit argument.
 */
namespace TorleLin.UI
{
    public interface IEncryptionService
    {
        string Encrypt(string clearValue, string encryptionKey);
        string Decrypt(string encryptedValue, string encryptionKey);
    }
}
