/*
 * Checks that the encrypted preference store keeps a value across a save and a host reset while
 * the raw preference holds no plaintext. It also checks that the string cipher gives different
 * ciphertexts for the same input yet decrypts them with the right passphrase.
 */
using System.Security.Cryptography;
using Lorsavo.LorveVio.Core.Security;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class SecurityTests : EngineTest
    {
        [Fact]
        public void SecurePrefsAreStoredEncryptedAndSurviveARestart()
        {
            SecurePlayerPrefs.SetString("token", "secret value");
            SecurePlayerPrefs.Save();
            // The test name treats this reset as a restart, so the reads below must come from what
            // Save stored.
            Host.Reset();

            Assert.True(SecurePlayerPrefs.HasKey("token"));
            Assert.Equal("secret value", SecurePlayerPrefs.GetString("token"));
            // Reading the key through plain PlayerPrefs gives the stored ciphertext, which must
            // not contain the plaintext.
            Assert.DoesNotContain("secret", PlayerPrefs.GetString("token"));
            Assert.Null(SecurePlayerPrefs.GetString("missing"));

            SecurePlayerPrefs.DeleteKey("token");
            Assert.False(SecurePlayerPrefs.HasKey("token"));
        }

        [Fact]
        public void CipherDecryptsItsOwnOutputOnlyWithThePassphrase()
        {
            var first = StringCipher.Encrypt("text", "pass");
            var second = StringCipher.Encrypt("text", "pass");

            // Equal inputs give different outputs, so each call adds something random, yet both
            // outputs still decrypt.
            Assert.NotEqual(first, second);
            Assert.Equal("text", StringCipher.Decrypt(first, "pass"));
            // A wrong key mostly breaks the padding; when the padding happens to check out, the text is garbage.
            string wrong = null;
            try { wrong = StringCipher.Decrypt(first, "wrong"); } catch (CryptographicException) { }
            Assert.NotEqual("text", wrong);
        }
    }
}
