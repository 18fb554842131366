/*
 * Exercises the licence Manager against a real store. Init is checked for turning user details
 * into an encrypted licence request while saving the user, and for refusing bad input before
 * anything is saved. Activate is handed a licence for this machine that was signed with the wrong
 * key. Each test builds its own Manager over its own temporary folder, and Dispose removes that
 * folder. The private Decrypt and Encrypt helpers let the test read the request Init produces and
 * build input that Activate accepts.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Torrelia.License;
using Torrelia.License.Enums;
using Torrelia.License.Handlers;
using Torrelia.License.Models;
using Torrelia.License.Models.LMS_DMZ;
using Xunit;

namespace NotaryArchive.Tests.TorreliaLicense
{
    /// <summary>
    /// The licence library as 007 drives it: the non-shareable Manager over a licence store in a
    /// temporary folder (lms.db). On Linux the machine fingerprint is the NIC MAC and machine name.
    /// </summary>
    public sealed class ManagerTests : IDisposable
    {
        private const string ProductId = "test-product";
        /// <summary>
        /// xUnit creates a new class instance for every test, so the fresh GUID gives each test an
        /// empty store of its own.
        /// </summary>
        private readonly string _store = Path.Combine(Path.GetTempPath(), "torrelia-" + Guid.NewGuid().ToString("N"));
        private readonly Manager _manager;

        public ManagerTests()
        {
            Directory.CreateDirectory(_store);
            // Both callbacks do nothing, so nothing the Manager reports through them is checked
            // here.
            _manager = new Manager(ProductId, _ => { }, _ => { }, "http://127.0.0.1:9/", _store);
        }

        public void Dispose()
        {
            // An IOException is swallowed so that a file still held open cannot fail an otherwise
            // passing test; the folder is then left in the temp path.
            try { Directory.Delete(_store, true); } catch (IOException) { }
        }

        private static UserInfo User(string id, string email) =>
            new UserInfo { Id = id, Name = "Dana Levi", Email = email, Phone = "0501234567" };

        [Fact]
        public async Task Init_BuildsEncryptedRequestWithMachineHashesAndSavesUser()
        {
            var response = await _manager.Init(User("123456782", "dana@example.com"));

            Assert.Equal(LicenseStatus.Init, response.Status);
            // The request is only exposed as cipher text, so Decrypt reverses it using the product
            // id as the password.
            var request = JObject.Parse(Decrypt(response.HashedLicenseRequest));
            Assert.Equal(ProductId, (string)request["ProductId"]);
            Assert.Equal("123456782", (string)request["Id"]);
            Assert.Equal("dana@example.com", (string)request["Email"]);
            // Entries in the hash list may be empty, so the test requires at least one non-empty
            // machine hash.
            Assert.Contains(request["Hash"].Values<string>(), h => !string.IsNullOrEmpty(h));
            var saved = _manager.GetUserInfo();
            Assert.Equal("123456782", saved.Id);
            Assert.Equal("dana@example.com", saved.Email);
        }

        [Theory]
        [InlineData("123456789", "dana@example.com")] // check digit wrong
        [InlineData("12345678", "dana@example.com")]  // eight digits
        [InlineData("123456782", "dana@")]            // e-mail invalid
        public async Task Init_RefusesInvalidIdOrEmail(string id, string email)
        {
            var response = await _manager.Init(User(id, email));

            // Together these three asserts show the refusal happens before any request is built or
            // any user is stored.
            Assert.Equal(LicenseStatus.Unverified, response.Status);
            Assert.Null(response.HashedLicenseRequest);
            Assert.Null(_manager.GetUserInfo());
        }

        [Fact]
        public async Task Activate_RefusesKeyNotSignedByEmbeddedCertificate()
        {
            // A licence for this machine, complete but signed with a throwaway key: only the
            // signature check against the embedded certificate can refuse it.
            var request = JObject.Parse(Decrypt((await _manager.Init(User("123456782", "dana@example.com"))).HashedLicenseRequest));
            var handler = new LmsLicenseHandler();
            var license = new UsageInformation
            {
                CreationTime = DateTime.UtcNow.Date,
                ExpirationTime = DateTime.UtcNow.Date.AddYears(1),
                LicenseId = "L-1",
                CustumerId = "123456782",
                Hash = request["Hash"].Values<string>().Where(h => !string.IsNullOrEmpty(h)).ToArray(),
                VerifiedAgainst = new bool[0],
                LicenseProperty = new Dictionary<string, LicenseParameters>(),
                LicenseStrength = 0,
            };
            // The licence is serialized, read back as licence data, wrapped in an
            // LMSResponsePayload and serialized again. Signature is still unset at this point, so
            // it is not part of the signed text.
            var body = handler.Serialize(new LMSResponsePayload(handler.DeserializeLicenseData(handler.Serialize(license))));
            using (var rsa = RSA.Create(2048))
            {
                // SignData hashes its input again with SHA-256, so the signature covers the hash
                // of this UTF-16 digest.
                var digest = SHA256.HashData(Encoding.Unicode.GetBytes(body));
                license.Signature = Convert.ToBase64String(rsa.SignData(digest, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }

            // The licence is passed in the same encrypted form the library produces. The
            // IsLicenseBelongToCurrentMachine check confirms the refused licence left nothing
            // active.
            Assert.Equal(LicenseStatus.WrongSignature, _manager.Activate(Encrypt(handler.Serialize(license))));
            Assert.False(_manager.IsLicenseBelongToCurrentMachine());
        }

        // The library's AES format (CryptoHandler): base64(salt16 | iv16 | AES-128-CBC), key from
        // PBKDF2-SHA1 x1000 over the product id.
        private static string Decrypt(string cipherText)
        {
            // The layout is bytes 0 to 15 salt, 16 to 31 IV, and 32 onward cipher text. For
            // example, a 64-byte input leaves 32 bytes, or two AES blocks, to decrypt.
            var all = Convert.FromBase64String(cipherText);
            using var aes = Aes(all.Take(16).ToArray());
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.Skip(32).ToArray(), all.Skip(16).Take(16).ToArray()));
        }

        private static string Encrypt(string plainText)
        {
            // A new random salt and IV are used on every call, so the same text never encrypts to
            // the same string twice.
            var salt = RandomNumberGenerator.GetBytes(16);
            var iv = RandomNumberGenerator.GetBytes(16);
            using var aes = Aes(salt);
            return Convert.ToBase64String(salt.Concat(iv).Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv)).ToArray());
        }

        private static System.Security.Cryptography.Aes Aes(byte[] salt)
        {
            var aes = System.Security.Cryptography.Aes.Create();
            // The 16-byte output gives the 128-bit key. Because the key depends on the salt, each
            // message has its own key.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(ProductId, salt, 1000, HashAlgorithmName.SHA1, 16);
            return aes;
        }
    }
}
