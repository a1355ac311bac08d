/*
 * Encrypts byte arrays with AES in CBC mode with PKCS7 padding, a 128-bit block and a key built
 * from the ENCRYPT_KEY constant. CreateIV supplies a random IV, which the caller passes to
 * EncryptByteArray. The ciphertext does not carry the IV, so the caller must keep it to decrypt.
 * Both methods return null instead of throwing on any failure, so callers must check for null.
 */
using System.Text;
using System.Security.Cryptography;

namespace MineRel
{
    public static class EncryptManager
    {
        /// <summary>
        /// Encrypt Key
        /// </summary>
        private static readonly string ENCRYPT_KEY = "KEY_PLACEHOLDER!";
        
        /// <summary>
        /// Encrypt Block Size
        /// </summary>
        private static readonly int ENCRYPT_BLOCK_SIZE = 128;

        /// <summary>
        /// Encrypt Key Size
        /// </summary>
        private static readonly int ENCRYPT_KEY_SIZE = 128;

        public static byte[] CreateIV()
        {
            byte[] IVrandom;
            try
            {
#pragma warning disable SEC0116 // Consider using 'ECDiffieHellman' instead of less secure 'AesManaged'.
                // The same settings as EncryptByteArray are used so the IV length matches its
                // block size of 128 bits, i.e. 16 bytes.
                AesManaged aes = new AesManaged()
                {
                    BlockSize = ENCRYPT_BLOCK_SIZE,
                    KeySize = ENCRYPT_KEY_SIZE,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };
#pragma warning restore SEC0116 // Consider using 'ECDiffieHellman' instead of less secure 'AesManaged'.
                // GenerateIV fills IV with random bytes, so each call yields a fresh IV.
                aes.GenerateIV();
                IVrandom = aes.IV;
            }
            catch
            {
                return null;
            }

            return IVrandom;
        }


        public static byte[] EncryptByteArray(byte[] plainData, byte[] iv)
        {
            // Null or empty input returns null rather than a one-block ciphertext of pure padding.
            if (plainData == null || plainData.Length == 0)
            {
                return null;
            }
            byte[] encryptedBytes;
            try
            {
#pragma warning disable SEC0116 // Consider using 'ECDiffieHellman' instead of less secure 'AesManaged'.
                // An IV that is null or not 16 bytes, or key bytes of an invalid AES length, makes
                // a setter throw, and the catch below then returns null.
                using (ICryptoTransform encryptor = new AesManaged()
                {
                    BlockSize = ENCRYPT_BLOCK_SIZE,
                    KeySize = ENCRYPT_KEY_SIZE,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    IV = iv,
                    Key = Encoding.UTF8.GetBytes(ENCRYPT_KEY)
                }.CreateEncryptor())
#pragma warning restore SEC0116 // Consider using 'ECDiffieHellman' instead of less secure 'AesManaged'.
                {
                    // PKCS7 always adds padding, so the output is the input length rounded up to
                    // the next multiple of 16, e.g. 20 bytes give 32 and 16 bytes give 32.
                    encryptedBytes = encryptor.TransformFinalBlock(plainData, 0, plainData.Length);
                    return encryptedBytes;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
