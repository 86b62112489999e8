/*
 * Encrypts and decrypts strings with a passphrase, using Rijndael in CBC mode with PKCS7 padding.
 * Each Encrypt call draws a fresh random 32-byte salt and a fresh random 32-byte IV, derives a
 * 32-byte key from the passphrase and salt with Rfc2898DeriveBytes over 1000 iterations, and
 * returns Base64 of salt, IV and ciphertext joined in that order. Decrypt splits that layout apart
 * again and rederives the same key from the stored salt. Both methods must agree on Keysize and
 * DerivationIterations, or values already stored stop decrypting.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lorsavo.LorveVio.Core.Security
{
    public static class StringCipher
    {
        /// <summary>
        /// Keysize / 8 = 32 bytes is the derived key length and also the salt and IV width that
        /// Decrypt splits off; it matches the 32 bytes Generate256BitsOfRandomEntropy returns.
        /// </summary>
        private const int Keysize = 256;
        private const int DerivationIterations = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            var entropy1 = Generate256BitsOfRandomEntropy();
            var entropy2 = Generate256BitsOfRandomEntropy();

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // entropy1 serves as the salt, so the same passphrase yields a different key on every
            // call.
            var key = new Rfc2898DeriveBytes(passPhrase, entropy1, DerivationIterations).GetBytes(Keysize / 8);

            using (var rijndaelManaged = new RijndaelManaged())
            {
                // A 256-bit block needs a 32-byte IV, which is why entropy2 comes from the same
                // 32-byte generator.
                rijndaelManaged.BlockSize = Keysize;
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;

                using (var encryptor = rijndaelManaged.CreateEncryptor(key, entropy2))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Flushing writes the final padded block; without it the memory stream
                            // would be missing the last block and the output would be truncated.
                            cryptoStream.FlushFinalBlock();

                            // Output layout: bytes 0–31 are the salt, 32–63 the IV, then the
                            // ciphertext. For example, a 5-byte plaintext pads to one 32-byte
                            // block, giving 96 bytes, which encode to 128 Base64 characters.
                            var cipherTextBytes = entropy1;
                            cipherTextBytes = cipherTextBytes.Concat(entropy2).ToArray();
                            cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();

                            memoryStream.Close();
                            cryptoStream.Close();

                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);

            // Reverses Encrypt's layout: the first 32 bytes are the salt, the next 32 the IV, and
            // the rest the ciphertext.
            var entropy1 = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            var entropy2 = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - (Keysize / 8 * 2)).ToArray();

            var key = new Rfc2898DeriveBytes(passPhrase, entropy1, DerivationIterations).GetBytes(Keysize / 8);

            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.BlockSize = Keysize;
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;

                using (var decryptor = rijndaelManaged.CreateDecryptor(key, entropy2))
                {
                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding only adds bytes, so the ciphertext length bounds the
                            // plaintext length; decryptedByteCount is the number of bytes actually
                            // read, and only those go into the string.
                            var plainTextBytes = new byte[cipherTextBytes.Length];
                            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                            memoryStream.Close();
                            cryptoStream.Close();

                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }

        private static byte[] Generate256BitsOfRandomEntropy()
        {
            // Fresh bytes from the cryptographic random generator on every call, used for both the
            // salt and the IV.
            var randomBytes = new byte[32];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
