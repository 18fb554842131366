/*
 * Provides passphrase-based encryption, XML signing and signature checks, and a hash-based machine
 * fingerprint. Encrypt derives a 16-byte key from the passphrase with PBKDF2 and a random salt,
 * encrypts with 128-bit-block Rijndael in CBC mode, and returns Base64 of salt, IV and ciphertext.
 * Decrypt slices that exact layout apart again, so both methods depend on the same constants.
 * CreateHash and VerifyHash both enumerate machine criteria through ReflectionHandler, read each
 * one with the flag from UseWmicCmd, and hash the values with ComputeSha256Hash. The two logging
 * delegates passed to the constructor are optional.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Torrelia.License.Interfaces;

namespace Torrelia.License.Handlers
{
    internal class CryptoHandler : ICrypto
    {
        #region Fields

        /// <summary>
        /// Serves as the block size in bits and, divided by 8, as the byte length of the salt, IV
        /// and key: 128 / 8 = 16 bytes each.
        /// </summary>
        private const int _keysize = 128;
        /// <summary>
        /// PBKDF2 iteration count. Encrypt and Decrypt must use the same value, or they derive
        /// different keys and decryption fails.
        /// </summary>
        private const int _derivationIterations = 1000;
        private Action<string> _logDebug;
        private Action<string> _logError;

        #endregion

        #region Constructors

        /// <summary>
        /// Either delegate may be null; every call goes through ?.Invoke, so logging is then
        /// skipped.
        /// </summary>
        public CryptoHandler(Action<string> logD = null, Action<string> logE = null)
        {
            _logDebug = logD;
            _logError = logE;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Expects the layout Encrypt produces: decoded bytes 0-15 are the salt, 16-31 the IV, and
        /// the rest the ciphertext. A 48-byte decoded input therefore leaves 16 bytes, one cipher
        /// block. Input that is not Base64 throws FormatException.
        /// </summary>
        public string Decrypt(string cipherText, string passPhrase)
        {
            byte[] cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            byte[] saltStringBytes = cipherTextBytesWithSaltAndIv.Take(_keysize / 8).ToArray();
            byte[] ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(_keysize / 8).Take(_keysize / 8).ToArray();
            // Everything after the first 32 bytes is ciphertext.
            byte[] cipherTextBytes =
                cipherTextBytesWithSaltAndIv.Skip((_keysize / 8) * 2)
                    .Take(cipherTextBytesWithSaltAndIv.Length - ((_keysize / 8) * 2))
                    .ToArray();
            // The stored salt and the same iteration count regenerate the key Encrypt used.
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, _derivationIterations);
            byte[] keyBytes = password.GetBytes(_keysize / 8);
            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                // The block size matches the 16-byte IV. The key length comes from keyBytes, 16
                // bytes here, so the key is 128 bits.
                symmetricKey.BlockSize = _keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Twice the ciphertext length is more than enough, because the
                            // plaintext is never longer than the ciphertext once padding is
                            // removed.
                            byte[] plainTextBytes = new byte[(cipherTextBytes.Length * 2)];
                            int decryptedByteCount = 0;
                            int count = 0;
                            // Reads chunks into the buffer at the running offset until the stream
                            // reports zero bytes, which happens after the final block has been
                            // unpadded.
                            while ((count = cryptoStream.Read(plainTextBytes, decryptedByteCount, 64)) > 0)
                            {
                                decryptedByteCount += count;
                            }

                            // Decodes only the bytes actually produced, not the whole buffer.
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A fresh salt and IV on every call mean the same plaintext and passphrase give different
        /// output each time. Decrypt recovers both from the output's prefix.
        /// </summary>
        public string Encrypt(string plainText, string passPhrase)
        {
            byte[] saltStringBytes = Generate128BitsOfRandomEntropy();
            byte[] ivStringBytes = Generate128BitsOfRandomEntropy();
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, _derivationIterations);
            byte[] keyBytes = password.GetBytes(_keysize / 8);
            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                symmetricKey.BlockSize = _keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Writes the final PKCS7-padded block; without this the memory stream
                            // would lack the last block. Padding always adds 1-16 bytes, so 5
                            // plaintext bytes become 16 ciphertext bytes, 48 bytes with salt and
                            // IV, and 64 Base64 characters.
                            cryptoStream.FlushFinalBlock();
                            // The prefix order, salt then IV, must match the slicing in Decrypt.
                            byte[] cipherTextBytes = saltStringBytes;
                            cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                            cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Signs the whole document with an enveloped XML signature, appends the Signature element
        /// under the root, and overwrites the file in place. It returns true or throws. With a null
        /// XmlResolver, external resources are not resolved while loading. Preserving whitespace
        /// keeps the signed content byte-for-byte as it is saved.
        /// </summary>
        public bool SignFile(string filePath, X509Certificate2 cert)
        {
            XmlDocument xmlDoc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
            xmlDoc.Load(filePath);

            SignedXml signedXml = new SignedXml(xmlDoc)
            {
                SigningKey = cert?.PrivateKey,
            };

            // An empty Uri makes the reference cover the whole document.
            Reference reference = new Reference
            {
                Uri = string.Empty
            };

            // The enveloped transform leaves the Signature element out of the digest, so appending
            // it afterwards does not change the signed content.
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            XmlElement signature = signedXml.GetXml();
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(signature, true));
            xmlDoc.Save(filePath);

            return true;
        }

        /// <summary>
        /// Returns false for a null certificate. Otherwise it verifies the first element named
        /// Signature against the certificate's key. Passing true to CheckSignature checks the
        /// signature value only, not the certificate chain. A document with no Signature element
        /// gives a null node, and LoadXml then throws.
        /// </summary>
        public bool ValidateSignature(byte[] file, X509Certificate2 cert)
        {
            if (cert == null)
            {
                return false;
            }

            // Keeps the same whitespace and resolver settings as SignFile so the content hashes
            // the same as when it was signed.
            XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };

            using (MemoryStream ms = new MemoryStream(file))
            {
                xmlDoc.Load(ms);

                SignedXml signedXml = new SignedXml(xmlDoc);

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");

                signedXml.LoadXml((XmlElement) nodeList[0]);

                bool signedXmlChecked = signedXml.CheckSignature(cert, true);
                return signedXmlChecked;
            }
        }

        /// <summary>
        /// Returns null for null or empty input. Otherwise it returns the first 10 lowercase hex
        /// characters of the SHA-256 of the UTF-8 bytes. For example, "abc" hashes to
        /// ba7816bf8f01... and yields "ba7816bf8f".
        /// </summary>
        public string ComputeSha256Hash(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
                return null;

            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < bytes.Length; i++)
                {
                    // "x2" writes two lowercase hex digits per byte, and VerifyHash lowercases the
                    // stored hashes to compare against this form.
                    builder.Append(bytes[i].ToString("x2"));
                }

                string result = builder.ToString().Substring(0, 10);
                // The log line includes the raw input next to its hash.
                _logDebug?.Invoke($"Torrelia.License | ComputeSha256Hash - {rawData} = [{result}]");
                
                return result;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills 16 bytes from the operating system's cryptographic random generator; used for both
        /// the salt and the IV.
        /// </summary>
        private static byte[] Generate128BitsOfRandomEntropy()
        {
            var randomBytes = new byte[16]; // 16 Bytes will give us 128 bits.
            RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
            // Fill the array with cryptographically secure random bytes.
            rngCsp.GetBytes(randomBytes);
            return randomBytes;
        }
        
        /// <summary>
        /// Returns true only when constructing a ManagementClass for win32_processor throws. The
        /// result is passed as the flag to every criterion's Get.
        /// </summary>
        public  bool UseWmicCmd()
        {
            bool result = false;

            try
            {
                _ = new ManagementClass("win32_processor");
            }
            catch (Exception)
            {
                _logDebug?.Invoke("Torrelia.License | Wmic will be used");
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Counts the criteria whose current non-null hash equals any entry of the supplied list,
        /// lowercasing entries and skipping null ones. Each criterion counts at most once, so
        /// duplicate list entries add nothing. It passes when the count is at least licenseStrength
        /// + 1: strength 2 needs 3 matches, and strength 0 needs 1.
        /// </summary>
        public bool VerifyHash(IList<string> hash, int licenseStrength)
        {
            var countStrength = 0;

            var machineDetectedChangeProps = ReflectionHandler<IMachineCriteria>.GetModels(_logError);

            // Evaluated once so every criterion is read with the same flag.
            bool shouldUseWmic = UseWmicCmd();
            foreach (var prop in machineDetectedChangeProps)
            {
                var currProp = ComputeSha256Hash(prop.Get(shouldUseWmic));
                if (!string.IsNullOrEmpty(currProp) &&
                    hash.Any(x => x?.ToLower() == currProp))
                {
                    countStrength++;
                }
            }

            _logDebug?.Invoke($"Torrelia.License | VerifyHash - Actual strength count [{countStrength}], Minimum strength count from license = [{licenseStrength + 1}]");

            bool isMachineVerified = countStrength >= licenseStrength + 1;

            return isMachineVerified;
        }

        /// <summary>
        /// Hashes each criterion in enumeration order and joins the hashes with commas. A criterion
        /// with a null or empty value adds a null entry, which Join renders as empty, for example
        /// "a1b2c3d4e5,,0f9e8d7c6b".
        /// </summary>
        public string CreateHash()
        {
            var listOfValidProps = ReflectionHandler<IMachineCriteria>.GetModels(_logError);

            List<string> hashValues = new List<string>();

            bool shouldUseWmic = UseWmicCmd();
            foreach (var prop in listOfValidProps)
            {
                hashValues.Add(ComputeSha256Hash(prop.Get(shouldUseWmic)));
            }

            string hash = string.Join(",", hashValues.ToArray());

            return hash;
        }

        /// <summary>
        /// Hashes the UTF-16LE bytes of the text with SHA-256, then has VerifyData hash that digest
        /// again. The signature must therefore be over the SHA-256 digest bytes, using PKCS#1 v1.5
        /// padding. The cast throws if the certificate's public key is not RSA.
        /// </summary>
        public bool VerifySignedData(string text, byte[] signature, X509Certificate2 certificate)
        {
            var rsa = (RSA) certificate.PublicKey.Key;
            byte[] data = SHA256.Create().ComputeHash(new UnicodeEncoding().GetBytes(text));
            return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        #endregion
    }
}
