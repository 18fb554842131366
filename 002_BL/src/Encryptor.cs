/*
 * Encrypts and decrypts strings with a passphrase. Encrypt derives a 16-byte key with PBKDF2
 * (Rfc2898DeriveBytes, 1000 iterations) over a fresh random 16-byte salt. It then encrypts the
 * UTF-8 bytes with Rijndael in CBC mode with PKCS7 padding under a random 16-byte IV, and returns
 * Base64 of salt, then IV, then ciphertext. Decrypt splits that same layout and repeats the
 * derivation to get the key back. Both methods return an empty string when any step throws.
 */
using Common.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BL
{
    public class Encryptor: IEncryptor
    {
        /// <summary>
        /// This value serves both as the block size in bits and, divided by 8, as the 16-byte key
        /// length.
        /// </summary>
        private const int KEY_SIZE = 128; 
        private const int DERIVATION_ITERATIONS = 1000;
        public string Decrypt(string cipherText, string passPhrase) {
            try {   
                var cipherBytes = Convert.FromBase64String(cipherText);
                // Layout check: 48 decoded bytes split into salt 0–15, IV 16–31 and ciphertext
                // 32–47.
                var saltStringBytes = cipherBytes.Take(16).ToArray();
                var ivStringBytes = cipherBytes.Skip(16).Take(16).ToArray();
                var cipherTextBytes = cipherBytes.Take(cipherBytes.Length).Skip(16 + 16).Take(cipherBytes.Length - (16 + 16)).ToArray();


                // The salt and iteration count must match those used by Encrypt, or a different
                // key comes out and unpadding fails.
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DERIVATION_ITERATIONS)) {
                    var keyBytes = password.GetBytes(KEY_SIZE / 8);
                    using (var symmetricKey = new RijndaelManaged()) {
                        symmetricKey.BlockSize = KEY_SIZE;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes)) {
                            using (var memoryStream = new MemoryStream(cipherTextBytes)) {
                                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                                    // Removing the padding never makes the plaintext longer than
                                    // the ciphertext, so this buffer is always large enough.
                                    var plainTextBytes = new byte[cipherTextBytes.Length];
                                    // Reads until the stream ends; the returned count trims the
                                    // padding off the buffer.
                                    var decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {
                // Bad Base64, a wrong passphrase and truncated input all end here.
                return "";
            }
        }

        public string Encrypt(string plainText, string passPhrase) {
            try {
                // A new salt and IV on each call make equal plaintexts encrypt to different
                // outputs.
                var saltStringBytes = Generate128BitsOfRandomEntropy();
                var ivStringBytes = Generate128BitsOfRandomEntropy();
                var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DERIVATION_ITERATIONS)) {
                    var keyBytes = password.GetBytes(KEY_SIZE / 8);
                    using (var symmetricKey = new RijndaelManaged()) {
                        symmetricKey.BlockSize = KEY_SIZE;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes)) {
                            using (var memoryStream = new MemoryStream()) {
                                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                    // This writes the padded last block into the memory stream
                                    // before it is read. For example, 5 plaintext bytes pad to 16,
                                    // giving 48 bytes in total and 64 Base64 characters.
                                    cryptoStream.FlushFinalBlock();
                                    // The salt and IV are stored in the clear ahead of the
                                    // ciphertext so that Decrypt can read them back.
                                    var cipherTextBytes = saltStringBytes.Concat(ivStringBytes).ToArray().Concat(memoryStream.ToArray()).ToArray();
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Convert.ToBase64String(cipherTextBytes);
                                }
                            }
                        }
                    }

                }
            } catch (Exception) {
                // Any failure, including an encoding or cryptography error, returns an empty
                // string instead of throwing.
                return "";
            }
        }

        private byte[] Generate128BitsOfRandomEntropy() {
            var randomBytes = new byte[16];
            using (var rngCsp = new RNGCryptoServiceProvider()) {
                // Fill the array with cryptographically secure random bytes.
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
