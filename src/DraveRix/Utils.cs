/*
 * Helpers for parsing version strings, turning Unity vectors and quaternions into lists of numbers
 * and back, splitting argument strings on one separator, and keeping strings in PlayerPrefs
 * encrypted with AES. The To-list methods write doubles, and the list-to-vector methods read any
 * numeric item through Convert.ToSingle, so a list survives a trip through a JSON parser that
 * gives long for whole numbers. The two encrypted methods share one key and one stored layout, so
 * only GetEncrypedPlayerPrefString reads what SetEncrypedPlayerPrefString wrote.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DraveRix
{
    public static class Utils
    {
        /// <summary>
        /// SHA-256 of the fixed text gives 32 bytes, so the Aes objects below use a 256-bit key,
        /// and every save and every read uses this same key.
        /// </summary>
        private static readonly byte[] PrefsKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("DraveRix.Utils.PlayerPrefs"));

        /// <summary>
        /// "1.4.2" gives {1, 4, 2}; missing or unreadable parts are 0, so the list always has count items.
        /// </summary>
        public static int[] ExtractVersion(string version, int count)
        {
            int[] result = new int[count];
            string[] parts = (version ?? "").Split('.');
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                int.TryParse(parts[i], out result[i]);
            }
            return result;
        }

        public static Vector3 ListToVector3(IList list)
        {
            // Throws when the list has fewer than three items; items after the third are ignored.
            return new Vector3(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]));
        }

        public static List<object> Vector3ToList(Vector3 v)
        {
            return new List<object> { (double)v.x, (double)v.y, (double)v.z };
        }

        public static Quaternion ListToQuaternion(IList list)
        {
            return new Quaternion(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]), Convert.ToSingle(list[3]));
        }

        public static List<object> QuaternionToList(Quaternion q)
        {
            return new List<object> { (double)q.x, (double)q.y, (double)q.z, (double)q.w };
        }

        /// <summary>
        /// The key of the asset bundle resource built for this platform.
        /// </summary>
        public static string GetAssetBundlePlatformKey()
        {
            return "android";
        }

        public static void SetEncrypedPlayerPrefString(string key, string value)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = PrefsKey;
                // A new random IV on every save, so saving the same value twice stores different
                // text.
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(value);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // Stored layout is the IV (16 bytes for AES) followed by the ciphertext, all
                // Base64-encoded; the reader below splits it at 16.
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                PlayerPrefs.SetString(key, Convert.ToBase64String(data));
            }
        }

        /// <summary>
        /// Empty when the key was never saved; null when the saved text is not one this class encrypted.
        /// </summary>
        public static string GetEncrypedPlayerPrefString(string key)
        {
            string saved = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(saved))
            {
                return saved;
            }
            try
            {
                byte[] data = Convert.FromBase64String(saved);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = PrefsKey;
                    byte[] iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    // Bad Base64, text shorter than 16 bytes, a different key or broken padding
                    // all throw here or above and end in the catch, which returns null.
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string[] SeperateArgsWithComma(string args)
        {
            return SeperateArgs(args, ',');
        }

        public static string[] SeperateArgsWithColon(string args)
        {
            return SeperateArgs(args, ':');
        }

        public static string[] SeperateArgsWithAsterisk(string args)
        {
            return SeperateArgs(args, '*');
        }

        private static string[] SeperateArgs(string args, char separator)
        {
            // Empty fields are kept, so "a,,b" gives three parts with an empty middle one; null
            // input gives null, not an empty array.
            return args == null ? null : args.Split(separator);
        }
    }
}
