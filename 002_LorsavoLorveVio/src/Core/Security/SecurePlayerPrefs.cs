/*
 * Wraps Unity's PlayerPrefs so that string values are stored encrypted. SetString runs the value
 * through StringCipher.Encrypt with a fixed passphrase before writing it, and GetString reverses
 * that with StringCipher.Decrypt. Key checks, deletion and Save pass straight through to
 * PlayerPrefs.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Security
{
    public static class SecurePlayerPrefs
    {
        private const string Password = "REPLACE_WITH_PASSWORD";

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void SetString(string key, string value)
        {
            var encryptedValue = StringCipher.Encrypt(value, Password);
            PlayerPrefs.SetString(key, encryptedValue);
        }

        public static string GetString(string key)
        {
            var encryptedValue = PlayerPrefs.GetString(key);
            // A missing key comes back from PlayerPrefs as an empty string, so it maps to null
            // here rather than being passed to Decrypt; a stored empty value still encrypts to
            // non-empty text and round-trips normally.
            return string.IsNullOrEmpty(encryptedValue) ? null : StringCipher.Decrypt(encryptedValue, Password);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
