/*
 * Turns strings into Base64 AES ciphertext and back. Text is UTF-8 encoded, passed through one
 * encryptor or decryptor that the constructor builds once with PKCS7 padding, and then Base64
 * encoded or decoded.
 */
using System.Security.Cryptography;
using System.Text;
using System;
namespace ValriVik.ClusterResource
{
    internal class ResourceCrypto
    {
        ICryptoTransform encryptor;
        ICryptoTransform decryptor;
        public ResourceCrypto()
        {
            byte[] encryptionKey = new byte[32]; // placeholder key
            byte[] iVector = new byte[16]; // placeholder IV

            AesManaged crypt = new AesManaged();
            crypt.Key = encryptionKey;
            crypt.IV = iVector; // Just for simplificy; not an optimal solution

            crypt.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            // Both transforms are kept for the life of the object, and every call hands its whole
            // buffer to TransformFinalBlock.
            encryptor = crypt.CreateEncryptor();
            decryptor = crypt.CreateDecryptor();
        }

        public string ToSecureText(string clearText)
        {
            byte[] clearData = UTF8Encoding.UTF8.GetBytes(clearText);
            byte[] encrypted = encryptor.TransformFinalBlock(clearData, 0, clearData.Length);
            return Convert.ToBase64String(encrypted);
       }
        
        public string ToClearText(string secureText)
        {
                // Input that is not valid Base64 makes Convert.FromBase64String throw before any
                // decryption is attempted.
                byte[] encrypted = Convert.FromBase64String(secureText);
                byte[] clearData = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
                return UTF8Encoding.UTF8.GetString(clearData);
        }
    }
}
